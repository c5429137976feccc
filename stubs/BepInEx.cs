// Stand-in for the BepInEx plug-in loader (not rebuilt): only the members that are called.
using System;
using System.Globalization;
using System.IO;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// Version is dropped here, while BepInEx keeps it on the attribute as a parsed version.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
        }

        public readonly string GUID;
        public readonly string Name;
    }

    public class BepInDependency : Attribute
    {
        public BepInDependency(string DependencyGUID)
        {
        }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            BepInPlugin info = (BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin));
            Logger = new ManualLogSource(info.Name);
            Config = new ConfigFile("BepInEx/config/" + info.GUID + ".cfg");
        }

        public readonly ManualLogSource Logger;
        public readonly ConfigFile Config;
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        private readonly string sourceName;

        public ManualLogSource(string sourceName)
        {
            this.sourceName = sourceName;
        }

        public void LogMessage(object data)
        {
            Console.WriteLine($"[Message:{sourceName}] {data}");
        }

        public void LogWarning(object data)
        {
            Console.WriteLine($"[Warning:{sourceName}] {data}");
        }
    }
}

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        private readonly string path;

        public ConfigFile(string path)
        {
            this.path = path;
        }

        public bool SaveOnConfigSet;

        // The value is the one that the file holds as "Key = value" under "[Section]", else the default.
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription)
        {
            // Only reads the file: a missing file or key leaves the default and nothing is
            // written. BepInEx, unlike this stub, adds the entry with its default value to the
            // file and saves it.
            ConfigEntry<T> entry = new ConfigEntry<T> { Value = defaultValue };
            string current = null;
            foreach (string line in File.Exists(path) ? File.ReadAllLines(path) : new string[0])
            {
                string[] pair = line.Split('=');
                if (line.StartsWith("["))
                {
                    current = line.Trim('[', ']', ' ');
                }
                else if (current == section && pair[0].Trim() == key)
                {
                    entry.Value = (T)Convert.ChangeType(pair[1].Trim(), typeof(T), CultureInfo.InvariantCulture);
                }
            }
            return entry;
        }
    }

    public class ConfigEntry<T>
    {
        public T Value;
    }

    public class ConfigDescription
    {
        public ConfigDescription(string description, AcceptableValueBase acceptableValues, params object[] tags)
        {
        }
    }

    public abstract class AcceptableValueBase
    {
    }
}
