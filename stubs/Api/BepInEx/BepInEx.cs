// Stand-in for BepInEx: the plug-in attribute and base class, the paths, the logger and the
// configuration file (BepInEx.Configuration). The chainloader that loads plug-ins is in stubs/Game.
using System.Globalization;
using System.Reflection;
using System.Text;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// The version argument is dropped in this stub, whereas BepInEx parses it into a Version
        /// property on the attribute.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
        }

        public string GUID { get; }
        public string Name { get; }
    }

    public static class Paths
    {
        /// <summary>The BepInEx config folder; the chainloader sets it.</summary>
        public static string ConfigPath { get; set; } = "";
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            BepInPlugin info = GetType().GetCustomAttribute<BepInPlugin>();
            Logger = new ManualLogSource(info.Name);
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, info.GUID + ".cfg"));
        }

        public ConfigFile Config { get; }
        protected ManualLogSource Logger { get; }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource(string sourceName)
    {
        /// <summary>
        /// This stub writes straight to standard output, while BepInEx raises a log event that its
        /// listeners handle. Only the warning and debug levels exist here.
        /// </summary>
        private void Log(string level, object data) => Console.WriteLine($"[{level,-7}:{sourceName,10}] {data}");
        public void LogWarning(object data) => Log("Warning", data);
        public void LogDebug(object data) => Log("Debug", data);
    }
}

namespace BepInEx.Configuration
{
    public class ConfigDescription(string description)
    {
        public string Description { get; } = description;
    }

    public abstract class ConfigEntryBase(ConfigFile file, string section, string key, ConfigDescription description)
    {
        public ConfigFile ConfigFile { get; } = file;
        public string Section { get; } = section;
        public string Key { get; } = key;
        public ConfigDescription Description { get; } = description;
        public abstract string GetSerializedValue();
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        private T value;

        internal ConfigEntry(ConfigFile file, string section, string key, T value, ConfigDescription description)
            : base(file, section, key, description) => this.value = value;

        /// <summary>Setting a value writes the file.</summary>
        public T Value
        {
            get => value;
            // This stub saves on every set, even when the value is unchanged, and raises no
            // SettingChanged event. BepInEx ignores an equal value and otherwise raises
            // SettingChanged, saving only when SaveOnConfigSet is on.
            set
            {
                this.value = value;
                ConfigFile.Save();
            }
        }

        public override string GetSerializedValue() => Convert.ToString(value, CultureInfo.InvariantCulture);

        internal static T Parse(string text) => typeof(T).IsEnum
            ? (T)Enum.Parse(typeof(T), text, true)
            : (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// A .cfg file of "[Section]" headers and "Key = Value" lines with "## description" comments.
    /// Bind takes the saved value where the file has one, else the default, and writes the file.
    /// </summary>
    public class ConfigFile
    {
        private readonly string path;
        private readonly Dictionary<(string Section, string Key), string> saved = new();
        private readonly List<ConfigEntryBase> entries = new();

        public ConfigFile(string configPath)
        {
            path = configPath;
            if (!File.Exists(path)) return;
            string section = "";
            foreach (string line in File.ReadAllLines(path).Select(l => l.Trim()))
            {
                if (line.StartsWith('[') && line.EndsWith(']')) section = line[1..^1];
                else if (!line.StartsWith('#') && line.IndexOf('=') is > 0 and var at)
                    saved[(section, line[..at].Trim())] = line[(at + 1)..].Trim();
            }
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription)
        {
            T value = defaultValue;
            if (saved.TryGetValue((section, key), out string text))
            {
                try { value = ConfigEntry<T>.Parse(text); }
                catch (Exception e) when (e is FormatException or ArgumentException or InvalidCastException) { }
            }
            // Binding the same section and key twice adds a second entry in this stub, whereas
            // BepInEx returns the entry already bound.
            var entry = new ConfigEntry<T>(this, section, key, value, configDescription);
            entries.Add(entry);
            Save();
            return entry;
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description = null) =>
            Bind(section, key, defaultValue, new ConfigDescription(description ?? ""));

        public void Save()
        {
            foreach (ConfigEntryBase e in entries) saved[(e.Section, e.Key)] = e.GetSerializedValue();
            var text = new StringBuilder();
            foreach (var section in saved.Keys.GroupBy(k => k.Section).OrderBy(g => g.Key, StringComparer.Ordinal))
            {
                text.Append($"[{section.Key}]\n\n");
                foreach (var key in section.OrderBy(k => k.Key, StringComparer.Ordinal))
                {
                    string description = entries.FirstOrDefault(e => (e.Section, e.Key) == key)?.Description.Description;
                    if (!string.IsNullOrEmpty(description)) text.Append($"## {description}\n");
                    text.Append($"{key.Key} = {saved[key]}\n\n");
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path)!);
            File.WriteAllText(path, text.ToString());
        }
    }
}
