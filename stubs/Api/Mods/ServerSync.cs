// Stand-in for the ServerSync library: keeps a synced entry, with its sync flag, for each entry it
// is given. The sync itself needs the game's server, which is not rebuilt.
using BepInEx.Configuration;

namespace ServerSync;

public abstract class OwnConfigEntryBase
{
    public bool SynchronizedConfig = true;
}

public class SyncedConfigEntry<T> : OwnConfigEntryBase { }

public class ConfigSync
{
    public ConfigSync(string name) { }

    private readonly List<OwnConfigEntryBase> entries = new();

    public SyncedConfigEntry<T> AddConfigEntry<T>(ConfigEntry<T> configEntry)
    {
        var synced = new SyncedConfigEntry<T>();
        entries.Add(synced);
        return synced;
    }
}
