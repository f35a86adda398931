/*
 * Checks what starting the plugin leaves in the shared World: book items with Workbench recipes
 * and page limits, nine hammer pieces, effect prefabs, a filtered start log, a settings file that
 * round-trips, and starter books handed out once per player. World.StartOutput is captured once
 * when World is first touched, so the tests that read it see the same start log whatever order
 * they run in. Every test shares one Player and inventory, so each relies on the constructor's
 * Reset and on tests not running in parallel.
 */
using ReadMe.Registration;
using Xunit;

namespace ReadMe.Tests;

public class StartTests
{
    private static readonly Player Player = World.Player;

    /// <summary>
    /// xUnit builds a new instance per test, so Reset runs before each one: the inventory is
    /// emptied, the reader is closed and both book settings go back to their defaults.
    /// </summary>
    public StartTests() => World.Reset();

    [Fact]
    public void StartRegistersTheBooksWithWorkbenchRecipesAndPages()
    {
        Assert.Same(ReadMePlugin.context, UnityEngine.Object.FindAnyObjectByType<ReadMePlugin>());
        // Expected page limits per item prefab: the wizard book allows 50 and the example book 10.
        var pages = new Dictionary<string, int>
        {
            ["rm_booki_guide"] = 20, ["rm_booki_example_book"] = 10, ["rm_booki_occult"] = 20, ["rm_booki_occult_1"] = 20,
            ["rm_booki_occult_2"] = 20, ["rm_booki_occult_3"] = 20, ["rm_booki_wizard"] = 50,
        };
        foreach (var (name, maxPages) in pages)
        {
            ItemDrop.ItemData item = ZNetScene.instance.GetPrefab(name).GetComponent<ItemDrop>().m_itemData;
            Recipe recipe = ObjectDB.instance.GetRecipe(item);
            Assert.Equal("Workbench", recipe.m_craftingStation.m_name);
            // Assert.Equal compares the sequences in order, so the materials must be listed in
            // exactly this order, under their display names.
            Assert.Equal(["Fine wood", "Deer hide", "Resin"], recipe.m_resources.Select(r => r.m_resItem.m_itemData.m_shared.m_name));
            Assert.Equal(maxPages, ItemDataManager.ItemExtensions.Data(item).Get<ReadMe.Core.Core>().GetMaxPages());
        }
    }

    [Fact]
    public void StartPutsTheNinePiecesInTheHammerTable()
    {
        List<UnityEngine.GameObject> pieces = ObjectDB.instance.GetItemPrefab("Hammer").GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces.m_pieces;
        // Exactly nine pieces are expected, so any extra entry in the hammer table fails this
        // test.
        Assert.Equal(9, pieces.Count);
        foreach (global::Piece piece in pieces.Select(p => p.GetComponent<global::Piece>()))
        {
            Assert.Equal("Literature", piece.m_category);
            Assert.Equal("Workbench", piece.m_craftingStation.m_name);
            // Every requirement must be recoverable, so removing a piece gives all its materials
            // back.
            Assert.All(piece.m_resources, r => Assert.True(r.m_recover));
            // Each piece must also be registered in ZNetScene under its game object name.
            Assert.NotNull(ZNetScene.instance.GetPrefab(piece.gameObject.name));
        }
    }

    [Fact]
    public void EffectsAreRegisteredAndTheirAudioGoesToTheSfxGroup()
    {
        foreach (string name in new[] { "place", "hit", "destroy" })
        {
            Assert.NotNull(ZNetScene.instance.GetPrefab("vfx_book_" + name));
            Assert.Equal("SFX", ZNetScene.instance.GetPrefab("sfx_book_" + name).GetComponent<UnityEngine.AudioSource>().outputAudioMixerGroup.name);
        }
    }

    [Fact]
    public void DebugLinesWithAPlatformUserIdAreDropped()
    {
        Assert.Contains("Spawned Tester", World.StartOutput);
        Assert.DoesNotContain("PlatformUserID", World.StartOutput);
    }

    [Fact]
    public void SettingsAreReadFromAndWrittenToTheConfigFile()
    {
        // Admin here is the value World wrote into the settings file before start, so this proves
        // the file was read.
        Assert.Equal(Config.GuideBookDistribution.Admin, Config.ExampleBookDistributions.Value);
        Config.BookAdminOnly.Value = true;
        // Setting the value saves the file, so it is read here while it still says True and only
        // then reset.
        string saved = File.ReadAllText(Path.Combine(World.BepInEx, "config", "WelriDor.ReadMe.cfg"));
        Config.BookAdminOnly.Value = false;
        Assert.Contains("01 - Book Commands Admin Only = True", saved);
        Assert.Contains("04 - Distribute Example Book = Admin", saved);
        // This text was never in the file World wrote, so its presence shows that default values
        // are written out too.
        Assert.Contains("rm_bookp_wizard Texts = I'm a book!", saved);
    }

    [Fact]
    public void StarterBooksAreGivenOncePerPlayerByTheDistributionSettings()
    {
        // At the start the guide went to everyone; the example book only to admins, which Tester is not.
        Assert.Contains("You received the Guide Book!", World.StartOutput);
        Assert.DoesNotContain("You received the Example Book!", World.StartOutput);
        // A second spawn grants nothing, because the guide has already been given to this player.
        Player.OnSpawned();
        // Only the text printed during "wait 0" is returned, so this check expects any grant to be
        // printed during the wait.
        Assert.DoesNotContain("You received", World.Run("wait 0"));

        // The admin list holds platform ids.
        ZNet.instance.m_adminList.Add("42");
        Player.OnSpawned();
        string output = World.Run("wait 0");
        // The list is cleared before the asserts so that a failing assert cannot leave the player
        // an admin for later tests.
        ZNet.instance.m_adminList.Clear();
        Assert.Contains("You received the Example Book!", output);
        Assert.DoesNotContain("Guide Book", output);
        // Slot 0 holds the example book, because Reset emptied the inventory and the guide was not
        // given again.
        Assert.Equal("An example book.\n", World.Book(0).GetTextForPage(1));
        // What the player wrote in it stays through the next spawn.
        World.Book(0).SetTextForPage(1, "Mine");
        Player.OnSpawned();
        World.Run("wait 0");
        Assert.Equal("Mine", World.Book(0).GetTextForPage(1));
        // The flag file name joins the player id 42 with the book it records; its presence is what
        // stops a second grant.
        Assert.True(File.Exists(Path.Combine(World.BepInEx, "config", "WelriDor", "ReadMe", "PlayerFlags", "42_example_book_guide_received.flag")));
    }
}
