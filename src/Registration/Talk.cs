using BepInEx;
using ReadMe.Patches;

namespace ReadMe.Registration;

/// <summary>
/// Registration of all talking texts shown by pieces.
/// </summary>
public static class Talk
{
    /// <summary>
    /// Register all piece texts for the mod.
    /// </summary>
    /// <param name="plugin">The BaseUnityPlugin object to register the piece topics to.</param>
    public static void RegisterAll(BaseUnityPlugin plugin)
    {
        RegisterBookTalk(plugin);
    }

    /// <summary>
    /// The Piece registration must run first, because each Prefab is read here. A piece that is
    /// still null throws a NullReferenceException.
    /// </summary>
    private static void RegisterBookTalk(BaseUnityPlugin plugin)
    {
        // Only these six pieces get text. The base occult book and both bookwheels are registered
        // without any.
        Patches.Talk.AddAsShowText(plugin, Piece.OccultBook1P.Prefab, Patches.Talk.TextType.Order, "I'm a book!", 10f, 30f);
        Patches.Talk.AddAsShowText(plugin, Piece.OccultBook2P.Prefab, Patches.Talk.TextType.Order, "I'm a book!", 10f, 30f);
        Patches.Talk.AddAsShowText(plugin, Piece.OccultBook3P.Prefab, Patches.Talk.TextType.Order, "I'm a book!", 10f, 30f);
        Patches.Talk.AddAsShowText(plugin, Piece.WizardBookP.Prefab, Patches.Talk.TextType.Order, "I'm a book!", 10f, 30f);
        Patches.Talk.AddAsShowText(plugin, Piece.PublicMemoriesBook.Prefab, Patches.Talk.TextType.Order, "I'm storing your wonderful memories", 10f, 30f);
        Patches.Talk.AddAsShowText(plugin, Piece.PrivateMemoriesBook.Prefab, Patches.Talk.TextType.Order, "I'm storing your wonderful memories", 10f, 30f);
    }
}
