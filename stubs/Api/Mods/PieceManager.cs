// Stand-in for the PieceManager library: build pieces from an embedded asset bundle with their
// names, category, station and costs, put into the hammer's build table when ObjectDB wakes.
using HarmonyLib;
using ItemManager;
using UnityEngine;

namespace PieceManager;

public enum CraftingTable { None, Workbench }

public struct SpecialProperties
{
    public bool NoConfig;
}

public class BuildPieceCategory
{
    internal string Name = "Misc";
    public void Set(string category) => Name = category;
}

public class CraftingStationList
{
    internal CraftingTable Table;
    public void Set(CraftingTable table) => Table = table;
}

public class RequiredResourcesList
{
    internal readonly List<(string Item, int Amount, bool Recover)> Requirements = new();
    public void Add(string item, int amount, bool recover) => Requirements.Add((item, amount, recover));
}

public class BuildPiece
{
    internal static readonly List<BuildPiece> Registered = new();
    /// <summary>
    /// Nothing in this stub reads this flag or NoConfig, so no config entries are ever made. In
    /// PieceManager, clearing either one skips them.
    /// </summary>
    public static bool ConfigurationEnabled = true;

    public BuildPiece(string assetBundleFileName, string prefabName, string folderName = "assets")
    {
        Prefab = PiecePrefabManager.RegisterPrefab(assetBundleFileName, prefabName, folderName);
        Piece piece = Prefab.GetComponent<Piece>();
        Name = new LocalizeKey(text => piece.m_name = text);
        Description = new LocalizeKey(text => piece.m_description = text);
        Registered.Add(this);
    }

    public GameObject Prefab { get; }
    public LocalizeKey Name { get; }
    public LocalizeKey Description { get; }
    public BuildPieceCategory Category { get; } = new();
    public CraftingStationList Crafting { get; } = new();
    public RequiredResourcesList RequiredItems { get; } = new();
    public SpecialProperties SpecialProperties { get; set; }
}

public static class PiecePrefabManager
{
    static PiecePrefabManager() => new Harmony("PieceManager").Patch(AccessTools.DeclaredMethod(typeof(ObjectDB), "Awake"),
        postfix: new HarmonyMethod(typeof(PiecePrefabManager), nameof(AddToHammer)));

    /// <summary>Prefabs reach ZNetScene the way ItemManager's do.</summary>
    public static GameObject RegisterPrefab(string assetBundleFileName, string prefabName, string folderName = "assets") =>
        PrefabManager.RegisterPrefab(PrefabManager.RegisterAssetBundle(assetBundleFileName, folderName), prefabName);

    private static void AddToHammer(ObjectDB __instance)
    {
        PieceTable hammer = __instance.GetItemPrefab("Hammer").GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces;
        foreach (BuildPiece buildPiece in BuildPiece.Registered)
        {
            Piece piece = buildPiece.Prefab.GetComponent<Piece>();
            piece.m_category = buildPiece.Category.Name;
            piece.m_craftingStation = PrefabManager.Station(buildPiece.Crafting.Table.ToString());
            piece.m_resources = buildPiece.RequiredItems.Requirements.Select(r => PrefabManager.Requirement(__instance, r.Item, r.Amount, r.Recover)).ToArray();
            hammer.m_pieces.Add(buildPiece.Prefab);
        }
    }
}
