using UnityEngine;

namespace ReadMe.Registration;

/// <summary>
/// Registration of all effect items.
/// </summary>
public static class Effect
{
    /// <summary>Book place sound effect.</summary>
    public static GameObject BookPlaceSFX { get; private set; }

    /// <summary>Book hit sound effect.</summary>
    public static GameObject BookHitSFX { get; private set; }

    /// <summary>Book destroy sound effect.</summary>
    public static GameObject BookDestroySFX { get; private set; }

    /// <summary>Book place visual effect.</summary>
    public static GameObject BookPlaceVFX { get; private set; }

    /// <summary>Book hit visual effect.</summary>
    public static GameObject BookHitVFX { get; private set; }

    /// <summary>Book destroy visual effect.</summary>
    public static GameObject BookDestroyVFX { get; private set; }

    /// <summary>
    /// Register all effects for the mod.
    /// </summary>
    /// <param name="bundleName">The name of the asset bundle to load effects from.</param>
    public static void RegisterAll(string bundleName)
    {
        RegisterSFX(bundleName);
        RegisterVFX(bundleName);
    }

    /// <summary>
    /// Prefab names must match the asset bundle exactly, since they are looked up by string.
    /// </summary>
    private static void RegisterSFX(string bundleName)
    {
        // Each result is kept in a static property so other code can reference the prefab after
        // registration.
        BookPlaceSFX = PieceManager.PiecePrefabManager.RegisterPrefab(bundleName, "sfx_book_place");
        BookHitSFX = PieceManager.PiecePrefabManager.RegisterPrefab(bundleName, "sfx_book_hit");
        BookDestroySFX = PieceManager.PiecePrefabManager.RegisterPrefab(bundleName, "sfx_book_destroy");
    }

    /// <summary>
    /// Same pattern as the sound effects. These are visual prefabs from the same bundle, registered
    /// after the sounds.
    /// </summary>
    private static void RegisterVFX(string bundleName)
    {
        BookPlaceVFX = PieceManager.PiecePrefabManager.RegisterPrefab(bundleName, "vfx_book_place");
        BookHitVFX = PieceManager.PiecePrefabManager.RegisterPrefab(bundleName, "vfx_book_hit");
        BookDestroyVFX = PieceManager.PiecePrefabManager.RegisterPrefab(bundleName, "vfx_book_destroy");
    }
}
