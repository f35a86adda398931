using System;
using System.Collections;
using System.Reflection;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using ServerSync;
using UnityEngine;

using ReadMe.Patches;

namespace ReadMe;

/// <summary>
/// Entry point that BepInEx loads: joins configuration, registration, templates, patches and the
/// reader window.
/// </summary>
[BepInPlugin(ModGUID, ModName, ModVersion)]
public class ReadMePlugin : BaseUnityPlugin
{
    internal const string ModName = "ReadMe";
    internal const string ModVersion = "1.0.0";
    internal const string Author = "WelriDor";
    internal const string ModGUID = Author + "." + ModName;
    private const string BundleName = "rm_bundle";

    public static ReadMePlugin context = null!;
    public static ManualLogSource ReadMeLogger = null!;
    private static readonly ConfigSync ConfigSync = new(ModGUID);
    private readonly Harmony _harmony = new(ModGUID);

    private void Awake()
    {
        context = this;
        ReadMeLogger = Logger;
        Registration.Config.RegisterAll(Config, ModGUID);
        Registration.Item.RegisterAll(BundleName);
        Registration.Piece.RegisterAll(BundleName);
        Registration.Effect.RegisterAll(BundleName);
        // Talk reads the piece prefabs, so it follows the pieces.
        Registration.Talk.RegisterAll(this);
        Templates.Initialize();
        _harmony.PatchAll(Assembly.GetExecutingAssembly());
        ReadMeUI.Init();
    }

    /// <summary>
    /// Escape closes the open reader. While it is open TextInput reports visible, so the game
    /// itself does not act on that key.
    /// </summary>
    private void Update()
    {
        if (ReadMeUI.IsVisible && Input.GetKeyDown(KeyCode.Escape))
        {
            ReadMeUI.Hide();
        }
    }

    /// <summary>
    /// Binds an entry in this plug-in's config file and registers it with ServerSync.
    /// </summary>
    public ConfigEntry<T> config<T>(string group, string name, T value, string description, bool synchronizedSetting = true)
    {
        ConfigEntry<T> entry = Config.Bind(group, name, value, description);
        ConfigSync.AddConfigEntry(entry).SynchronizedConfig = synchronizedSetting;
        return entry;
    }

    public static AssetBundle GetAssetBundle(string name)
    {
        return ItemManager.PrefabManager.RegisterAssetBundle(name);
    }

    /// <summary>
    /// Coroutine that waits the given number of frames, then runs the action.
    /// </summary>
    public static IEnumerator DelayedAction(Action action, int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            yield return null;
        }
        action();
    }
}
