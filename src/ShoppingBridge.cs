/*
 * Links to the Shopping List mod at run time through reflection, caching its static Instance field
 * and its AddTownOrder and HasTownOrder methods. Every public member reads Instance, which calls
 * Find first, so the lookup happens on first use and again after the cached instance goes null.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using HarmonyLib;
using UnityEngine;

namespace GK2DayPlanner
{
    // Two mods, no shared interface. Shopping List is looked up by name: the
    // newest load of its class that is actually alive, found again if it has
    // since unloaded.
    static class ShoppingBridge
    {
        static bool _searched;
        static FieldInfo _instance;
        static MethodInfo _add;
        static MethodInfo _has;
        /// <summary>
        /// This is the unscaled time before which a dead link is not searched again. It starts at
        /// zero, so the first re-search after the instance disappears runs at once.
        /// </summary>
        static float _retryAt;

        static Type LivePlugin()
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            // Walks the assemblies from last to first and takes the first one whose Instance field
            // holds a value. If none does, TypeByName picks a type whether or not it is live.
            for (int i = assemblies.Length - 1; i >= 0; i--)
            {
                Type t = null;
                try { t = assemblies[i].GetType("GK2ShoppingList.Plugin", false); } catch { }
                if (t == null) continue;
                try
                {
                    var inst = AccessTools.Field(t, "Instance");
                    if (inst != null && inst.GetValue(null) != null)
                        return t;
                }
                catch { }
            }
            return AccessTools.TypeByName("GK2ShoppingList.Plugin");
        }

        static void Find()
        {
            // After the first search, a new one runs only when the cached field reads null or
            // throws, and at most every two seconds. If no type was found at all, _instance stays
            // null and no re-search happens.
            if (_searched)
            {
                bool dead = false;
                try { dead = _instance != null && _instance.GetValue(null) == null; }
                catch { dead = true; }
                if (!dead || Time.unscaledTime < _retryAt) return;
                _retryAt = Time.unscaledTime + 2f;
            }
            _searched = true;
            try
            {
                var t = LivePlugin();
                if (t == null) return;
                _instance = AccessTools.Field(t, "Instance");
                _add = AccessTools.Method(t, "AddTownOrder", new[] { typeof(string), typeof(string) });
                _has = AccessTools.Method(t, "HasTownOrder", new[] { typeof(string), typeof(string) });
            }
            catch (Exception e)
            {
                Plugin.Log.LogWarning("Shopping List link: " + e.Message);
            }
        }

        static object Instance
        {
            get
            {
                Find();
                try { return _instance != null ? _instance.GetValue(null) : null; }
                catch { return null; }
            }
        }

        public static bool Available { get { return Instance != null && _add != null; } }

        public static bool AddOrder(string vendorId, string itemId)
        {
            var inst = Instance;
            if (inst == null || _add == null) return false;
            try { return (bool)_add.Invoke(inst, new object[] { vendorId, itemId }); }
            catch (Exception e) { Plugin.Log.LogWarning("Add to Shopping List failed: " + e.Message); return false; }
        }

        public static bool Has(string vendorId, string itemId)
        {
            var inst = Instance;
            // An empty vendor id always answers false without calling into the other mod, and any
            // failed call also reads as false.
            if (inst == null || _has == null || string.IsNullOrEmpty(vendorId))
                return false;
            try { return (bool)_has.Invoke(inst, new object[] { vendorId, itemId }); }
            catch { return false; }
        }
    }
}
