// Stand-in for the game's characters and world singletons: Humanoid, Player, ZNetScene, ZNet,
// Terminal and Chat, MessageHud, InventoryGui, TextInput, StoreGui, AudioMan, Localization, Utils,
// and the Interactable and Hoverable interfaces. Each prints what the game would show.
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Audio;

public interface Interactable
{
    bool Interact(Humanoid user, bool hold, bool alt);
    bool UseItem(Humanoid user, ItemDrop.ItemData item);
}

public interface Hoverable
{
    string GetHoverText();
    string GetHoverName();
}

public class Humanoid : MonoBehaviour
{
    public Inventory m_inventory = new();
    protected ItemDrop.ItemData m_rightItem;
    private float m_useItemBlockMessage;

    public Inventory GetInventory() => m_inventory;
    public ItemDrop.ItemData GetRightItem() => m_rightItem;
    public virtual GameObject GetHoverObject() => null;

    /// <summary>An item used while aiming at something that takes items goes to it.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UseItem(Inventory inventory, ItemDrop.ItemData item, bool fromInventoryGui)
    {
        // In this stub, the item only goes to the hovered object. The game also equips or consumes
        // the item when nothing takes it.
        GameObject hover = GetHoverObject();
        if (hover) hover.GetComponentInParent<Interactable>()?.UseItem(this, item);
    }
}

public class Player : Humanoid
{
    public static Player m_localPlayer;
    public GameObject m_hovering;
    private long m_playerID;
    private string m_playerName = "";
    private bool m_debugMode;

    public void SetLocalPlayer() => m_localPlayer = this;

    public void SetPlayerID(long playerID, string name)
    {
        m_playerID = playerID;
        m_playerName = name;
    }

    public long GetPlayerID() => m_playerID;
    public override GameObject GetHoverObject() => m_hovering;
    public bool ToggleDebugMode() => m_debugMode = !m_debugMode;

    /// <summary>
    /// The body is empty in this stub, while the game's Player.Update handles input, hovering and
    /// building every frame.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Update() { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnSpawned()
    {
        Debug.Log($"PlatformUserID {m_playerID}");
        Debug.Log($"Spawned {m_playerName}");
    }

    public void Message(MessageHud.MessageType type, string msg) => MessageHud.instance.ShowMessage(type, msg);

    public bool HaveRequirementItems(Recipe piece, bool discover, int qualityLevel) =>
        piece.m_resources.All(r => m_inventory.CountItems(r.m_resItem.m_itemData.m_shared.m_name) >= r.m_amount * qualityLevel);

    public void ConsumeResources(Piece.Requirement[] requirements, int qualityLevel)
    {
        foreach (Piece.Requirement r in requirements) m_inventory.RemoveItem(r.m_resItem.m_itemData.m_shared.m_name, r.m_amount * qualityLevel);
    }
}

public class ZNetScene : MonoBehaviour
{
    public static ZNetScene instance;
    public List<GameObject> m_prefabs = new();

    public void Awake() => instance = this;
    public GameObject GetPrefab(string name) => m_prefabs.Find(p => p.name == name);
    public void Destroy(GameObject go) => UnityEngine.Object.Destroy(go);
}

public class ZNet : MonoBehaviour
{
    public static ZNet instance;
    /// <summary>Platform user ids; here the local user's is the player's id.</summary>
    public List<string> m_adminList = new();

    public void Awake() => instance = this;
    /// <summary>
    /// This stub checks only the admin list, while in the game the server host counts as well.
    /// </summary>
    public bool LocalPlayerIsAdminOrHost() => m_adminList.Contains(Player.m_localPlayer.GetPlayerID().ToString());
}

/// <summary>The console: commands by their first word, arguments split on spaces.</summary>
public class Terminal : MonoBehaviour
{
    public delegate void ConsoleEvent(ConsoleEventArgs args);

    public static readonly Dictionary<string, ConsoleCommand> commands = new();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Awake()
    {
        new ConsoleCommand("spawn", "[name] [amount] - spawn something", args =>
        {
            GameObject prefab = args.Length > 1 ? ZNetScene.instance.GetPrefab(args[1]) : null;
            if (prefab == null)
            {
                args.Context.AddString("Missing object " + (args.Length > 1 ? args[1] : ""));
                return;
            }
            for (int i = 0; i < (args.Length > 2 ? int.Parse(args[2]) : 1); i++)
            {
                // In the game, spawned items lie in the world rather than going into the player's
                // inventory.
                GameObject spawned = Instantiate(prefab, Player.m_localPlayer.transform.position, Quaternion.identity);
                // Items are picked up at once; anything else stays where it was put.
                if (spawned.GetComponent<ItemDrop>() is { } drop && Player.m_localPlayer.GetInventory().AddItem(drop.m_itemData))
                    Destroy(spawned);
            }
            args.Context.AddString("Spawning object " + args[1]);
        });
        new ConsoleCommand("debugmode", "toggle debug mode", args =>
            args.Context.AddString("Debugmode " + Player.m_localPlayer.ToggleDebugMode()));
    }

    /// <summary>
    /// In this stub, skipAllowedCheck is ignored and every command runs. The game refuses cheat
    /// commands unless cheats are enabled.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool TryRunCommand(string text, bool silentFail = false, bool skipAllowedCheck = false)
    {
        string[] args = text.TrimStart('/').Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (args.Length == 0) return false;
        if (!commands.TryGetValue(args[0], out ConsoleCommand command))
        {
            if (!silentFail) AddString("Unknown command " + args[0]);
            return false;
        }
        command.action(new ConsoleEventArgs(text, args, this));
        return true;
    }

    public void AddString(string text) => Console.WriteLine($"[{gameObject.name}] {text}");

    public class ConsoleCommand
    {
        internal readonly ConsoleEvent action;

        public ConsoleCommand(string command, string description, ConsoleEvent action)
        {
            this.action = action;
            commands[command] = this;
        }
    }

    public class ConsoleEventArgs(string line, string[] args, Terminal context)
    {
        public string FullLine { get; } = line;
        public string[] Args { get; } = args;
        public Terminal Context { get; } = context;
        public int Length => Args.Length;
        public string this[int i] => Args[i];
    }
}

public class Chat : Terminal
{
    public static Chat instance;

    public new void Awake()
    {
        instance = this;
        base.Awake();
    }

    public void SetNpcText(GameObject talker, Vector3 offset, float cullDistance, float ttl, string topic, string text, bool large) =>
        Console.WriteLine($"[npc {talker.name}] {text} ({ttl}s)");
}

public class MessageHud : MonoBehaviour
{
    /// <summary>
    /// Only Center is defined in this stub, while the game's enum also has TopLeft.
    /// </summary>
    public enum MessageType { Center = 2 }

    public static MessageHud instance;

    public void Awake() => instance = this;
    public void ShowMessage(MessageType type, string text) => Console.WriteLine($"[message] {text}");
}

public class InventoryGui : MonoBehaviour
{
    public static InventoryGui instance;
    private bool m_visible;

    public void Awake() => instance = this;
    public static bool IsVisible() => instance && instance.m_visible;

    public void Show()
    {
        m_visible = true;
        Console.WriteLine("[inventory] open");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Hide()
    {
        if (!m_visible) return;
        m_visible = false;
        Console.WriteLine("[inventory] closed");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Update() { }
}

/// <summary>The stand-in world opens no text dialog of its own.</summary>
public class TextInput : MonoBehaviour
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool IsVisible() => false;
}

/// <summary>The stand-in world has no trader, so its store never opens of itself.</summary>
public class StoreGui : MonoBehaviour
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool IsVisible() => false;
}

public class AudioMan : MonoBehaviour
{
    public AudioMixer m_masterMixer = new("Master", "SFX", "Music");

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Awake() { }
}

public class Localization
{
    private static readonly Dictionary<string, string> Words = new() { ["KEY_Use"] = "E" };
    public static Localization instance { get; } = new();
    /// <summary>
    /// In this stub, only the tokens in Words are replaced and every other $token stays as written.
    /// The game looks tokens up in the language it has loaded.
    /// </summary>
    public string Localize(string text) => Regex.Replace(text, @"\$(\w+)", m => Words.GetValueOrDefault(m.Groups[1].Value, m.Value));
}

public static class Utils
{
    public static string GetPrefabName(GameObject gameObject)
    {
        int clone = gameObject.name.IndexOf("(Clone)", StringComparison.Ordinal);
        return clone < 0 ? gameObject.name : gameObject.name[..clone];
    }
}
