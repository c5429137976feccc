// Stand-in for the Jotunn modding library (not served here): a small working replacement.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Logging;
using Jotunn.Configs;
using Jotunn.Entities;
using UnityEngine;

namespace Jotunn
{
    public static class Main
    {
        public const string ModGuid = "Jotunn";
    }

    public static class Logger
    {
        private static readonly ManualLogSource Source = new ManualLogSource("Jotunn");

        public static void LogMessage(object data)
        {
            Source.LogMessage(data);
        }
    }
}

namespace Jotunn.Configs
{
    public class ConfigurationManagerAttributes
    {
        public bool IsAdminOnly;
    }

    public class PieceConfig
    {
        public string PieceTable;
        public string Category;
        public RequirementConfig[] Requirements;
    }

    public class RequirementConfig
    {
        public string Item;
        public int Amount;
        public bool Recover;
    }
}

namespace Jotunn.Entities
{
    public class CustomLocalization
    {
        internal readonly Dictionary<string, Dictionary<string, string>> Translations = new Dictionary<string, Dictionary<string, string>>();

        public void AddTranslation(string language, Dictionary<string, string> words)
        {
            Translations[language] = words;
        }
    }

    public class CustomPrefab
    {
        public CustomPrefab(GameObject prefab, bool fixReference)
        {
            // fixReference is ignored here; in Jotunn, true makes the managers swap mock
            // references in the prefab for the game's real objects.
            Prefab = prefab;
        }

        public readonly GameObject Prefab;
    }

    public class CustomPiece : CustomPrefab
    {
        public CustomPiece(GameObject prefab, bool fixReference, PieceConfig pieceConfig) : base(prefab, fixReference)
        {
            PieceConfig = pieceConfig;
        }

        public readonly PieceConfig PieceConfig;
    }
}

namespace Jotunn.Extensions
{
    public static class GameObjectExtensions
    {
    }
}

namespace Jotunn.Managers
{
    public class PrefabManager
    {
        private readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        public static readonly PrefabManager Instance = new PrefabManager();

        public static event Action OnVanillaPrefabsAvailable;

        public static void RaiseOnVanillaPrefabsAvailable()
        {
            // Jotunn raises this event itself once the game's prefabs are loaded; here the host
            // has to call this method.
            OnVanillaPrefabsAvailable?.Invoke();
        }

        public void AddPrefab(CustomPrefab customPrefab)
        {
            // A second prefab of the same name replaces the first here, while Jotunn keeps the
            // first and logs a warning.
            prefabs[customPrefab.Prefab.name] = customPrefab.Prefab;
        }

        public GameObject GetPrefab(string name)
        {
            prefabs.TryGetValue(name, out GameObject prefab);
            return prefab;
        }
    }

    public class PieceManager
    {
        private readonly Dictionary<string, CustomPiece> pieces = new Dictionary<string, CustomPiece>();

        public static readonly PieceManager Instance = new PieceManager();

        public void AddPiece(CustomPiece customPiece)
        {
            pieces[customPiece.Prefab.name] = customPiece;
            PrefabManager.Instance.AddPrefab(customPiece);
        }

        public CustomPiece GetPiece(string name)
        {
            pieces.TryGetValue(name, out CustomPiece piece);
            return piece;
        }
    }

    public class LocalizationManager
    {
        private readonly List<CustomLocalization> localizations = new List<CustomLocalization>();

        public static readonly LocalizationManager Instance = new LocalizationManager();

        public void AddLocalization(CustomLocalization customLocalization)
        {
            localizations.Add(customLocalization);
        }

        public string TryTranslate(string token)
        {
            foreach (CustomLocalization localization in localizations)
            {
                if (localization.Translations.TryGetValue("English", out Dictionary<string, string> words) && words.TryGetValue(token, out string text))
                {
                    return text;
                }
            }
            return token;
        }
    }

    public static class SynchronizationManager
    {
        public static event EventHandler<ConfigurationSynchronizationEventArgs> OnConfigurationSynchronized;

        public static void RaiseOnConfigurationSynchronized(bool initialSynchronization)
        {
            // Jotunn raises this itself when a server sends its configuration; here the host calls
            // it.
            OnConfigurationSynchronized?.Invoke(null, new ConfigurationSynchronizationEventArgs { InitialSynchronization = initialSynchronization });
        }
    }

    public class ConfigurationSynchronizationEventArgs : EventArgs
    {
        public bool InitialSynchronization;
    }
}

namespace Jotunn.Utils
{
    public enum CompatibilityLevel
    {
        EveryoneMustHaveMod
    }

    public enum VersionStrictness
    {
        Minor
    }

    public class NetworkCompatibility : Attribute
    {
        /// <summary>
        /// Level and strictness are dropped, so no version check between client and server takes
        /// place, unlike Jotunn.
        /// </summary>
        public NetworkCompatibility(CompatibilityLevel level, VersionStrictness strictness)
        {
        }
    }

    public static class AssetUtils
    {
        public static AssetBundle LoadAssetBundleFromResources(string bundleName, Assembly resourceAssembly)
        {
            string resourceName = resourceAssembly.GetManifestResourceNames().Single(name => name.EndsWith(bundleName));
            using (Stream stream = resourceAssembly.GetManifestResourceStream(resourceName))
            {
                return AssetBundle.LoadFromStream(stream);
            }
        }
    }
}
