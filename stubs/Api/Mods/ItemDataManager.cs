// Stand-in for the ItemDataManager library: typed data kept in an item's custom data, so that it
// travels with every copy of the item and is loaded back through Load.
using System.Runtime.CompilerServices;

namespace ItemDataManager;

public abstract class ItemData
{
    public ItemDrop.ItemData Item { get; internal set; }
    internal string Key => GetType().FullName;

    public string Value
    {
        get => Item.m_customData.GetValueOrDefault(Key, "");
        set => Item.m_customData[Key] = value;
    }

    public virtual void Save() { }
    public virtual void Load() { }
}

/// <summary>The data of one item; a loaded value is kept for as long as the item lives.</summary>
public class ItemInfo(ItemDrop.ItemData item)
{
    private readonly Dictionary<Type, ItemData> loaded = new();

    public T Add<T>() where T : ItemData, new()
    {
        if (item.m_customData.ContainsKey(typeof(T).FullName!)) return null;
        var data = new T { Item = item };
        data.Value = "";
        loaded[typeof(T)] = data;
        return data;
    }

    public T Get<T>() where T : ItemData, new()
    {
        if (!item.m_customData.ContainsKey(typeof(T).FullName!)) return null;
        if (loaded.TryGetValue(typeof(T), out ItemData data)) return (T)data;
        var fresh = new T { Item = item };
        fresh.Load();
        loaded[typeof(T)] = fresh;
        return fresh;
    }
}

public static class ItemExtensions
{
    private static readonly ConditionalWeakTable<ItemDrop.ItemData, ItemInfo> Infos = new();
    public static ItemInfo Data(this ItemDrop.ItemData item) => Infos.GetValue(item, i => new ItemInfo(i));
}
