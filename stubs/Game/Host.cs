// The stand-in game: builds the world, loads the plug-in as BepInEx's chainloader does, spawns the
// local player, and turns typed lines into the game's input, printing what the game shows.
using System.Reflection;
using BepInEx;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace StandInGame;

public static class Host
{
    private static Terminal console = null!;
    private static TextEntry? editing;
    private static string reader = "";

    public static Player Start(string bepinex, string playerName, long playerId, bool admin)
    {
        Paths.ConfigPath = Path.Combine(bepinex, "config");
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        // The chainloader: every [BepInPlugin] type of the plug-in's assembly becomes a component.
        var manager = new GameObject("BepInEx_Manager");
        // Only the assembly named ReadMe is searched, whereas BepInEx's chainloader loads every
        // assembly in the plug-ins folder and orders plug-ins by their dependencies.
        foreach (Type type in Assembly.Load("ReadMe").GetTypes().Where(t => t.GetCustomAttribute<BepInPlugin>() != null))
            manager.AddComponent(type);

        GameObject[] items =
        [
            Item("FineWood", "Fine wood", 50), Item("DeerHide", "Deer hide", 50), Item("Resin", "Resin", 50),
            Item("Wood", "Wood", 50), Item("RoundLog", "Core wood", 50), Item("BronzeNails", "Bronze nails", 100),
            Item("Hammer", "Hammer", 1),
        ];
        items[^1].GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces = new PieceTable();
        GameObject workbench = Asset("piece_workbench", typeof(CraftingStation));
        workbench.GetComponent<CraftingStation>().m_name = "Workbench";
        Awake<ZNetScene>(scene => scene.m_prefabs.AddRange([.. items, workbench, Asset("itemstand", typeof(ItemStand))]));
        Awake<ObjectDB>(db => db.m_items.AddRange(items));
        Awake<ZNet>(net => net.m_adminList.AddRange(admin ? [playerId.ToString()] : []));
        new GameObject("_AudioMan", typeof(AudioMan));
        new GameObject("Hud", typeof(MessageHud));
        new GameObject("Inventory", typeof(InventoryGui));
        console = new GameObject("Console", typeof(Terminal)).GetComponent<Terminal>();
        new GameObject("Chat", typeof(Chat));

        Player player = new GameObject("Player", typeof(Player)).GetComponent<Player>();
        player.SetPlayerID(playerId, playerName);
        player.SetLocalPlayer();
        player.OnSpawned();
        RunFrames(0);
        return player;
    }

    /// <summary>One line of input: the game's keyboard and mouse, else chat (with '/') or the console.</summary>
    public static void Run(string line)
    {
        string[] words = line.Split(' ', 3);
        string arg = words.Length > 1 ? words[1] : "";
        Player player = Player.m_localPlayer;
        TMP_InputField? field = Find<TMP_InputField>(arg switch { "left" => "TextLeft", "right" => "TextRight", _ => "BookName" });
        switch (words[0])
        {
            case "key": Input.Press(Enum.Parse<KeyCode>(arg, true)); break;
            case "hold": Input.Hold(Enum.Parse<KeyCode>(arg, true), true); break;
            case "release": Input.Hold(Enum.Parse<KeyCode>(arg, true), false); break;
            case "use": Slot(arg, item => player.UseItem(player.GetInventory(), item, InventoryGui.IsVisible())); break;
            case "tooltip": Slot(arg, item => Console.WriteLine("[tooltip] " + ItemDrop.ItemData.GetTooltip(item, 1, false, 0))); break;
            case "items":
                foreach (ItemDrop.ItemData item in player.GetInventory().GetAllItems())
                    Console.WriteLine($"[inventory] {item.m_gridPos.x + item.m_gridPos.y * 8}: {item.m_shared.m_name} x{item.m_stack}");
                break;
            case "inventory": InventoryGui.instance.Show(); break;
            case "aim": Aim(player, arg); break;
            case "interact": player.m_hovering?.GetComponentInParent<Interactable>()?.Interact(player, false, false); break;
            case "type" when field == null || !field.gameObject.activeInHierarchy: Console.WriteLine("[reader] not open"); break;
            case "type":
                editing = field;
                if (!field.Type(words.Length > 2 ? words[2] : "")) Console.WriteLine("[reader] read-only");
                break;
            case "end":
                if (arg == "enter") editing?.Submit();
                else if (arg == "escape") editing?.Cancel();
                else editing?.OnDeselect(null);
                editing = null;
                break;
            case "click": Find<Button>(arg == "left" ? "PageLeft" : "PageRight")?.onClick.Invoke(); break;
            case "wait": RunFrames(int.Parse(arg)); break;
            default:
                (line.StartsWith('/') ? Chat.instance : console).TryRunCommand(line);
                break;
        }
        RunFrames(1);
    }

    /// <summary>Runs the given frames, then on until no coroutine waits, and shows the reader if it changed.</summary>
    private static void RunFrames(int frames)
    {
        for (int i = 0; i < frames || (PlayerLoop.Waiting && i < 10000); i++) PlayerLoop.RunFrame();
        GameObject? ui = GameObject.Scene.Find(g => g.name == "BookUI(Clone)");
        TMP_InputField? name = Find<TMP_InputField>("BookName");
        string shown = ui == null || !ui.activeSelf ? "[reader] closed" : string.Join("\n",
            $"[reader] {name!.text} (read-only: {name.readOnly}, title size {name.textComponent.fontSize}, body size {Find<TMP_InputField>("TextLeft")!.textComponent.fontSize}, cursor {Cursor.lockState})",
            $"[reader] page {Find<TMP_Text>("PageLeftText")!.text}: {Find<TMP_InputField>("TextLeft")!.text}",
            $"[reader] page {Find<TMP_Text>("PageRightText")!.text}: {Find<TMP_InputField>("TextRight")!.text}");
        if (shown != reader && (reader != "" || ui is { activeSelf: true })) Console.WriteLine(shown);
        reader = shown;
    }

    private static T? Find<T>(string name) =>
        GameObject.Scene.Find(g => g.name == "BookUI(Clone)") is { } ui && ui.transform.Find("Canvas/MainTab/" + name) is { } t ? t.GetComponent<T>() : default;

    private static void Slot(string slot, Action<ItemDrop.ItemData> action)
    {
        ItemDrop.ItemData? item = int.TryParse(slot, out int i) ? Player.m_localPlayer.GetInventory().GetItemAt(i % 8, i / 8) : null;
        if (item == null) Console.WriteLine($"[inventory] slot {slot} is empty");
        else action(item);
    }

    /// <summary>Aims at a placed object of that prefab, placing one first when there is none.</summary>
    private static void Aim(Player player, string prefabName)
    {
        player.m_hovering = prefabName == "" ? null
            : GameObject.Scene.Find(g => g.transform.parent == null && Utils.GetPrefabName(g) == prefabName && g.GetComponent<Player>() == null);
        if (prefabName != "" && player.m_hovering == null)
        {
            GameObject? prefab = ZNetScene.instance.GetPrefab(prefabName);
            if (prefab == null)
            {
                Console.WriteLine($"[world] no {prefabName}");
                return;
            }
            player.m_hovering = UnityEngine.Object.Instantiate(prefab, player.transform.position, Quaternion.identity);
            Console.WriteLine($"[world] placed {prefabName}");
        }
        if (player.m_hovering?.GetComponentInParent<Hoverable>() is { } hoverable)
            Console.WriteLine("[hover] " + Localization.instance.Localize(hoverable.GetHoverText()));
    }

    private static GameObject Asset(string name, params Type[] components)
    {
        var go = new GameObject(name);
        go.MakeAsset();
        foreach (Type type in components) go.AddComponent(type);
        return go;
    }

    private static GameObject Item(string name, string displayName, int maxStack)
    {
        GameObject go = Asset(name, typeof(ItemDrop));
        ItemDrop.ItemData item = go.GetComponent<ItemDrop>().m_itemData;
        item.m_shared = new ItemDrop.ItemData.SharedData { m_name = displayName, m_maxStackSize = maxStack };
        item.m_dropPrefab = go;
        return go;
    }

    /// <summary>A world object whose fields are set before it wakes, as a scene's are.</summary>
    private static void Awake<T>(Action<T> setup) where T : Component
    {
        var go = new GameObject("_" + typeof(T).Name);
        go.SetActive(false);
        setup(go.AddComponent<T>());
        go.SetActive(true);
    }
}
