/*
 * xUnit tests that start the vagonsBRILENIA plugin through the stub GameObject and play the game's
 * part by setting the ambient mixer and raising the vanilla-prefabs event. They then check the
 * log, the enable setting, the two wagon pieces, the crate prefab, the sound mixer and the English
 * texts. Console output is captured while the plugin starts, so tests can assert on lines from the
 * plugin and from Jotunn. The managers are static singletons, so each Load adds to what earlier
 * tests registered. Tests compare with state read before loading rather than assume empty
 * managers.
 */
using System;
using System.IO;
using System.Linq;
using Jotunn.Entities;
using Jotunn.Managers;
using UnityEngine;
using UnityEngine.Audio;
using VagonsBRILENIA;
using Xunit;

namespace BRILENIAVagonsMod.Tests;

// The managers are process-wide, as in the game: no test depends on another's order.
public class WagonsTests
{
    private vagonsBRILENIA plugin;

    private static string Capture(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        // Every Console write made during action, including ManualLogSource lines, goes into log
        // until the old writer is put back.
        Console.SetOut(log);
        action();
        Console.SetOut(console);
        return log.ToString();
    }

    private string Load()
    {
        return Capture(() =>
        {
            plugin = (vagonsBRILENIA)new GameObject("BepInEx_Manager").AddComponent(typeof(vagonsBRILENIA));
            AudioMan.instance = new AudioMan { m_ambientMixer = new AudioMixerGroup() };
            PrefabManager.RaiseOnVanillaPrefabsAvailable();
        });
    }

    private static string Describe(string name)
    {
        // Throws if the piece was never registered, so it is only called after a Load. For
        // Wagon_HW it gives "_HammerPieceTable Misc, 15 Resin True, ...".
        var config = PieceManager.Instance.GetPiece(name).PieceConfig;
        return config.PieceTable + " " + config.Category + string.Concat(config.Requirements.Select(requirement => $", {requirement.Amount} {requirement.Item} {requirement.Recover}"));
    }

    [Fact]
    public void AwakeRunsWithoutWarning()
    {
        Assert.DoesNotContain("[Warning:", Load());
        // No cfg file exists in this test, so Bind returns the default, which must be true.
        Assert.True(plugin.AddWagonsEnable.Value);
    }

    [Fact]
    public void WagonsGoOnTheHammerWithTheCrate()
    {
        Load();
        Assert.Equal("_HammerPieceTable Misc, 15 Resin True, 15 Wood True, 10 FineWood True, 5 Iron True", Describe("Wagon_HW"));
        Assert.Equal("_HammerPieceTable Misc, 15 Resin True, 25 Wood True, 20 FineWood True, 5 BlackMetal True", Describe("WagonMedium_HW"));
        Assert.NotNull(PrefabManager.Instance.GetPrefab("WagonCrate_HW"));
    }

    [Fact]
    public void EnableFalseInTheCfgAddsNoWagon()
    {
        CustomPiece before = PieceManager.Instance.GetPiece("Wagon_HW");
        Directory.CreateDirectory("BepInEx/config");
        // Read only if the plugin's GUID is BRILENIAVagons, since the stub builds the path from
        // the GUID. Bind takes false from "Enable = false" under [Wagons]. After [Other] the
        // section no longer matches, so its true is skipped.
        File.WriteAllText("BepInEx/config/BRILENIAVagons.cfg", "[Wagons]\nEnable = false\n[Other]\nEnable = true\n");
        string log = Load();
        // Removed right after loading so that later tests' Loads bind the default again.
        File.Delete("BepInEx/config/BRILENIAVagons.cfg");
        Assert.False(plugin.AddWagonsEnable.Value);
        Assert.Contains("Vagons disabled", log);
        // The disabled plugin adds no piece, so whatever an earlier test left under Wagon_HW
        // (possibly null) is still there.
        Assert.Same(before, PieceManager.Instance.GetPiece("Wagon_HW"));
    }

    [Fact]
    public void ARegisteredCrateIsKept()
    {
        GameObject crate = new GameObject("WagonCrate_HW");
        // Registered before loading, so the plugin must find it, log that, and leave this exact
        // object in place.
        PrefabManager.Instance.AddPrefab(new CustomPrefab(crate, true));
        Assert.Contains("Vagon Crate already added.", Load());
        Assert.Same(crate, PrefabManager.Instance.GetPrefab("WagonCrate_HW"));
    }

    [Fact]
    public void WagonSoundGoesToTheAmbientMixer()
    {
        Load();
        foreach (string name in new[] { "Wagon_HW", "WagonMedium_HW" })
        {
            // Looked up through PrefabManager, which AddPiece also fills, so this checks the
            // registered prefab itself.
            Assert.Same(AudioMan.instance.m_ambientMixer, PrefabManager.Instance.GetPrefab(name).GetComponentInChildren<AudioSource>().outputAudioMixerGroup);
        }
    }

    [Fact]
    public void EnglishTextsAreAdded()
    {
        Load();
        Assert.Equal("Battle Wagon", LocalizationManager.Instance.TryTranslate("war_wagon3p_hw"));
        Assert.Equal("Four wheeled Wagon with large storage", LocalizationManager.Instance.TryTranslate("tool_wagonmed_desc_hw"));
    }

    [Fact]
    public void ConfigSyncIsLogged()
    {
        Load();
        string log = Capture(() =>
        {
            SynchronizationManager.RaiseOnConfigurationSynchronized(true);
            SynchronizationManager.RaiseOnConfigurationSynchronized(false);
        });
        // The handler logs through Jotunn's Logger, hence the Jotunn source. The true raise gives
        // the "Initial" wording first and the false raise the plain one last.
        Assert.StartsWith("[Message:Jotunn] Initial Config sync event received for DoDSoloExperience", log);
        Assert.EndsWith("[Message:Jotunn] Config sync event received for DoDSoloExperience\n", log);
    }
}
