using ReadMe.Registration;
using StandInGame;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ReadMe.Tests;

/// <summary>
/// One world for all tests, started as the stand-in game starts it, on a BepInEx folder that
/// holds a saved setting, a saved talk text and two templates of the tests' own.
/// </summary>
public static class World
{
    public static readonly string BepInEx = Path.Combine(Path.GetTempPath(), "readme-tests-" + Guid.NewGuid().ToString("N"));
    public static readonly string Books = Path.Combine(BepInEx, "config", "ReadMe", "Books");
    public static readonly Player Player;
    public static readonly string StartOutput;
    private static readonly StringWriter Output = new();

    static World()
    {
        Directory.CreateDirectory(Books);
        File.WriteAllText(Path.Combine(BepInEx, "config", "WelriDor.ReadMe.cfg"),
            "[02 - Settings]\n04 - Distribute Example Book = Admin\n[Texts]\nrm_bookp_occult_1 Texts = One|Two|Three\nrm_bookp_occult_1 Cooldown = 0\n");
        File.WriteAllText(Path.Combine(Books, "Journal.yaml"),
            "Title: My Journal\nMaxPages: 4\nTitleFontSize: 30\nBodyFontSize: 12\nPages:\n  1: Day one\n  2: Day two\n");
        File.WriteAllText(Path.Combine(Books, "broken.yml"), "Title: [unclosed\nPages: 3\n");
        Console.SetOut(Output);
        Player = Host.Start(BepInEx, "Tester", 42, false);
        StartOutput = Output.ToString();
    }

    /// <summary>Runs input lines as the stand-in game does and returns what they printed.</summary>
    public static string Run(params string[] lines)
    {
        int start = Output.GetStringBuilder().Length;
        foreach (string line in lines) Host.Run(line);
        return Output.ToString()[start..];
    }

    /// <summary>An empty inventory, the reader closed and the settings at their defaults.</summary>
    public static void Reset()
    {
        Run("key Escape", "aim", "release LeftShift", "release LeftControl");
        Player.GetInventory().GetAllItems().Clear();
        Config.BookPermissions.Value = Config.BookPermission.Default;
        Config.BookAdminOnly.Value = false;
    }

    public static ReadMe.Core.Core Book(int slot) =>
        ItemDataManager.ItemExtensions.Data(Player.GetInventory().GetItemAt(slot % 8, slot / 8)).Get<ReadMe.Core.Core>();
}
