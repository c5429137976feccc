/*
 * Adds two buildable wagon pieces to the hammer, built from prefabs in an asset bundle embedded in
 * this assembly, behind an admin-only config switch. Awake binds the config, loads the bundle,
 * registers English names and subscribes two one-shot handlers to the vanilla-prefabs-available
 * event. AddWagons registers the crate prefab and both pieces, then unloads the bundle.
 * FixWagonAudio is subscribed second and looks up the wagons by name in the prefab manager, so it
 * relies on AddWagons having registered them first.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Extensions;
using Jotunn.Managers;
using Jotunn.Utils;
using UnityEngine;
using Logger = Jotunn.Logger;

namespace VagonsBRILENIA
{
    /// <summary>
    /// The network attribute makes clients and server require this mod on both sides, with versions
    /// matching down to the minor number.
    /// </summary>
    [BepInPlugin(PluginGUID, PluginName,PluginVersion)]
    [BepInDependency(Jotunn.Main.ModGuid)]
    [NetworkCompatibility(CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness.Minor)]
    
    internal class vagonsBRILENIA : BaseUnityPlugin
    {
        public const string PluginGUID = "BRILENIAVagons";
        public const string PluginName = "VagonsBRILENIA";
        public const string PluginVersion = "1.0.1";
        /// <summary>
        /// Static so the logger can be reached without a plugin instance; it is set at the start of
        /// Awake.
        /// </summary>
        internal static ManualLogSource Log;
        private CustomLocalization Localization;
        /// <summary>
        /// Holds the bundle only until AddWagons finishes, because its finally block unloads it.
        /// </summary>
        public AssetBundle WagonAssets;
        public ConfigEntry<bool> AddWagonsEnable;
        public GameObject WagonCrate;

        /// <summary>
        /// Must run before AddWagons fires, because AddWagons reads AddWagonsEnable without a null
        /// check.
        /// </summary>
        public void CreateConfigurationValues()
        {
            // Writes the config file each time a value is set, so synced or edited values persist.
            Config.SaveOnConfigSet = true;
            // IsAdminOnly lets the server's value be pushed to clients. The value is read only
            // once, inside AddWagons, so a change takes effect only on the next start.
            AddWagonsEnable = Config.Bind("Wagons", "Enable", true, new ConfigDescription("Adds Wagons.", null, new ConfigurationManagerAttributes { IsAdminOnly = true }));
            // The sync handler only logs, telling the first sync after joining apart from later
            // ones; it changes no pieces.
            SynchronizationManager.OnConfigurationSynchronized += (obj, attr) =>
            {
                if (attr.InitialSynchronization)
                {
                    Jotunn.Logger.LogMessage("Initial Config sync event received for DoDSoloExperience");
                }
                else
                {
                    Jotunn.Logger.LogMessage("Config sync event received for DoDSoloExperience");
                }
            };
        }

        /// <summary>
        /// Each step is wrapped in one try. A throw in any step skips every step after it,
        /// including both event subscriptions, and only logs a warning.
        /// </summary>
        private void Awake()
        {
            try
            {
                Log = base.Logger;
                CreateConfigurationValues();
                LoadBundle();
                AddLocalizations();
                // Both handlers remove themselves in finally blocks, so each runs at most once per
                // session even if the event fires again.
                PrefabManager.OnVanillaPrefabsAvailable += AddWagons;
                PrefabManager.OnVanillaPrefabsAvailable += FixWagonAudio;
            }
            catch (Exception e)
            {
                base.Logger.LogWarning($"Exception caught while executing Vagons awake: {e}");
            }
        }

        private void AddLocalizations()
        {
            try
            {
                Localization = new CustomLocalization();
                LocalizationManager.Instance.AddLocalization(Localization);
                // Keys are translation tokens that the bundle prefabs are expected to reference;
                // only English text is supplied.
                Localization.AddTranslation("English", new Dictionary<string, string>
                {
                    {"war_wagon3p_hw", "Battle Wagon"},
                    { "war_wagon3p_desc_hw", "Four wheeled Battle Wagon for 3 people"},
                    {"tool_wagon_hw", "Iron Wagon"},
                    { "tool_wagon_desc_hw", "Four wheeled Wagon with medium storage"},
                    {"tool_wagonmed_hw", "Blackmetal Wagon"},
                    { "tool_wagonmed_desc_hw", "Four wheeled Wagon with large storage"}

                });
            }
            catch (Exception e)
            {
                base.Logger.LogWarning($"Exception caught while adding Localication for Vagons: {e}");
            }

        }


        public void LoadBundle()
        {
            try
            {

                    // A failure leaves WagonAssets null, which makes the first LoadAsset in
                    // AddWagons throw into its inner catch.
                    WagonAssets = AssetUtils.LoadAssetBundleFromResources("wagons", Assembly.GetExecutingAssembly());
                
            }
            catch (Exception e)
            {
                base.Logger.LogWarning($"Exception caught while loading Vagon bundle: {e}");
            }

        }

        /// <summary>
        /// The outer try/finally exists only so that cleanup runs whether registration succeeds, is
        /// disabled, or throws.
        /// </summary>
        private void AddWagons()
        {   
            try
            {
                try
                {
                    // Wagon_HW acts as the presence check: if it is missing from the bundle,
                    // nothing is registered.
                    GameObject Wagon = WagonAssets.LoadAsset<GameObject>("Wagon_HW");
                    if (Wagon != null)
                    {
                        if (AddWagonsEnable.Value)
                        {   
                            WagonCrate = WagonAssets.LoadAsset<GameObject>("WagonCrate_HW");
                            // Checks whether another source has already registered the crate
                            // prefab, so it is not added twice under the same name.
                            GameObject crate = PrefabManager.Instance.GetPrefab("WagonCrate_HW");
                            if (crate != null)
                            {   

                                base.Logger.LogMessage("Vagon Crate already added.");

                            }
                            else
                            {
                                // Registered as a plain prefab rather than a piece, since it has
                                // no build cost or hammer entry.
                                PrefabManager.Instance.AddPrefab(new CustomPrefab(WagonCrate, true));
                                
                            }
                            // Passing true asks Jotunn to resolve mock references in the bundle
                            // prefab to real game prefabs.
                            CustomPiece ironWagon = new CustomPiece(Wagon, true, new PieceConfig
                            {
                                PieceTable = "_HammerPieceTable",
                                Category = "Misc",
                                Requirements = new RequirementConfig[]
                                {
                                    new RequirementConfig
                                    {
                                        // Recover = true gives each material back when the piece
                                        // is deconstructed. This wagon costs 15 Resin, 15 Wood, 10
                                        // FineWood and 5 Iron.
                                        Item = "Resin",
                                        Amount = 15,
                                        Recover = true
                                    },
                        new RequirementConfig
                        {
                            Item = "Wood",
                            Amount = 15,
                            Recover = true
                        },
                        new RequirementConfig
                        {
                            Item = "FineWood",
                            Amount = 10,
                            Recover = true
                        },
                         new RequirementConfig
                         {
                             Item = "Iron",
                             Amount = 5,
                             Recover = true
                         }
                        }
                            });
                            PieceManager.Instance.AddPiece(ironWagon);
                            // Unlike Wagon_HW, this asset is not null-checked before it is wrapped
                            // in a piece.
                            var MediumVagon = WagonAssets.LoadAsset<GameObject>("WagonMedium_HW");

                            // This piece uses the same table and category as the first one. Its
                            // cost is higher: 25 Wood, 20 FineWood and 5 BlackMetal in place of
                            // Iron, plus the same 15 Resin.
                            CustomPiece medium = new CustomPiece(MediumVagon, true, new PieceConfig
                            {
                                PieceTable = "_HammerPieceTable",
                                Category = "Misc",
                                Requirements = new RequirementConfig[]
                                {
                                    new RequirementConfig
                                {
                                    Item = "Resin",
                                    Amount = 15,
                                    Recover = true
                                },
                                new RequirementConfig
                        {
                            Item = "Wood",
                            Amount = 25,
                            Recover = true
                        },
                        new RequirementConfig
                        {
                            Item = "FineWood",
                            Amount = 20,
                            Recover = true
                        },
                         new RequirementConfig
                         {
                             Item = "BlackMetal",
                             Amount = 5,
                             Recover = true
                         }
                        }
                            });
                            PieceManager.Instance.AddPiece(medium);

                        }
                        else
                        {
                            base.Logger.LogMessage("Vagons disabled");
                        }

                    }
                    else
                    {
                        base.Logger.LogMessage("Vagons not found");
                    }
                }
                catch (Exception e)
                {
                    base.Logger.LogWarning($"Exception caught while adding Vagons: {e}");
                }
            }
            finally
            {
                // Removing the handler while the event is being raised does not stop the current
                // call to FixWagonAudio, since the delegate list was already taken.
                PrefabManager.OnVanillaPrefabsAvailable -= AddWagons;
                // false frees the bundle's compressed data but keeps the loaded prefabs alive,
                // because the registered pieces still reference them.
                WagonAssets.Unload(false);
            }
        }
       
        /// <summary>
        /// Routes the wagons' sound through the game's ambient mixer group, so that the ambient
        /// volume setting controls it.
        /// </summary>
        private void FixWagonAudio()
        {
            try
            {
                try
                {
                    // Uses the prefabs registered by AddWagons, not the bundle, which has been
                    // unloaded by this point.
                    GameObject Wagon = PrefabManager.Instance.GetPrefab("Wagon_HW");
                    GameObject MediumVagon = PrefabManager.Instance.GetPrefab("WagonMedium_HW");
                    if (Wagon != null)
                    {
                        
                        // GetComponentInChildren returns the first active AudioSource on the
                        // object or its children; only that one source is rerouted.
                        Wagon.GetComponentInChildren<AudioSource>().outputAudioMixerGroup = AudioMan.instance.m_ambientMixer;
                        MediumVagon.GetComponentInChildren<AudioSource>().outputAudioMixerGroup = AudioMan.instance.m_ambientMixer;
                    }
                }

                catch (Exception e)
                {
                    base.Logger.LogWarning($"Exception caught while adding AudioMixer to Vagons: {e}");
                }

            }
            finally
            {
                // Unsubscribes even when rerouting fails, so a failure is logged once and not
                // retried.
                PrefabManager.OnVanillaPrefabsAvailable -= FixWagonAudio;

            }
        }

    }
}
