/*
 * Tests what books and book pieces do in play: tooltip content, copying a book when both modifier
 * keys are held, placing a book on an item stand, and talking pieces that cycle through their
 * configured lines. Inputs such as hold, aim, use and interact go through World.Run, and the
 * assertions match the tagged lines the host prints.
 */
using ItemDataManager;
using Xunit;

namespace ReadMe.Tests;

public class WorldTests
{
    public WorldTests() => World.Reset();

    [Fact]
    public void TooltipOfABookAddsItsDataButNotInCraftingPreviews()
    {
        World.Run("spawn rm_booki_wizard");
        string tooltip = World.Run("tooltip 0");
        Assert.Contains("Book Name:</color> <color=green>Untitled Book", tooltip);
        Assert.Contains("Max Pages:</color> <color=green>50", tooltip);
        Assert.Contains("Right Click</color> <color=yellow>to read", tooltip);
        Assert.Contains("to copy", tooltip);
        ItemDrop.ItemData item = World.Player.GetInventory().GetItemAt(0, 0);
        // When the crafting flag is true, the tooltip is only the item's base description, with no
        // book data.
        Assert.Equal("A book once owned by a wizard", ItemDrop.ItemData.GetTooltip(item, 1, true, 0));
    }

    [Fact]
    public void CopyTakesTheMaterialsAndGivesAReadOnlyCopy()
    {
        World.Run("spawn rm_booki_wizard");
        ItemDrop.ItemData original = World.Player.GetInventory().GetItemAt(0, 0);
        original.m_crafterName = "Scribe";
        World.Book(0).SetTextForPage(1, "Spell");

        // Holding Shift and Control makes use copy the book instead of opening it; with no
        // materials, nothing is made.
        string output = World.Run("hold LeftShift", "hold LeftControl", "use 0");
        Assert.Contains("[message] Missing materials", output);
        Assert.Single(World.Player.GetInventory().GetAllItems());

        // Two fine wood go in and one is left afterwards, so the copy uses one fine wood and all
        // the resin.
        output = World.Run("spawn FineWood 2", "spawn DeerHide", "spawn Resin", "use 0");
        Assert.Contains("[message] Book copied", output);
        Assert.DoesNotContain("[reader]", output);
        // The leftover materials are in the inventory too, so the copy is the other item that
        // carries book data.
        ItemDrop.ItemData copy = World.Player.GetInventory().GetAllItems().Single(i => i != original && i.Data().Get<ReadMe.Core.Core>() != null);
        ReadMe.Core.Core book = copy.Data().Get<ReadMe.Core.Core>();
        // The copy keeps the page text and the crafter name but cannot be edited.
        Assert.Equal(("Spell", false, "Scribe"), (book.GetTextForPage(1), book.CanEdit(), copy.m_crafterName));
        Assert.Equal(1, World.Player.GetInventory().CountItems("Fine wood"));
        Assert.Equal(0, World.Player.GetInventory().CountItems("Resin"));
        // A read-only copy's tooltip has no copy hint.
        Assert.DoesNotContain("to copy", ItemDrop.ItemData.GetTooltip(copy, 1, false, 0));
    }

    [Fact]
    public void ABookUsedWhileAimingAtAnItemStandGoesOnTheStand()
    {
        // Using the book while aiming at an item stand puts it on the stand and never opens the
        // reader.
        string output = World.Run("spawn rm_booki_occult", "aim itemstand", "use 0");
        Assert.Contains("[item stand] holds Occult Book", output);
        Assert.DoesNotContain("[reader]", output);
        Assert.Empty(World.Player.GetInventory().GetAllItems());
    }

    [Fact]
    public void TalkingPiecesSayTheirLinesInOrderWithinTheirCooldown()
    {
        // World's settings give occult_1 the lines One|Two|Three with a cooldown of 0, so each
        // interact says the next line, and the fourth starts again at One.
        string output = World.Run("aim rm_bookp_occult_1", "interact", "interact", "interact", "interact");
        Assert.Contains("[npc rm_bookp_occult_1(Clone)] One (10s)\n[npc rm_bookp_occult_1(Clone)] Two (10s)\n" +
            "[npc rm_bookp_occult_1(Clone)] Three (10s)\n[npc rm_bookp_occult_1(Clone)] One (10s)", output);
        Assert.Contains("[hover] [<color=yellow><b>E</b></color>] Interact", output);

        output = World.Run("aim rm_bookp_memories_private", "interact", "interact");
        // The second interact comes within the piece's cooldown, so its line is said only once.
        Assert.Single(output.Split('\n'), l => l.StartsWith("[npc rm_bookp_memories_private(Clone)] I'm storing your wonderful memories"));
        // The book wheel piece says nothing when used.
        Assert.DoesNotContain("[npc", World.Run("aim rm_bookwheel_books", "interact"));
    }
}
