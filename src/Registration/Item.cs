/*
 * Creates seven craftable book items from an asset bundle and keeps each in a static property.
 * Every item gets an English name and description, a Workbench recipe of one FineWood, one
 * DeerHide and one Resin, and the same three configurable aspects. A book component is also added
 * to its prefab's item data. The patches recognise books only through that component, and every
 * property stays null until RegisterAll has run.
 */
using ReadMe.Core;

using ItemDataManager;
using JetBrains.Annotations;

namespace ReadMe.Registration;

/// <summary>
/// Registration of all items.
/// </summary>
public static class Item
{
    /// <summary>Guide item.</summary>
    public static ItemManager.Item Guide { get; private set; }

    /// <summary>Example book item.</summary>
    public static ItemManager.Item ExampleBook { get; private set; }

    /// <summary>Occult book item.</summary>
    public static ItemManager.Item OccultBookI { get; private set; }

    /// <summary>Occult book 1 item.</summary>
    public static ItemManager.Item OccultBook1I { get; private set; }

    /// <summary>Occult book 2 item.</summary>
    public static ItemManager.Item OccultBook2I { get; private set; }

    /// <summary>Occult book 3 item.</summary>
    public static ItemManager.Item OccultBook3I { get; private set; }

    /// <summary>Wizard book item.</summary>
    public static ItemManager.Item WizardBookI { get; private set; }

    /// <summary>
    /// Register all items for the mod.
    /// </summary>
    /// <param name="bundleName">The name of the asset bundle to load items from.</param>
    public static void RegisterAll(string bundleName)
    {
        // Each constructor below loads its prefab by name from the bundle named here.
        RegisterBooks(bundleName);
    }

    /// <summary>
    /// Every block follows the same order: construct, set texts, station and materials,
    /// configurable flags, then attach the component. Only the prefab name, the texts and the Init
    /// argument differ between blocks.
    /// </summary>
    private static void RegisterBooks(string bundleName)
    {
        // The setters are private, so these properties can only be assigned inside this class, as
        // done here.
        Guide = new(bundleName, "rm_booki_guide");
        Guide.Name.English("Guide");
        Guide.Description.English("A guide to understand how you can make your own templata and apply it to a book");
        // All seven books use Workbench with 1 as the second argument.
        Guide.Crafting.Add(ItemManager.CraftingTable.Workbench, 1);
        // HandleBookCopy in Interaction looks up this item's recipe and consumes its resources
        // again on every copy, so changing these amounts also changes what a copy costs.
        Guide.RequiredItems.Add("FineWood", 1);
        Guide.RequiredItems.Add("DeerHide", 1);
        Guide.RequiredItems.Add("Resin", 1);
        // A bitwise OR of three Configurability flags, so recipe, drop and trader settings are all
        // covered for this item.
        Guide.Configurable = ItemManager.Configurability.Recipe | ItemManager.Configurability.Drop | ItemManager.Configurability.Trader;
        // Attaching the component to the prefab's item data is what makes this item a book. The
        // tooltip, item stand, use and hotkey patches all fetch it with Get<ReadMe.Core.Core>()
        // and do nothing when it is absent. Init receives 20 here.
        Guide.Prefab.GetComponent<ItemDrop>()
            .m_itemData
            .Data()
            .Add<ReadMe.Core.Core>().Init(20);

        ExampleBook = new(bundleName, "rm_booki_example_book");
        ExampleBook.Name.English("Example Book");
        ExampleBook.Description.English("An example of a book you can make");
        ExampleBook.Crafting.Add(ItemManager.CraftingTable.Workbench, 1);
        ExampleBook.RequiredItems.Add("FineWood", 1);
        ExampleBook.RequiredItems.Add("DeerHide", 1);
        ExampleBook.RequiredItems.Add("Resin", 1);
        ExampleBook.Configurable = ItemManager.Configurability.Recipe | ItemManager.Configurability.Drop | ItemManager.Configurability.Trader;
        // Init receives 10 for the example book, the smallest value among the seven.
        ExampleBook.Prefab.GetComponent<ItemDrop>()
            .m_itemData
            .Data()
            .Add<ReadMe.Core.Core>().Init(10);

        // The four occult items share description, recipe and Init value; only the prefab name and
        // display name tell them apart.
        OccultBookI = new(bundleName, "rm_booki_occult");
        OccultBookI.Name.English("Occult Book");
        OccultBookI.Description.English("A book with occult knowledge");
        OccultBookI.Crafting.Add(ItemManager.CraftingTable.Workbench, 1);
        OccultBookI.RequiredItems.Add("FineWood", 1);
        OccultBookI.RequiredItems.Add("DeerHide", 1);
        OccultBookI.RequiredItems.Add("Resin", 1);
        OccultBookI.Configurable = ItemManager.Configurability.Recipe | ItemManager.Configurability.Drop | ItemManager.Configurability.Trader;
        OccultBookI.Prefab.GetComponent<ItemDrop>()
            .m_itemData
            .Data()
            .Add<ReadMe.Core.Core>().Init(20);

        OccultBook1I = new(bundleName, "rm_booki_occult_1");
        OccultBook1I.Name.English("Occult Book 1");
        OccultBook1I.Description.English("A book with occult knowledge");
        OccultBook1I.Crafting.Add(ItemManager.CraftingTable.Workbench, 1);
        OccultBook1I.RequiredItems.Add("FineWood", 1);
        OccultBook1I.RequiredItems.Add("DeerHide", 1);
        OccultBook1I.RequiredItems.Add("Resin", 1);
        OccultBook1I.Configurable = ItemManager.Configurability.Recipe | ItemManager.Configurability.Drop | ItemManager.Configurability.Trader;
        OccultBook1I.Prefab.GetComponent<ItemDrop>()
            .m_itemData
            .Data()
            .Add<ReadMe.Core.Core>().Init(20);

        OccultBook2I = new(bundleName, "rm_booki_occult_2");
        OccultBook2I.Name.English("Occult Book 2");
        OccultBook2I.Description.English("A book with occult knowledge");
        OccultBook2I.Crafting.Add(ItemManager.CraftingTable.Workbench, 1);
        OccultBook2I.RequiredItems.Add("FineWood", 1);
        OccultBook2I.RequiredItems.Add("DeerHide", 1);
        OccultBook2I.RequiredItems.Add("Resin", 1);
        OccultBook2I.Configurable = ItemManager.Configurability.Recipe | ItemManager.Configurability.Drop | ItemManager.Configurability.Trader;
        OccultBook2I.Prefab.GetComponent<ItemDrop>()
            .m_itemData
            .Data()
            .Add<ReadMe.Core.Core>().Init(20);

        OccultBook3I = new(bundleName, "rm_booki_occult_3");
        OccultBook3I.Name.English("Occult Book 3");
        OccultBook3I.Description.English("A book with occult knowledge");
        OccultBook3I.Crafting.Add(ItemManager.CraftingTable.Workbench, 1);
        OccultBook3I.RequiredItems.Add("FineWood", 1);
        OccultBook3I.RequiredItems.Add("DeerHide", 1);
        OccultBook3I.RequiredItems.Add("Resin", 1);
        OccultBook3I.Configurable = ItemManager.Configurability.Recipe | ItemManager.Configurability.Drop | ItemManager.Configurability.Trader;
        OccultBook3I.Prefab.GetComponent<ItemDrop>()
            .m_itemData
            .Data()
            .Add<ReadMe.Core.Core>().Init(20);

        WizardBookI = new(bundleName, "rm_booki_wizard");
        WizardBookI.Name.English("Wizard Book");
        WizardBookI.Description.English("A book once owned by a wizard");
        WizardBookI.Crafting.Add(ItemManager.CraftingTable.Workbench, 1);
        WizardBookI.RequiredItems.Add("FineWood", 1);
        WizardBookI.RequiredItems.Add("DeerHide", 1);
        WizardBookI.RequiredItems.Add("Resin", 1);
        WizardBookI.Configurable = ItemManager.Configurability.Recipe | ItemManager.Configurability.Drop | ItemManager.Configurability.Trader;
        // Init receives 50 for the wizard book, the largest value used here.
        WizardBookI.Prefab.GetComponent<ItemDrop>()
            .m_itemData
            .Data()
            .Add<ReadMe.Core.Core>().Init(50);
    }
}
