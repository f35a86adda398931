/*
 * Builds nine placeable pieces from an asset bundle and keeps each in a static property: five
 * single books, two bookwheels and two memories books. Each piece gets English texts, material
 * costs with the third argument true, the Literature category, a Workbench requirement and
 * SpecialProperties with NoConfig false. Talk registration reads the Prefab of six of these
 * pieces, so RegisterAll here has to run first. Before it does, every property is null and that
 * lookup would throw.
 */
using PieceManager;

namespace ReadMe.Registration;

/// <summary>
/// Registration of all pieces objects.
/// </summary>
public static class Piece
{
    /// <summary>Occult book piece.</summary>
    public static BuildPiece OccultBookP { get; private set; }

    /// <summary>Occult book 1 piece.</summary>
    public static BuildPiece OccultBook1P { get; private set; }

    /// <summary>Occult book 2 piece.</summary>
    public static BuildPiece OccultBook2P { get; private set; }

    /// <summary>Occult book 3 piece.</summary>
    public static BuildPiece OccultBook3P { get; private set; }

    /// <summary>Wizard book piece.</summary>
    public static BuildPiece WizardBookP { get; private set; }

    /// <summary>Bookwheel with books piece.</summary>
    public static BuildPiece BookWheelBooks { get; private set; }

    /// <summary>Bookwheel without books piece.</summary>
    public static BuildPiece BookWheelNoBooks { get; private set; }

    /// <summary>Public wonderful memories book piece.</summary>
    public static BuildPiece PublicMemoriesBook { get; private set; }

    /// <summary>Private wonderful memories book piece.</summary>
    public static BuildPiece PrivateMemoriesBook { get; private set; }

    /// <summary>
    /// Register all pieces for the mod.
    /// </summary>
    /// <param name="bundleName">The name of the asset bundle to load pieces from.</param>
    public static void RegisterAll(string bundleName)
    {
        // Only delegates to RegisterBooks, where every piece, including the bookwheels and
        // memories books, is built.
        RegisterBooks(bundleName);
    }

    /// <summary>
    /// Costs by group: each single book takes 1 FineWood, 1 DeerHide and 1 Resin (3 items). Each
    /// bookwheel takes 10 Wood, 5 FineWood, 2 RoundLog, 5 BronzeNails and 1 Resin (23 items). Each
    /// memories book takes 2 FineWood, 2 DeerHide, 2 BronzeNails and 1 Resin (7 items).
    /// </summary>
    private static void RegisterBooks(string bundleName)
    {
        // Static PieceManager switch that enables configuration for build pieces; it is set before
        // the first BuildPiece below is constructed and is not changed again here.
        BuildPiece.ConfigurationEnabled = true;

        OccultBookP = new(bundleName, "rm_bookp_occult");
        OccultBookP.Name.English("Placeable Occult Book");
        OccultBookP.Description.English("A placeable book with occult knowledge");
        // The true third argument is PieceManager's recover flag, so this material is returned
        // when the placed piece is removed.
        OccultBookP.RequiredItems.Add("FineWood", 1, true);
        OccultBookP.RequiredItems.Add("DeerHide", 1, true);
        OccultBookP.RequiredItems.Add("Resin", 1, true);
        // All nine pieces share this category string, which groups them together in the build
        // menu.
        OccultBookP.Category.Set("Literature");
        OccultBookP.Crafting.Set(CraftingTable.Workbench);
        // NoConfig = false keeps this piece included in the configuration switched on above; every
        // block repeats the same setting.
        OccultBookP.SpecialProperties = new SpecialProperties()
        {
            NoConfig = false,
        };

        OccultBook1P = new(bundleName, "rm_bookp_occult_1");
        OccultBook1P.Name.English("Placeable Occult Book 1");
        OccultBook1P.Description.English("A placeable book with occult knowledge 1");
        OccultBook1P.RequiredItems.Add("FineWood", 1, true);
        OccultBook1P.RequiredItems.Add("DeerHide", 1, true);
        OccultBook1P.RequiredItems.Add("Resin", 1, true);
        OccultBook1P.Category.Set("Literature");
        OccultBook1P.Crafting.Set(CraftingTable.Workbench);
        OccultBook1P.SpecialProperties = new SpecialProperties()
        {
            NoConfig = false,
        };

        OccultBook2P = new(bundleName, "rm_bookp_occult_2");
        OccultBook2P.Name.English("Placeable Occult Book 2");
        OccultBook2P.Description.English("A placeable book with occult knowledge 2");
        OccultBook2P.RequiredItems.Add("FineWood", 1, true);
        OccultBook2P.RequiredItems.Add("DeerHide", 1, true);
        OccultBook2P.RequiredItems.Add("Resin", 1, true);
        OccultBook2P.Category.Set("Literature");
        OccultBook2P.Crafting.Set(CraftingTable.Workbench);
        OccultBook2P.SpecialProperties = new SpecialProperties()
        {
            NoConfig = false,
        };

        OccultBook3P = new(bundleName, "rm_bookp_occult_3");
        OccultBook3P.Name.English("Placeable Occult Book 3");
        OccultBook3P.Description.English("A placeable book with occult knowledge 3");
        OccultBook3P.RequiredItems.Add("FineWood", 1, true);
        OccultBook3P.RequiredItems.Add("DeerHide", 1, true);
        OccultBook3P.RequiredItems.Add("Resin", 1, true);
        OccultBook3P.Category.Set("Literature");
        OccultBook3P.Crafting.Set(CraftingTable.Workbench);
        OccultBook3P.SpecialProperties = new SpecialProperties()
        {
            NoConfig = false,
        };

        // Unlike WizardBookI in the item registration, no book component is attached to any piece
        // here, so placed pieces are not found by the book patches' Get<ReadMe.Core.Core>()
        // lookups.
        WizardBookP = new(bundleName, "rm_bookp_wizard");
        WizardBookP.Name.English("Placeable Wizard Book");
        WizardBookP.Description.English("A placeable book once owned by a wizard");
        WizardBookP.RequiredItems.Add("FineWood", 1, true);
        WizardBookP.RequiredItems.Add("DeerHide", 1, true);
        WizardBookP.RequiredItems.Add("Resin", 1, true);
        WizardBookP.Category.Set("Literature");
        WizardBookP.Crafting.Set(CraftingTable.Workbench);
        WizardBookP.SpecialProperties = new SpecialProperties()
        {
            NoConfig = false,
        };

        // Both bookwheels cost the same 23 materials and differ only in prefab and texts.
        BookWheelBooks = new(bundleName, "rm_bookwheel_books");
        BookWheelBooks.Name.English("Bookwheel Books");
        BookWheelBooks.Description.English("A bookwheel with some books on it");
        BookWheelBooks.RequiredItems.Add("Wood", 10, true);
        BookWheelBooks.RequiredItems.Add("FineWood", 5, true);
        BookWheelBooks.RequiredItems.Add("RoundLog", 2, true);
        BookWheelBooks.RequiredItems.Add("BronzeNails", 5, true);
        BookWheelBooks.RequiredItems.Add("Resin", 1, true);
        BookWheelBooks.Category.Set("Literature");
        BookWheelBooks.Crafting.Set(CraftingTable.Workbench);
        BookWheelBooks.SpecialProperties = new SpecialProperties()
        {
            NoConfig = false,
        };

        BookWheelNoBooks = new(bundleName, "rm_bookwheel_empty");
        BookWheelNoBooks.Name.English("Bookwheel No Books");
        BookWheelNoBooks.Description.English("An empty bookwheel");
        BookWheelNoBooks.RequiredItems.Add("Wood", 10, true);
        BookWheelNoBooks.RequiredItems.Add("FineWood", 5, true);
        BookWheelNoBooks.RequiredItems.Add("RoundLog", 2, true);
        BookWheelNoBooks.RequiredItems.Add("BronzeNails", 5, true);
        BookWheelNoBooks.RequiredItems.Add("Resin", 1, true);
        BookWheelNoBooks.Category.Set("Literature");
        BookWheelNoBooks.Crafting.Set(CraftingTable.Workbench);
        BookWheelNoBooks.SpecialProperties = new SpecialProperties()
        {
            NoConfig = false,
        };

        // The public and private memories books cost the same 7 materials and differ only in
        // prefab and texts.
        PublicMemoriesBook = new(bundleName, "rm_bookp_memories_public");
        PublicMemoriesBook.Name.English("Public Wonderful Memories");
        PublicMemoriesBook.Description.English("A public storage container for your wonderful memories");
        PublicMemoriesBook.Crafting.Set(CraftingTable.Workbench);
        PublicMemoriesBook.RequiredItems.Add("FineWood", 2, true);
        PublicMemoriesBook.RequiredItems.Add("DeerHide", 2, true);
        PublicMemoriesBook.RequiredItems.Add("BronzeNails", 2, true);
        PublicMemoriesBook.RequiredItems.Add("Resin", 1, true);
        PublicMemoriesBook.Category.Set("Literature");
        PublicMemoriesBook.Crafting.Set(CraftingTable.Workbench);
        PublicMemoriesBook.SpecialProperties = new SpecialProperties()
        {
            NoConfig = false,
        };

        // This prefab is also passed to Talk registration, along with the public memories book,
        // the three numbered occult pieces and the wizard piece. OccultBookP and the two
        // bookwheels are not.
        PrivateMemoriesBook = new(bundleName, "rm_bookp_memories_private");
        PrivateMemoriesBook.Name.English("Private Wonderful Memories");
        PrivateMemoriesBook.Description.English("A private storage container for your wonderful memories");
        PrivateMemoriesBook.Crafting.Set(CraftingTable.Workbench);
        PrivateMemoriesBook.RequiredItems.Add("FineWood", 2, true);
        PrivateMemoriesBook.RequiredItems.Add("DeerHide", 2, true);
        PrivateMemoriesBook.RequiredItems.Add("BronzeNails", 2, true);
        PrivateMemoriesBook.RequiredItems.Add("Resin", 1, true);
        PrivateMemoriesBook.Category.Set("Literature");
        PrivateMemoriesBook.Crafting.Set(CraftingTable.Workbench);
        PrivateMemoriesBook.SpecialProperties = new SpecialProperties()
        {
            NoConfig = false,
        };
    }
}
