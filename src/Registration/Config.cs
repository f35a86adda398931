using BepInEx.Configuration;
using ServerSync;

using ReadMe.Core;

namespace ReadMe.Registration;

/// <summary>
/// Registration of all configuration entries that users can change. This includes:
/// - Local configuration.
/// - Server-synced configuration.
/// - Book permission and book distribution settings.
/// </summary>
public static class Config
{
    /// <summary>
    /// Get a configuration entry from the mod's configuration file that is local.
    /// This stuff is generally from the client's point of view.
    /// Yet it's still good to declare these things are local.
    /// </summary>
    /// <typeparam name="T">The type of the configuration entry.</typeparam>
    /// <param name="section">The section of the configuration file.</param>
    /// <param name="key">The key of the configuration entry.</param>
    /// <param name="defaultValue">The default value of the configuration entry.</param>
    /// <param name="description">The description of the configuration entry.</param>
    /// <returns>The configuration entry.</returns>
    /// @ref BepInExConfig
    public static ConfigEntry<T> LocalConfig<T>(string section, string key, T defaultValue, string description)
    {
        // Returns null instead of binding while the plugin instance is unset, so every caller must
        // tolerate a null entry.
        bool contextNull = ReadMePlugin.context == null;
        return contextNull ? null : ReadMePlugin.context.Config.Bind(section, key, defaultValue, description);
    }

    /// <summary>
    /// Get a configuration entry from the mod's configuration file that is local.
    /// This stuff is generally from the client's point of view.
    /// Yet it's still good to declare these things are local.
    /// </summary>
    /// <typeparam name="T">The type of the configuration entry.</typeparam>
    /// <param name="section">The section of the configuration file.</param>
    /// <param name="key">The key of the configuration entry.</param>
    /// <param name="defaultValue">The default value of the configuration entry.</param>
    /// <param name="description">The ConfigDescription of the configuration entry.</param>
    /// <returns>The configuration entry.</returns>
    /// @ref BepInExConfig
    public static ConfigEntry<T> LocalConfig<T>(string section, string key, T defaultValue, ConfigDescription description)
    {
        // This overload also treats a missing ConfigFile as unset and returns null in that case
        // too.
        bool contextNull = ReadMePlugin.context == null || ReadMePlugin.context.Config == null;
        return contextNull ? null : ReadMePlugin.context.Config.Bind(section, key, defaultValue, description);
    }

    /// <summary>
    /// Declares a configuration that syncs data from the server to all clients.
    /// So this is a synced configuration data, everyone makes sure in sync.
    /// </summary>
    /// <typeparam name="T">The type of the configuration entry.</typeparam>
    /// <param name="section">The section of the configuration file.</param>
    /// <param name="key">The key of the configuration entry.</param>
    /// <param name="defaultValue">The default value of the configuration entry.</param>
    /// <param name="description">The description of the configuration entry.</param>
    /// <returns>The configuration entry.</returns>
    /// @ref BepInExConfigSync
    public static ConfigEntry<T> SyncConfig<T>(string section, string key, T defaultValue, string description)
    {
        // The trailing true asks the plugin to register this entry for server sync. Like the local
        // variants, it yields null if the plugin instance is missing.
        bool contextNull = ReadMePlugin.context == null;
        return contextNull ? null : ReadMePlugin.context.config(section, key, defaultValue, description, true);
    }

    /// <summary>Permission mode for book editing privilege.</summary>
    public enum BookPermission
    {
        /// <summary>Default mode where pages are set per book.</summary>
        Default,

        /// <summary>Read-only mode (locks pages regardless of per-book setting).</summary>
        ReadOnly,

        /// <summary>Editable mode (unlocks pages regardless of per-book setting).</summary>
        Editable,
    }

    /// <summary>Guide book distribution options.</summary>
    public enum GuideBookDistribution
    {
        /// <summary>Give to all players.</summary>
        Everyone,

        /// <summary>Give to nobody.</summary>
        None,

        /// <summary>Give to admins only.</summary>
        Admin,
    }

    /// <summary>Whether to enable or disable if only admins can use book-related commands.</summary>
    public static ConfigEntry<bool> BookAdminOnly { get; private set; }

    /// <summary>Book permission configuration entry.</summary>
    public static ConfigEntry<BookPermission> BookPermissions { get; private set; }

    /// <summary>The configuration entry for the guide book distribution.</summary>
    public static ConfigEntry<GuideBookDistribution> GuideBookDistributions { get; private set; }

    /// <summary>The configuration entry for the example book distribution.</summary>
    public static ConfigEntry<GuideBookDistribution> ExampleBookDistributions { get; private set; }

    /// <summary>
    /// Register all configurations for the mod.
    /// </summary>
    /// <param name="config">The ConfigFile object to use for configuration.</param>
    /// <param name="modGuid">The GUID of the mod.</param>
    public static void RegisterAll(ConfigFile config, string modGuid)
    {
        // The numeric prefixes keep sections and keys ordered when listed by name. BepInEx stores
        // values by section and key, so renaming either one starts a fresh entry at its default
        // and leaves the old value unread.
        BookAdminOnly = SyncConfig("02 - Settings", "01 - Book Commands Admin Only", false, "Whether to enable or disable if only admins can use book-related commands.");
        // Default leaves editing to each book's own setting. ReadOnly and Editable override every
        // book at once, whatever the book says.
        BookPermissions = SyncConfig("02 - Settings", "02 - Book Permission", BookPermission.Default, "Book editing mode: Default (per book), ReadOnly (all books), Editable (all books)");
        // Everyone is the default, so starter books are handed out unless a server opts out.
        GuideBookDistributions = SyncConfig("02 - Settings", "03 - Distribute Guide Book", GuideBookDistribution.Everyone, "Who should receive the Guide Book on spawn? (Everyone/None/Admin)");
        // Uses the same enum as the guide book, but it is a separate entry, so both books can be
        // distributed independently.
        ExampleBookDistributions = SyncConfig("02 - Settings", "04 - Distribute Example Book", GuideBookDistribution.Everyone, "Who should receive the Example Book on spawn? (Everyone/None/Admin)");
    }
}
