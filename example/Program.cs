// Does the hosts' part: BepInEx's, the game's and the server's.
using System;
using System.Linq;
using System.Reflection;
using BepInEx;
using Jotunn.Entities;
using Jotunn.Managers;
using UnityEngine;
using UnityEngine.Audio;

// Loads the mod assembly and starts its BepInPlugin-marked type as BepInEx would. It then plays
// the game's and the server's part: it sets the ambient mixer and raises the vanilla-prefabs and
// config-sync events. Finally it prints the wagon texts, both wagon recipes and their sound mixer,
// and whether the crate prefab exists.
Type plugin = Assembly.Load("BRILENIAVagonsMod").GetTypes().First(type => type.GetCustomAttribute<BepInPlugin>() != null);
new GameObject("BepInEx_Manager").AddComponent(plugin);
// Set before the prefab event is raised, the same order the tests use, which later find this mixer
// on the wagons' AudioSource.
AudioMan.instance = new AudioMan { m_ambientMixer = new AudioMixerGroup { name = "AmbientMixer" } };
PrefabManager.RaiseOnVanillaPrefabsAvailable();
SynchronizationManager.RaiseOnConfigurationSynchronized(true);
foreach (string token in new[] { "war_wagon3p_hw", "war_wagon3p_desc_hw", "tool_wagon_hw", "tool_wagon_desc_hw", "tool_wagonmed_hw", "tool_wagonmed_desc_hw" })
{
    Console.WriteLine($"{token}: {LocalizationManager.Instance.TryTranslate(token)}");
}
foreach (string name in new[] { "Wagon_HW", "WagonMedium_HW" })
{
    CustomPiece piece = PieceManager.Instance.GetPiece(name);
    // GetPiece gives null for a name that was never added, for example when the config disabled
    // the wagons, so that name prints nothing.
    if (piece != null)
    {
        var config = piece.PieceConfig;
        Console.WriteLine($"{name} on {config.PieceTable}, {config.Category}: {string.Join(", ", config.Requirements.Select(requirement => $"{requirement.Amount} {requirement.Item}"))}; sound: {piece.Prefab.GetComponentInChildren<AudioSource>().outputAudioMixerGroup.name}");
    }
}
Console.WriteLine($"WagonCrate_HW registered: {PrefabManager.Instance.GetPrefab("WagonCrate_HW") != null}");
