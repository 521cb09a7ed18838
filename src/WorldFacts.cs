/*
 * Scans every scene of the current save for three kinds of world object: the tears, the goddess
 * statue and the panic reduction machines. Read caches the result for the rest of the frame and
 * for the same save object, so Knowledge, Tears and other callers in one frame share one scan. Any
 * exception is kept in Error instead of being thrown.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace GK2DayPlanner
{
    // this save's world objects, read at most once per frame: whether tears lie in the world,
    // the goddess statue, and the panic reduction machines that stand
    internal sealed class WorldFacts
    {
        /// <summary>
        /// Matched with an ordinal StartsWith, so every numbered machine id counts.
        /// </summary>
        public const string PrMachinePrefix = "panic_reduction_machine";

        public bool PrMachine;
        public bool TearsLying;
        /// <summary>
        /// The last statue object found, if there are several; null when there is none.
        /// </summary>
        public WgoData Statue;
        public readonly List<WgoData> PrMachines = new List<WgoData>();
        /// <summary>
        /// Non-null when the scan threw; fields set before the throw are kept.
        /// </summary>
        public string Error;
        public bool NoWorld; // true before a save is loaded

        private static int _frame = -1;
        private static WorldFacts _last;
        private static GameSave _save;

        public static WorldFacts Read()
        {
            GameSave save = null;
            try
            {
                save = MainGame.Instance != null ? MainGame.Instance.GameSave : null;
            }
            catch
            {
            }
            int frame = Time.frameCount;
            // A different save object in the same frame forces a new scan.
            if (_last != null && _frame == frame && save == _save)
            {
                return _last;
            }
            WorldFacts facts = new WorldFacts();
            try
            {
                WorldData world = save != null ? save.worldData : null;
                List<GameSceneData> scenes = world != null ? world.gameSceneDataList : null;
                // A null save, world or scene list all count as no world, with no error.
                facts.NoWorld = scenes == null;
                if (scenes != null)
                {
                    for (int s = 0; s < scenes.Count; s++)
                    {
                        GameSceneData scene = scenes[s];
                        List<WgoData> objects = scene != null ? scene.wgoDataList : null;
                        if (objects == null)
                        {
                            continue;
                        }
                        for (int i = 0; i < objects.Count; i++)
                        {
                            WgoData o = objects[i];
                            string id = o != null ? o.id : null;
                            if (string.IsNullOrEmpty(id))
                            {
                                continue;
                            }
                            if (id == Week.TearsWgo)
                            {
                                facts.TearsLying = true;
                            }
                            else if (id == Week.GoddessWgo)
                            {
                                facts.Statue = o;
                            }
                            else if (id.StartsWith(PrMachinePrefix, StringComparison.Ordinal))
                            {
                                facts.PrMachine = true;
                                facts.PrMachines.Add(o);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                facts.Error = e.Message;
            }
            // The result is cached even when Error is set, so every caller in that frame sees the
            // same error.
            _last = facts;
            _frame = frame;
            _save = save;
            return facts;
        }
    }
}
