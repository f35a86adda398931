// Stand-in for the game's item classes: ItemDrop with its ItemData, Inventory, ObjectDB, Recipe,
// Piece, PieceTable, CraftingStation and ItemStand.
using System.Runtime.CompilerServices;
using UnityEngine;

public class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new();

    /// <summary>The game writes the item into the object's network data, which the stand-in has not.</summary>
    public void Save() { }

    internal override Component CloneFor(GameObject owner)
    {
        var clone = (ItemDrop)base.CloneFor(owner);
        clone.m_itemData = m_itemData.Clone();
        return clone;
    }

    public class ItemData
    {
        public SharedData m_shared = new();
        public int m_stack = 1;
        public Vector2i m_gridPos;
        public GameObject m_dropPrefab;
        public string m_crafterName = "";
        public long m_crafterID;
        public Dictionary<string, string> m_customData = new();

        /// <summary>A copy with its own custom data; the shared data stays shared, as in the game.</summary>
        public ItemData Clone()
        {
            var clone = (ItemData)MemberwiseClone();
            clone.m_customData = new Dictionary<string, string>(m_customData);
            return clone;
        }

        /// <summary>
        /// This stub returns only the shared description, while the game builds the tooltip from
        /// the item's stats as well as its description.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetTooltip(ItemData item, int qualityLevel, bool crafting, float worldLevel, int stackOverride = -1) =>
            item.m_shared.m_description;

        public class SharedData
        {
            public string m_name = "";
            public string m_description = "";
            public int m_maxStackSize = 1;
            public PieceTable m_buildPieces;
        }
    }
}

public struct Vector2i(int x, int y)
{
    public int x = x, y = y;
}

public class Inventory
{
    /// <summary>
    /// The grid is fixed at 8 by 4 in this stub, whereas the game's Inventory takes its width and
    /// height from its constructor.
    /// </summary>
    private const int Width = 8, Height = 4;
    private readonly List<ItemDrop.ItemData> items = new();

    public List<ItemDrop.ItemData> GetAllItems() => items;
    public ItemDrop.ItemData GetItemAt(int x, int y) => items.Find(i => i.m_gridPos.x == x && i.m_gridPos.y == y);
    public int CountItems(string name) => items.Where(i => i.m_shared.m_name == name).Sum(i => i.m_stack);

    /// <summary>Stacks onto an item of the same name where it fits, else takes the first free slot.</summary>
    public bool AddItem(ItemDrop.ItemData item)
    {
        ItemDrop.ItemData stack = items.Find(i => i.m_shared.m_name == item.m_shared.m_name && i.m_stack + item.m_stack <= i.m_shared.m_maxStackSize);
        if (stack != null)
        {
            stack.m_stack += item.m_stack;
            return true;
        }
        for (int slot = 0; slot < Width * Height; slot++)
        {
            if (GetItemAt(slot % Width, slot / Width) != null) continue;
            item.m_gridPos = new Vector2i(slot % Width, slot / Width);
            items.Add(item);
            return true;
        }
        return false;
    }

    public void RemoveItem(ItemDrop.ItemData item) => items.Remove(item);

    public void RemoveItem(string name, int amount)
    {
        foreach (ItemDrop.ItemData item in items.Where(i => i.m_shared.m_name == name).ToList())
        {
            int taken = Math.Min(amount, item.m_stack);
            item.m_stack -= taken;
            amount -= taken;
            if (item.m_stack == 0) items.Remove(item);
        }
    }
}

public class Recipe : ScriptableObject
{
    public ItemDrop m_item;
    public Piece.Requirement[] m_resources = [];
    public CraftingStation m_craftingStation;
}

public class Piece : MonoBehaviour
{
    public string m_name = "";
    public string m_description = "";
    public string m_category = "";
    public CraftingStation m_craftingStation;
    public Requirement[] m_resources = [];

    public class Requirement
    {
        public ItemDrop m_resItem;
        public int m_amount = 1;
        public bool m_recover = true;
    }
}

public class PieceTable
{
    public List<GameObject> m_pieces = new();
}

public class CraftingStation : MonoBehaviour
{
    public string m_name = "";
}

public class ObjectDB : MonoBehaviour
{
    public static ObjectDB instance;
    public List<GameObject> m_items = new();
    public List<Recipe> m_recipes = new();

    public void Awake() => instance = this;

    public GameObject GetItemPrefab(string name) => m_items.Find(i => i.name == name);

    public Recipe GetRecipe(ItemDrop.ItemData item) =>
        m_recipes.Find(r => r.m_item && r.m_item.m_itemData.m_shared.m_name == item.m_shared.m_name);
}

/// <summary>Holds one item that a user hands it.</summary>
public class ItemStand : MonoBehaviour, Interactable, Hoverable
{
    public ItemDrop.ItemData m_attachedItem;

    /// <summary>The stand-in's items have no types that a stand supports of its own.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool CanAttach(ItemDrop.ItemData item) => false;

    public bool UseItem(Humanoid user, ItemDrop.ItemData item)
    {
        if (m_attachedItem != null || !CanAttach(item)) return false;
        m_attachedItem = item;
        user.GetInventory().RemoveItem(item);
        Console.WriteLine($"[item stand] holds {item.m_shared.m_name}");
        return true;
    }

    /// <summary>
    /// In this stub, interacting never takes the item back. In the game, interacting with a filled
    /// stand drops the item it holds.
    /// </summary>
    public bool Interact(Humanoid user, bool hold, bool alt) => false;
    public string GetHoverText() => m_attachedItem == null ? "Item stand" : $"Item stand ({m_attachedItem.m_shared.m_name})";
    public string GetHoverName() => "Item stand";
}
