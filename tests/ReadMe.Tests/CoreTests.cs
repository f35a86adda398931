/*
 * Checks the book data kept on an item. Pages and the name survive cloning the item, and writes
 * past the last page are dropped. Loading from stored JSON recovers what fits and falls back to
 * defaults on text that does not parse. A book loaded from another stays separate from its source
 * and reports itself read-only. The constructor resets the world, and because xUnit builds a new
 * instance for each test, every test starts fresh.
 */
using ItemDataManager;
using Xunit;

namespace ReadMe.Tests;

public class CoreTests
{
    public CoreTests() => World.Reset();

    /// <summary>
    /// This attaches a book to the item's data and gives it 20 pages, so page 20 is the last valid
    /// page in these tests.
    /// </summary>
    private static ReadMe.Core.Core NewBook(ItemDrop.ItemData item)
    {
        ReadMe.Core.Core book = item.Data().Add<ReadMe.Core.Core>();
        book.Init(20);
        return book;
    }

    [Fact]
    public void PagesAndNameComeBackFromACloneAndStayWithinTheBook()
    {
        var item = new ItemDrop.ItemData();
        ReadMe.Core.Core book = NewBook(item);
        book.SetTextForPage(20, "Last");
        // Page 21 lies past the 20 pages, so the clone reads it back as empty text.
        book.SetTextForPage(21, "Past the end");
        book.SetBookName("Diary");

        // Cloning the item reloads the book from its data, giving a different object whose
        // contents must match.
        ReadMe.Core.Core copy = item.Clone().Data().Get<ReadMe.Core.Core>();
        Assert.NotSame(book, copy);
        Assert.Equal(("Last", "", "Diary", 20), (copy.GetTextForPage(20), copy.GetTextForPage(21), copy.GetBookName(), copy.GetMaxPages()));
    }

    [Fact]
    public void LoadRecoversWhatItCanFromDataThatDoesNotFitTheBook()
    {
        var item = new ItemDrop.ItemData();
        // The JSON gives five pages, a name, both flags, and pages under "1" and the non-numeric
        // key "x". After a clone reloads it, the name, the page count and page 1 come back, while
        // IsMagic reads false and CanEdit false.
        NewBook(item).Value = "{\"MaxPages\":5,\"BookName\":\"Old\",\"IsMagic\":true,\"CannotEdit\":true,\"Pages\":{\"1\":\"kept\",\"x\":\"dropped\"}}";
        ReadMe.Core.Core recovered = item.Clone().Data().Get<ReadMe.Core.Core>();
        Assert.Equal(("Old", 5, false, false, "kept"), (recovered.GetBookName(), recovered.GetMaxPages(), recovered.IsMagic(), recovered.CanEdit(), recovered.GetTextForPage(1)));

        // Text that is not JSON leaves the defaults in place: the name "Unknown Book" and zero
        // pages.
        item.Data().Get<ReadMe.Core.Core>().Value = "not json";
        ReadMe.Core.Core empty = item.Clone().Data().Get<ReadMe.Core.Core>();
        Assert.Equal(("Unknown Book", 0), (empty.GetBookName(), empty.GetMaxPages()));
    }

    [Fact]
    public void ACopyIsReadOnlyAndSeparateFromItsSource()
    {
        ReadMe.Core.Core source = NewBook(new ItemDrop.ItemData());
        source.SetTextForPage(1, "Original");
        ReadMe.Core.Core copy = NewBook(new ItemDrop.ItemData());
        // After the load, writing to the copy must leave the source's page 1 as "Original", and
        // the copy must report that it cannot be edited.
        copy.LoadFromOther(source);
        copy.SetTextForPage(1, "Changed");
        Assert.Equal(("Original", false), (source.GetTextForPage(1), copy.CanEdit()));
    }
}
