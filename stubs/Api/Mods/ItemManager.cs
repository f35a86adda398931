// Stand-in for the ItemManager library: items from an embedded asset bundle, their names, and
// their recipes, registered with ZNetScene and ObjectDB when the game wakes them.
using System.Reflection;
using HarmonyLib;
using UnityEngine;

namespace ItemManager;

public enum CraftingTable { Workbench }

[Flags]
public enum Configurability { Recipe = 1, Drop = 4, Trader = 8 }

public class LocalizeKey(Action<string> set)
{
    /// <summary>
    /// This stub writes the text straight into the field, whereas ItemManager registers it under a
    /// localization key that the field then holds.
    /// </summary>
    public void English(string text) => set(text);
}

public class CraftingStationList
{
    internal readonly List<CraftingTable> Stations = new();
    /// <summary>
    /// The level is dropped in this stub, whereas ItemManager keeps it as the station level that
    /// the recipe needs.
    /// </summary>
    public void Add(CraftingTable table, int level) => Stations.Add(table);
}

public class RequiredResourceList
{
    internal readonly List<(string Item, int Amount)> Requirements = new();
    public void Add(string itemName, int amount) => Requirements.Add((itemName, amount));
}

public class Item
{
    internal static readonly List<Item> Registered = new();

    public Item(string assetBundleFileName, string prefabName, string folderName = "assets")
    {
        Prefab = PrefabManager.RegisterPrefab(PrefabManager.RegisterAssetBundle(assetBundleFileName, folderName), prefabName);
        ItemDrop.ItemData item = Prefab.GetComponent<ItemDrop>().m_itemData;
        item.m_dropPrefab = Prefab;
        Name = new LocalizeKey(text => item.m_shared.m_name = text);
        Description = new LocalizeKey(text => item.m_shared.m_description = text);
        Registered.Add(this);
    }

    public GameObject Prefab { get; }
    public LocalizeKey Name { get; }
    public LocalizeKey Description { get; }
    public CraftingStationList Crafting { get; } = new();
    public RequiredResourceList RequiredItems { get; } = new();
    public Configurability Configurable { get; set; }
}

public static class PrefabManager
{
    private static readonly Dictionary<string, AssetBundle> Bundles = new();
    private static readonly List<GameObject> Prefabs = new();

    static PrefabManager()
    {
        var harmony = new Harmony("ItemManager");
        harmony.Patch(AccessTools.DeclaredMethod(typeof(ZNetScene), "Awake"), postfix: new HarmonyMethod(typeof(PrefabManager), nameof(AddToZNetScene)));
        harmony.Patch(AccessTools.DeclaredMethod(typeof(ObjectDB), "Awake"), postfix: new HarmonyMethod(typeof(PrefabManager), nameof(AddToObjectDB)));
    }

    /// <summary>Loads the bundle that an assembly embeds as "&lt;folder&gt;/&lt;file name&gt;", once.</summary>
    public static AssetBundle RegisterAssetBundle(string assetBundleFileName, string folderName = "assets")
    {
        if (Bundles.TryGetValue(assetBundleFileName, out AssetBundle known)) return known;
        string suffix = $".{folderName}.{assetBundleFileName}";
        foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
        {
            if (assembly.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith(suffix)) is { } resource)
                return Bundles[assetBundleFileName] = AssetBundle.LoadFromStream(assembly.GetManifestResourceStream(resource));
        }
        throw new FileNotFoundException($"No assembly embeds {folderName}/{assetBundleFileName}");
    }

    public static GameObject RegisterPrefab(AssetBundle assets, string prefabName)
    {
        GameObject prefab = assets.LoadAsset<GameObject>(prefabName);
        Prefabs.Add(prefab);
        return prefab;
    }

    internal static CraftingStation Station(string table) =>
        ZNetScene.instance.GetPrefab("piece_" + table.ToLowerInvariant())?.GetComponent<CraftingStation>();

    internal static Piece.Requirement Requirement(ObjectDB db, string item, int amount, bool recover) =>
        new() { m_resItem = db.GetItemPrefab(item).GetComponent<ItemDrop>(), m_amount = amount, m_recover = recover };

    private static void AddToZNetScene(ZNetScene __instance) => __instance.m_prefabs.AddRange(Prefabs);

    private static void AddToObjectDB(ObjectDB __instance)
    {
        foreach (Item item in Item.Registered)
        {
            __instance.m_items.Add(item.Prefab);
            foreach (CraftingTable table in item.Crafting.Stations)
            {
                __instance.m_recipes.Add(new Recipe
                {
                    name = "Recipe_" + item.Prefab.name,
                    m_item = item.Prefab.GetComponent<ItemDrop>(),
                    m_craftingStation = Station(table.ToString()),
                    m_resources = item.RequiredItems.Requirements.Select(r => Requirement(__instance, r.Item, r.Amount, true)).ToArray(),
                });
            }
        }
    }
}
