// Stand-in for BepInEx 5's configuration (BepInEx.Configuration): a working .cfg reader and
// writer with typed entries, ranges, orphans and the change event.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace BepInEx.Configuration
{
    /// <summary>
    /// Mirrors BepInEx's config API well enough to bind, clamp, read and save typed entries, but it
    /// skips some of the library's argument checks and converts fewer types.
    /// </summary>
    public sealed class ConfigDefinition : IEquatable<ConfigDefinition>
    {
        public string Section { get; }
        public string Key { get; }
        /// <summary>
        /// Section and key are stored unchecked here. BepInEx throws for a null section or key, and
        /// for one holding characters such as '=', '[', ']' or a newline.
        /// </summary>
        public ConfigDefinition(string section, string key) { Section = section; Key = key; }
        public bool Equals(ConfigDefinition o) { return o != null && o.Section == Section && o.Key == Key; }
        public override bool Equals(object o) { return Equals(o as ConfigDefinition); }
        public override int GetHashCode() { return (Section ?? "").GetHashCode() * 31 + (Key ?? "").GetHashCode(); }
        public override string ToString() { return Section + "." + Key; }
    }

    public class ConfigDescription
    {
        public string Description { get; }
        public AcceptableValueBase AcceptableValues { get; }
        public object[] Tags { get; }
        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null, params object[] tags)
        {
            Description = description ?? ""; AcceptableValues = acceptableValues; Tags = tags ?? new object[0];
        }
        public static ConfigDescription Empty { get; } = new ConfigDescription("");
    }

    public abstract class AcceptableValueBase
    {
        public abstract object Clamp(object value);
        public abstract string ToDescriptionString();
    }

    public sealed class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
    {
        public T MinValue { get; }
        public T MaxValue { get; }
        /// <summary>
        /// BepInEx throws when minValue is greater than maxValue. This stub stores such a range
        /// unchecked.
        /// </summary>
        public AcceptableValueRange(T minValue, T maxValue) { MinValue = minValue; MaxValue = maxValue; }
        public override object Clamp(object value)
        {
            T v = (T)value;
            return v.CompareTo(MinValue) < 0 ? MinValue : v.CompareTo(MaxValue) > 0 ? MaxValue : v;
        }
        public override string ToDescriptionString()
        {
            return "# Acceptable value range: From " + TomlTypeConverter.Write(MinValue) + " to " + TomlTypeConverter.Write(MaxValue);
        }
    }

    public abstract class ConfigEntryBase
    {
        public ConfigFile ConfigFile { get; }
        public ConfigDefinition Definition { get; }
        public ConfigDescription Description { get; }
        public Type SettingType { get; }
        public object DefaultValue { get; }
        public abstract object BoxedValue { get; set; }

        protected ConfigEntryBase(ConfigFile file, ConfigDefinition def, Type type, object defaultValue, ConfigDescription description)
        {
            ConfigFile = file; Definition = def; SettingType = type; DefaultValue = defaultValue;
            Description = description ?? ConfigDescription.Empty;
        }

        public string GetSerializedValue() { return TomlTypeConverter.Write(BoxedValue); }
        public void SetSerializedValue(string value)
        {
            try { BoxedValue = TomlTypeConverter.Read(value, SettingType); }
            catch (Exception e) { Console.WriteLine("Config value of " + Definition + " could not be read (" + e.Message + "): the default stays"); }
        }
        protected object Clamp(object v) { return Description.AcceptableValues != null ? Description.AcceptableValues.Clamp(v) : v; }
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        private T _value;
        public event EventHandler SettingChanged;

        internal ConfigEntry(ConfigFile file, ConfigDefinition def, T defaultValue, ConfigDescription description)
            : base(file, def, typeof(T), defaultValue, description)
        {
            _value = (T)Clamp(defaultValue);
        }

        public T Value
        {
            get { return _value; }
            set
            {
                T v = (T)Clamp(value);
                if (Equals(v, _value)) return;
                _value = v;
                if (SettingChanged != null) SettingChanged(this, EventArgs.Empty);
                ConfigFile.OnSet();
            }
        }

        public override object BoxedValue { get { return Value; } set { Value = (T)value; } }
    }

    public sealed class ConfigFile : IEnumerable<KeyValuePair<ConfigDefinition, ConfigEntryBase>>
    {
        private readonly Dictionary<ConfigDefinition, ConfigEntryBase> _entries = new Dictionary<ConfigDefinition, ConfigEntryBase>();
        public string ConfigFilePath { get; }
        public bool SaveOnConfigSet { get; set; } = true;
        // Values read from the file that no Bind has claimed yet.
        private Dictionary<ConfigDefinition, string> OrphanedEntries { get; } = new Dictionary<ConfigDefinition, string>();

        public ConfigFile(string configPath, bool saveOnInit)
        {
            ConfigFilePath = configPath;
            if (File.Exists(configPath)) Reload();
            else if (saveOnInit) Save();
        }

        public void Reload()
        {
            string section = "";
            foreach (string raw in File.ReadAllLines(ConfigFilePath, Encoding.UTF8))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (line.StartsWith("[") && line.EndsWith("]")) { section = line.Substring(1, line.Length - 2); continue; }
                int eq = line.IndexOf('=');
                if (eq <= 0) continue;
                var def = new ConfigDefinition(section, line.Substring(0, eq).Trim());
                string value = line.Substring(eq + 1).Trim();
                ConfigEntryBase entry;
                if (_entries.TryGetValue(def, out entry)) entry.SetSerializedValue(value);
                else OrphanedEntries[def] = value;
            }
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription = null)
        {
            var def = new ConfigDefinition(section, key);
            ConfigEntryBase existing;
            if (_entries.TryGetValue(def, out existing)) return (ConfigEntry<T>)existing;
            var entry = new ConfigEntry<T>(this, def, defaultValue, configDescription);
            _entries[def] = entry;
            string saved;
            if (OrphanedEntries.TryGetValue(def, out saved))
            {
                entry.SetSerializedValue(saved);
                OrphanedEntries.Remove(def);
            }
            OnSet();
            return entry;
        }

        internal void OnSet() { if (SaveOnConfigSet) Save(); }

        public void Save()
        {
            var sb = new StringBuilder();
            var all = _entries.Values.Select(e => new { e.Definition, Entry = e, Raw = (string)null })
                .Concat(OrphanedEntries.Select(o => new { Definition = o.Key, Entry = (ConfigEntryBase)null, Raw = o.Value }));
            foreach (var group in all.GroupBy(x => x.Definition.Section).OrderBy(g => g.Key, StringComparer.Ordinal))
            {
                sb.Append('[').Append(group.Key).Append("]\n\n");
                foreach (var x in group)
                {
                    if (x.Entry != null)
                    {
                        foreach (string l in x.Entry.Description.Description.Split('\n'))
                            if (l.Length > 0) sb.Append("## ").Append(l).Append('\n');
                        sb.Append("# Setting type: ").Append(x.Entry.SettingType.Name).Append('\n');
                        sb.Append("# Default value: ").Append(TomlTypeConverter.Write(x.Entry.DefaultValue)).Append('\n');
                        if (x.Entry.Description.AcceptableValues != null) sb.Append(x.Entry.Description.AcceptableValues.ToDescriptionString()).Append('\n');
                    }
                    sb.Append(x.Definition.Key).Append(" = ").Append(x.Entry != null ? x.Entry.GetSerializedValue() : x.Raw).Append("\n\n");
                }
            }
            string dir = Path.GetDirectoryName(ConfigFilePath);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllText(ConfigFilePath, sb.ToString(), new UTF8Encoding(false));
        }

        public IEnumerator<KeyValuePair<ConfigDefinition, ConfigEntryBase>> GetEnumerator() { return _entries.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public struct KeyboardShortcut
    {
        private readonly KeyCode[] _keys; // the main key first, then the modifiers
        public static readonly KeyboardShortcut Empty = new KeyboardShortcut(KeyCode.None);

        public KeyboardShortcut(KeyCode mainKey, params KeyCode[] modifiers)
        {
            _keys = new[] { mainKey }.Concat((modifiers ?? new KeyCode[0]).Where(k => k != KeyCode.None && k != mainKey).Distinct()).ToArray();
        }

        public KeyCode MainKey { get { return _keys != null && _keys.Length > 0 ? _keys[0] : KeyCode.None; } }
        public IEnumerable<KeyCode> Modifiers { get { return _keys != null ? _keys.Skip(1) : Enumerable.Empty<KeyCode>(); } }

        // "LeftControl + U" is U with Ctrl held.
        public override string ToString()
        {
            if (MainKey == KeyCode.None) return "Not set";
            return string.Join(" + ", new[] { MainKey }.Concat(Modifiers).Select(k => k.ToString()).ToArray());
        }

        /// <summary>
        /// An unknown key name makes Enum.Parse throw here, and SetSerializedValue then leaves the
        /// bound value unchanged. BepInEx's Deserialize catches that error and returns Empty, so
        /// the entry becomes Empty instead.
        /// </summary>
        public static KeyboardShortcut Deserialize(string str)
        {
            string[] parts = (str ?? "").Split(new[] { '+', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || parts[0] == "Not" ) return Empty;
            KeyCode[] keys = parts.Select(p => (KeyCode)Enum.Parse(typeof(KeyCode), p, true)).ToArray();
            return new KeyboardShortcut(keys[0], keys.Skip(1).ToArray());
        }
        public string Serialize() { return ToString(); }

        public override bool Equals(object o)
        {
            return o is KeyboardShortcut k && k.MainKey == MainKey && k.Modifiers.SequenceEqual(Modifiers);
        }
        public override int GetHashCode() { return (int)MainKey; }
    }

    // The text form of each value type a config file holds.
    public static class TomlTypeConverter
    {
        public static string Write(object value)
        {
            switch (value)
            {
                case null: return "";
                case bool b: return b ? "true" : "false";
                case float f: return f.ToString("R", CultureInfo.InvariantCulture);
                case int i: return i.ToString(CultureInfo.InvariantCulture);
                case KeyboardShortcut k: return k.Serialize();
                default: return value.ToString().Replace("\n", "\\n");
            }
        }

        /// <summary>
        /// Only these five types convert here, while BepInEx's converter also handles enums and the
        /// other numeric types. Binding any other type succeeds, but a saved value for it makes
        /// Read throw, and SetSerializedValue keeps the current value.
        /// </summary>
        public static object Read(string text, Type type)
        {
            if (type == typeof(string)) return text.Replace("\\n", "\n");
            if (type == typeof(bool)) return bool.Parse(text);
            if (type == typeof(float)) return float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
            if (type == typeof(int)) return int.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);
            if (type == typeof(KeyboardShortcut)) return KeyboardShortcut.Deserialize(text);
            throw new NotSupportedException("no conversion for " + type.Name);
        }
    }
}
