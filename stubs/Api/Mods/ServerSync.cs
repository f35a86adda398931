// Stand-in for the ServerSync library: keeps the entries it is given with their sync flag. The
// sync itself needs the game's server, which is not rebuilt.
using BepInEx.Configuration;

namespace ServerSync;

public abstract class OwnConfigEntryBase
{
    public bool SynchronizedConfig = true;
}

public class SyncedConfigEntry<T>(ConfigEntry<T> sourceConfig) : OwnConfigEntryBase
{
    public ConfigEntry<T> SourceConfig { get; } = sourceConfig;
}

public class ConfigSync
{
    public ConfigSync(string name) { }

    public List<OwnConfigEntryBase> Entries { get; } = new();

    public SyncedConfigEntry<T> AddConfigEntry<T>(ConfigEntry<T> configEntry)
    {
        var synced = new SyncedConfigEntry<T>(configEntry);
        Entries.Add(synced);
        return synced;
    }
}
