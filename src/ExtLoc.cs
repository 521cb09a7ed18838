using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using BepInEx;

namespace GK2DayPlanner
{
    // Translation files shipped as .json next to the DLL in a Localization folder,
    // one per language and named by its code (en.json, fr.json). A file that is
    // missing or fails to read gives no texts for that language.
    //
    // The language is the override, else GameLang.Code()'s, else English.
    internal static class ExtLoc
    {
        // the language menu wins over the game's own setting
        public static string Override = "";

        public static string Lang()
        {
            string o = (Override ?? "").Trim();
            // The override is lowercased, the same as the game's code.
            if (o.Length > 0) return o.ToLowerInvariant();
            string g = GameLang.Code();
            return (g.Length > 0 ? g : "en").ToLowerInvariant();
        }

        public static bool TryGet(string key, out string text)
        {
            return TryGet(Lang(), key, out text);
        }

        // a language's file decides for every key it has, or for none
        public static bool TryGet(string lang, string key, out string text)
        {
            text = null;
            if (key == null) return false;
            Dictionary<string, string> d = For(lang);
            // An empty text counts as absent, so the caller falls back.
            return d != null && d.TryGetValue(key, out text) && !string.IsNullOrEmpty(text);
        }

        public static string ModDir()
        {
            string a = typeof(ExtLoc).Assembly.Location;
            // The location is empty when the assembly was loaded from bytes.
            if (!string.IsNullOrEmpty(a)) return Path.GetDirectoryName(a);
            // the mod's folder under the plugin path, where the assembly has no location
            return Path.Combine(Paths.PluginPath, "GK2ThoughtfulWeek");
        }

        // the folder the mod reads its translation files from, for anyone who
        // needs to point at it in a message
        public static string Folder()
        {
            try { return Path.Combine(ModDir(), "Localization"); }
            catch { return null; }
        }

        private static readonly Dictionary<string, Dictionary<string, string>> Loaded =
            new Dictionary<string, Dictionary<string, string>>();

        private static Dictionary<string, string> For(string lang)
        {
            lang = (lang ?? "en").Trim().ToLowerInvariant();
            Dictionary<string, string> d;
            // Misses are cached as null too, so a missing or broken file is not read again.
            if (Loaded.TryGetValue(lang, out d)) return d;
            d = null;
            try
            {
                string dir = Folder();
                if (dir != null && Directory.Exists(dir))
                {
                    foreach (string c in Candidates(lang))
                    {
                        string path = Path.Combine(dir, c + ".json");
                        if (!File.Exists(path)) continue;
                        // The first candidate file that exists decides. A parse error makes the
                        // whole language null.
                        d = Parse(File.ReadAllText(path, Encoding.UTF8));
                        Plugin.Log.LogInfo("Localization: " + d.Count + " text(s) for '" + lang + "' from " + path);
                        break;
                    }
                }
            }
            catch (Exception e) { Plugin.Log.LogWarning("Localization: could not read the file for '" + lang + "': " + e.Message); d = null; }
            Loaded[lang] = d;
            return d;
        }

        // GameLang.Code() gives the language's own code (zh-CN, pt-BR); files
        // are named in languages' usual short code, so fall back to the
        // two-letter one and to the underscore form, and let the first that
        // exists decide. An exact file always wins.
        private static IEnumerable<string> Candidates(string lang)
        {
            HashSet<string> seen = new HashSet<string>();
            // "zh-cn" gives "zh-cn", "zh_cn" and "zh". The set drops repeats, so "en" is tried
            // once.
            string[] v = { lang, lang.Replace('_', '-'), lang.Replace('-', '_'), lang.Length > 2 ? lang.Substring(0, 2) : lang };
            foreach (string c in v)
                if (c.Length > 0 && seen.Add(c)) yield return c;
        }

        // a flat JSON object of string pairs, as Localization/<lang>.json is.
        // Values that are not strings are skipped: a nested object or an array
        // is skipped whole, so stray structure cannot throw the rest away.
        private static Dictionary<string, string> Parse(string s)
        {
            Dictionary<string, string> d = new Dictionary<string, string>();
            int i = 0;
            Ws(s, ref i);
            if (i >= s.Length || s[i] != '{') throw new FormatException("the file must be a JSON object { \"key\": \"text\", ... }");
            i++;
            while (true)
            {
                Ws(s, ref i);
                // A file without its closing brace is rejected whole.
                if (i >= s.Length) throw new FormatException("unexpected end of file");
                if (s[i] == '}') break;
                // Commas are stepped over wherever they fall.
                if (s[i] == ',') { i++; continue; }
                string key = Str(s, ref i);
                Ws(s, ref i);
                if (i >= s.Length || s[i] != ':') throw new FormatException("':' expected after \"" + key + "\"");
                i++;
                Ws(s, ref i);
                // A later duplicate key overwrites the earlier one.
                if (i < s.Length && s[i] == '"') d[key] = Str(s, ref i);
                else Skip(s, ref i);
            }
            return d;
        }

        /// <summary>
        /// The BOM counts as whitespace, so a file saved with one still parses.
        /// </summary>
        private static void Ws(string s, ref int i)
        {
            while (i < s.Length && (char.IsWhiteSpace(s[i]) || s[i] == 0xFEFF)) i++;
        }

        private static string Str(string s, ref int i)
        {
            if (i >= s.Length || s[i] != '"') throw new FormatException("a \"quoted\" string expected at " + i);
            i++;
            StringBuilder b = new StringBuilder();
            while (i < s.Length)
            {
                char c = s[i++];
                if (c == '"') return b.ToString();
                if (c != '\\') { b.Append(c); continue; }
                // A backslash at the very end falls through to "unterminated string".
                if (i >= s.Length) break;
                c = s[i++];
                switch (c)
                {
                    case 'n': b.Append('\n'); break;
                    case 't': b.Append('\t'); break;
                    case 'r': b.Append('\r'); break;
                    case 'b': b.Append('\b'); break;
                    case 'f': b.Append('\f'); break;
                    case 'u':
                        if (i + 4 > s.Length) throw new FormatException("bad \\u escape");
                        // Exactly four hex digits. Non-hex input makes Convert throw.
                        b.Append((char)Convert.ToInt32(s.Substring(i, 4), 16));
                        i += 4;
                        break;
                    // \", \\ and \/ give the character itself.
                    default: b.Append(c); break;
                }
            }
            throw new FormatException("unterminated string");
        }

        // a value that is not a plain string is structure the flat format does
        // not have: stepped over whole, so one can never end the object early
        // and throw the rest away
        private static void Skip(string s, ref int i)
        {
            int depth = 0;
            while (i < s.Length)
            {
                char c = s[i];
                // A string is consumed whole, so braces or commas inside it never change the
                // depth.
                if (c == '"') { Str(s, ref i); if (depth == 0) return; continue; }
                if (c == '{' || c == '[') depth++;
                else if (c == '}' || c == ']') { if (depth == 0) return; depth--; }
                else if (c == ',' && depth == 0) return;
                i++;
            }
        }
    }
}
