// Stand-in for BepInEx, the plug-in loader, not BepInEx itself: the plug-in attributes, BaseUnityPlugin with its
// Config, and ConfigFile, backed by BepInEx/config/<plug-in GUID>.cfg under the game folder (Paths.GameRootPath).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using BepInEx.Configuration;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// This stub drops Name and Version, whereas BepInEx keeps both and parses Version as a
        /// System.Version.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
        }

        public string GUID { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public enum DependencyFlags
        {
            HardDependency = 1,
            SoftDependency = 2,
        }

        /// <summary>
        /// Both arguments are ignored here, whereas BepInEx stores them and checks the dependency
        /// before it loads the plug-in.
        /// </summary>
        public BepInDependency(string DependencyGUID, DependencyFlags Flags = DependencyFlags.HardDependency)
        {
        }
    }

    public static class Paths
    {
        // The game folder: the current folder unless set
        public static string GameRootPath = Directory.GetCurrentDirectory();

        public static string ConfigPath => Path.Combine(GameRootPath, "BepInEx", "config");
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            BepInPlugin metadata = (BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin));
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, metadata.GUID + ".cfg"));
        }

        public ConfigFile Config { get; }
    }
}

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        private readonly Dictionary<string, string> savedValues = new Dictionary<string, string>();
        private readonly List<ConfigEntryBase> entries = new List<ConfigEntryBase>();

        public ConfigFile(string configPath)
        {
            ConfigFilePath = configPath;
            if (!File.Exists(configPath))
            {
                return;
            }
            string section = "";
            foreach (string line in File.ReadAllLines(configPath).Select(line => line.Trim()))
            {
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2);
                }
                else if (!line.StartsWith("#") && line.Contains("="))
                {
                    int split = line.IndexOf('=');
                    savedValues[section + "\n" + line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
                }
            }
        }

        public string ConfigFilePath { get; }

        // A saved value is read back; an absent or unreadable one keeps the default
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            ConfigEntry<T> entry = new ConfigEntry<T> { Section = section, Key = key, Description = description, DefaultValue = defaultValue, Value = defaultValue };
            if (savedValues.TryGetValue(section + "\n" + key, out string saved))
            {
                try
                {
                    entry.Value = (T)Convert.ChangeType(saved, typeof(T), CultureInfo.InvariantCulture);
                }
                catch (Exception exception) when (exception is FormatException || exception is OverflowException)
                {
                }
            }
            // A second Bind of the same section and key adds another entry here, which Save then
            // writes twice. BepInEx instead returns the entry that is already bound.
            entries.Add(entry);
            Save();
            return entry;
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigFilePath));
            using (StreamWriter writer = new StreamWriter(ConfigFilePath))
            {
                foreach (IGrouping<string, ConfigEntryBase> section in entries.GroupBy(entry => entry.Section))
                {
                    writer.WriteLine("[" + section.Key + "]");
                    foreach (ConfigEntryBase entry in section)
                    {
                        writer.WriteLine();
                        writer.WriteLine("## " + entry.Description);
                        writer.WriteLine("# Default value: " + Convert.ToString(entry.DefaultValue, CultureInfo.InvariantCulture));
                        writer.WriteLine(entry.Key + " = " + Convert.ToString(entry.BoxedValue, CultureInfo.InvariantCulture));
                    }
                    writer.WriteLine();
                }
            }
        }
    }

    public abstract class ConfigEntryBase
    {
        public string Section { get; internal set; }
        public string Key { get; internal set; }
        public string Description { get; internal set; }
        public object DefaultValue { get; internal set; }
        public abstract object BoxedValue { get; }
    }

    public class ConfigEntry<T> : ConfigEntryBase
    {
        public T Value { get; set; }

        public override object BoxedValue => Value;
    }
}
