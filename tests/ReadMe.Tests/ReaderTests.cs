using ItemDataManager;
using ReadMe.Registration;
using Xunit;

namespace ReadMe.Tests;

public class ReaderTests
{
    public ReaderTests() => World.Reset();

    [Fact]
    public void UsingABookFromTheInventoryClosesItAndOpensPagesOneAndTwo()
    {
        // Using slot 0 while the inventory is open should close the inventory and open the reader
        // on empty pages 1 and 2, with the cursor unlocked.
        string output = World.Run("spawn rm_booki_occult", "inventory", "use 0");
        Assert.Contains("[inventory] closed", output);
        Assert.Contains("[reader] Untitled Book (read-only: False", output);
        Assert.Contains("[reader] page 1: \n[reader] page 2: ", output);
        Assert.Contains("cursor None", output);
        // Escape closes the reader, so its last printed line is "closed", and the cursor is locked
        // again.
        Assert.EndsWith("[reader] closed\n", World.Run("key Escape"));
        Assert.Equal(UnityEngine.CursorLockMode.Locked, UnityEngine.Cursor.lockState);
    }

    [Fact]
    public void TextWrittenInTheReaderIsKeptInTheBookAndItsCopies()
    {
        // Each field is ended a different way: the left page with Enter, the right page by
        // deselecting, and the name with Escape. The name is still expected to keep "Named" even
        // though Escape cancels that edit.
        World.Run("spawn rm_booki_occult_1", "use 0", "type left Alpha", "end enter", "type right Beta", "end deselect",
            "type name Named", "end escape", "key Escape");
        // A clone reloads the book from the item's data, so this checks what was stored rather
        // than what the open reader shows.
        ItemDrop.ItemData clone = World.Player.GetInventory().GetItemAt(0, 0).Clone();
        ReadMe.Core.Core book = clone.Data().Get<ReadMe.Core.Core>();
        Assert.Equal(("Alpha", "Beta", "Named"), (book.GetTextForPage(1), book.GetTextForPage(2), book.GetBookName()));
        Assert.Contains("[reader] page 1: Alpha\n[reader] page 2: Beta", World.Run("use 0"));
    }

    [Fact]
    public void EscapeClosesTheReaderAndSavesWhatIsBeingTyped()
    {
        // The text is typed but never ended; closing with the Escape key must still store it in
        // page 1.
        World.Run("spawn rm_booki_occult_1", "use 0", "type left Unfinished");
        Assert.Contains("[reader] closed", World.Run("key Escape"));
        Assert.Equal("Unfinished", World.Book(0).GetTextForPage(1));
    }

    [Fact]
    public void PagesTurnByTwoWithinTheBook()
    {
        World.Run("spawn rm_booki_example_book", "use 0");
        // Output is empty when the reader's text does not change. From pages 1 and 2, a left click
        // changes nothing. Four right clicks move the left page to 3, 5, 7 and 9, and a fifth
        // right click changes nothing.
        Assert.Equal("", World.Run("click left"));
        Assert.Contains("[reader] page 9: ", World.Run("click right", "click right", "click right", "click right"));
        Assert.Equal("", World.Run("click right"));
    }

    [Fact]
    public void BookPermissionOverridesTheBooksOwnFlag()
    {
        World.Run("spawn rm_booki_occult_2", "spawn rm_booki_occult_2");
        // Book 1 becomes a copy of book 0, so typing into it is refused.
        World.Book(1).LoadFromOther(World.Book(0));
        Assert.Contains("[reader] read-only", World.Run("use 1", "type left x"));

        Config.BookPermissions.Value = Config.BookPermission.Editable;
        // The reader line itself holds "read-only: False", so this check looks for the refusal
        // message together with its newline.
        Assert.DoesNotContain("read-only\n", World.Run("key Escape", "use 1", "type left x"));

        Config.BookPermissions.Value = Config.BookPermission.ReadOnly;
        // With the ReadOnly setting, even book 0, which is not a copy, refuses typing in its name.
        Assert.Contains("[reader] read-only", World.Run("key Escape", "use 0", "type name x"));
    }

    [Fact]
    public void HotkeysOpenTheHotbarBookOnlyWhileTheReaderIsClosed()
    {
        World.Run("spawn rm_booki_occult", "spawn rm_booki_occult");
        World.Book(1).SetBookName("Second");
        // Alpha2 opens the second book. While it is open, Alpha1 changes nothing, and neither does
        // Alpha3, whose slot holds no book.
        Assert.Contains("[reader] Second", World.Run("key Alpha2"));
        Assert.Equal("", World.Run("key Alpha1"));
        Assert.Equal("", World.Run("key Alpha3"));
    }

    [Fact]
    public void WhileTheReaderIsOpenTheInventoryStaysHiddenAndTextInputReportsVisible()
    {
        World.Run("spawn rm_booki_occult", "use 0");
        // Showing the inventory while the reader is open prints it opening and then closing again
        // within the same step.
        Assert.Equal("[inventory] open\n[inventory] closed\n", World.Run("inventory"));
        // TextInput and StoreGui both report visible while the reader is open, and neither does
        // once Escape has closed it.
        Assert.True(TextInput.IsVisible() && StoreGui.IsVisible());
        World.Run("key Escape");
        Assert.False(TextInput.IsVisible() || StoreGui.IsVisible());
    }
}
