/*
 * Gives the numbered settings sections readable, localized titles. Keys holds the section
 * identifiers and Names holds, per language code, titles in the same order, so index i of any
 * label array belongs to Keys[i]. Title resolves one section for one language code, while Install
 * writes every language's titles as "sections.<key>" entries into the framework's localization
 * JSON files through reflection and asks it to reload them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GK2DayPlanner
{
    static class SectionNames
    {
        /// <summary>
        /// Order matters: Title and Install pair each key with the label at the same index in every
        /// Names array.
        /// </summary>
        static readonly string[] Keys = { "1 Morning", "2 Evening", "3 Week window", "4 HUD", "Gamepad", "Language" };

        static readonly Dictionary<string, string[]> Names = new Dictionary<string, string[]>
        {
            { "en",    new[] { "Morning reminder", "Evening reminder", "Week window", "Day and time on screen", "Gamepad", "Language" } },
            { "ru",    new[] { "Утреннее напоминание", "Вечернее напоминание", "Окно недели", "День и время на экране", "Геймпад", "Язык" } },
            { "de",    new[] { "Morgen-Erinnerung", "Abend-Erinnerung", "Wochenfenster", "Tag und Uhrzeit im HUD", "Gamepad", "Sprache" } },
            { "fr",    new[] { "Rappel du matin", "Rappel du soir", "Fenêtre de la semaine", "Jour et heure à l'écran", "Manette", "Langue" } },
            { "es",    new[] { "Recordatorio matutino", "Recordatorio de la tarde", "Ventana de la semana", "Día y hora en pantalla", "Mando", "Idioma" } },
            { "pt_br", new[] { "Lembrete da manhã", "Lembrete da noite", "Janela da semana", "Dia e hora na tela", "Controle", "Idioma" } },
            { "pl",    new[] { "Poranne przypomnienie", "Wieczorne przypomnienie", "Okno tygodnia", "Dzień i godzina na ekranie", "Pad", "Język" } },
            { "tr",    new[] { "Sabah hatırlatması", "Akşam hatırlatması", "Hafta penceresi", "Ekranda gün ve saat", "Oyun kolu", "Dil" } },
            { "ja",    new[] { "朝のリマインダー", "夕方のリマインダー", "週のウィンドウ", "画面の曜日と時刻", "ゲームパッド", "言語" } },
            { "zh_cn", new[] { "早晨提醒", "傍晚提醒", "一周窗口", "屏幕上的日子和时间", "手柄", "语言" } },
            { "ko",    new[] { "아침 알림", "저녁 알림", "주간 창", "화면의 요일과 시간", "게임패드", "언어" } }
        };

        public static string Title(string section, string lang)
        {
            // A section not in Keys only loses its leading digits and the whitespace after them,
            // so "7 Extras" shows as "Extras" and null gives an empty string.
            int i = Array.IndexOf(Keys, section);
            if (i < 0)
                return Regex.Replace(section ?? "", @"^\d+\s*", "");

            lang = (lang ?? "en").Trim().ToLowerInvariant();
            // Tries the exact code, then the code with hyphens turned into underscores, then its
            // first two letters. For example, "pt-BR" becomes "pt-br", misses, and then matches
            // "pt_br". Empty candidates are skipped.
            foreach (var c in new[] { lang, lang.Replace('-', '_'), lang.Length > 2 ? lang.Substring(0, 2) : lang })
            {
                string[] labels;
                if (c.Length > 0 && Names.TryGetValue(c, out labels) && i < labels.Length)
                    return labels[i];
            }
            // Before falling back to English, any entry whose key starts with the first two
            // letters is used, so "zh" finds "zh_cn". If several entries match, the dictionary's
            // enumeration order decides.
            foreach (var kv in Names)
                if (lang.Length > 1 && kv.Key.StartsWith(lang.Substring(0, 2), StringComparison.Ordinal) && i < kv.Value.Length)
                    return kv.Value[i];
            return Names["en"][i];
        }

        // Writes the names into the framework's localization files and asks it
        // to reload them.
        public static void Install()
        {
            try
            {
                Type loc = null;
                // The framework is found by assembly name at run time, so without it Install does
                // nothing.
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                    if (a.GetName().Name == "GK2.Framework") { loc = a.GetType("GK2.Framework.FrameworkLocalization"); break; }
                if (loc == null)
                    return;

                var getDir = loc.GetMethod("GetLocalizationDirectory",
                    BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string) }, null);
                var reload = loc.GetMethod("Reload",
                    BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string) }, null);
                if (getDir == null) // older framework: the menu numbers its blocks itself
                    return;

                // The directory is requested with Plugin.Guid, and a null or empty answer ends the
                // install.
                var dir = getDir.Invoke(null, new object[] { Plugin.Guid }) as string;
                if (string.IsNullOrEmpty(dir))
                    return;
                Directory.CreateDirectory(dir);

                bool wrote = false;
                foreach (var kv in Names)
                {
                    var path = Path.Combine(dir, kv.Key + ".json");
                    JObject doc = null;
                    try
                    {
                        if (File.Exists(path))
                            doc = JObject.Parse(File.ReadAllText(path, Encoding.UTF8));
                    }
                    catch (Exception e)
                    {
                        // A file that exists but cannot be parsed is skipped rather than replaced,
                        // so its other contents are not lost.
                        Plugin.Log.LogWarning("Settings: " + path + " could not be read, left alone: " + e.Message);
                        continue;
                    }
                    // A missing file counts as changed, so it is created even if nothing else
                    // differs.
                    bool dirty = doc == null;
                    if (doc == null)
                        doc = new JObject();

                    for (int i = 0; i < Keys.Length; i++)
                    {
                        var key = "sections." + Keys[i];
                        JToken cur = doc[key];
                        // Only keys whose text differs are rewritten. When every title already
                        // matches, the file is left untouched, so repeated starts do not rewrite
                        // it.
                        if (cur != null && (string)cur == kv.Value[i])
                            continue;
                        doc[key] = kv.Value[i];
                        dirty = true;
                    }
                    if (!dirty)
                        continue;
                    // The file is written as UTF-8 without a byte order mark, and keys other than
                    // these section entries stay as they were in the parsed document.
                    File.WriteAllText(path, doc.ToString(Formatting.Indented), new UTF8Encoding(false));
                    wrote = true;
                }

                // Reload is looked up but not required: without it the files are still written,
                // but no reload is requested.
                if (wrote && reload != null)
                    reload.Invoke(null, new object[] { Plugin.Guid });
                if (wrote)
                    Plugin.Log.LogInfo("Settings: wrote the block names to " + dir);
            }
            catch (Exception ex)
            {
                // Any reflection or file error ends the whole install here, and the menu keeps the
                // numbered names.
                Plugin.Log.LogInfo("Settings: block names not written (the menu shows the numbers): " + ex.Message);
            }
        }
    }
}
