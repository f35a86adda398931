/*
 * Gives the local player a guide book and an example book on spawn, each at most once per player
 * ID, according to two distribution settings. After spawning, a delayed action checks the
 * inventory and a flag file for each book. If a book is missing, not yet flagged and the setting
 * allows this player, the flag is written and a copy of the prefab's item is added. A second
 * delayed action then finds that item and fills it from the matching template. Flag files under
 * the BepInEx config folder keep the once-only rule across sessions.
 */
using System.IO;
using BepInEx;
using HarmonyLib;
using ItemDataManager;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using ReadMe.Core;
using Config = ReadMe.Registration.Config;

namespace ReadMe.Patches;

[HarmonyPatch(typeof(Player), nameof(Player.OnSpawned))]
public static class PlayerSpawn
{
    /// <summary>
    /// Folder holding one flag file per player and book; only the existence of a file is ever read.
    /// </summary>
    private static readonly string PlayerFlagsPath;
    
    static PlayerSpawn()
    {
        PlayerFlagsPath = Path.Combine(Paths.ConfigPath, "WelriDor", "ReadMe", "PlayerFlags");
        if (!Directory.Exists(PlayerFlagsPath))
            Directory.CreateDirectory(PlayerFlagsPath);
    }
    
    [HarmonyPostfix]
    public static void Postfix(Player __instance)
    {
        // Spawns of remote players return here, so books and flag files are only ever for the
        // local player's ID.
        if (__instance != Player.m_localPlayer)
            return;
        
        // Execute with a delay to ensure everything is initialized
        ReadMePlugin.context.StartCoroutine(ReadMePlugin.DelayedAction(() => 
        {
            long playerID = __instance.GetPlayerID();
            string playerIDString = playerID.ToString();
            
            // Both the flag file and the carried item block a new gift: a book that was dropped
            // stays given, and a book carried without a flag is not duplicated.
            bool hasReceivedGuide = HasPlayerReceivedGuideBook(playerIDString);
            bool hasGuideBook = false;
            
            var inventory = __instance.GetInventory().GetAllItems();
            foreach (var item in inventory)
            {
                if (item.m_dropPrefab != null && item.m_dropPrefab.name == "rm_booki_guide")
                {
                    hasGuideBook = true;
                    break;
                }
            }
            
            // Both settings use the GuideBookDistribution values. Anything other than Everyone, or
            // Admin for an admin or host, gives nothing and writes no flag, so a later setting
            // change can still deliver the book.
            var guideBookDistribution = Config.GuideBookDistributions.Value;
            var exampleBookDistribution = Config.ExampleBookDistributions.Value;
            
            bool isAdmin = false;
            // If the admin check throws, the error is only logged and the player counts as not
            // admin.
            try
            {
                if (ZNet.instance != null)
                {
                    isAdmin = ZNet.instance.LocalPlayerIsAdminOrHost();
                }
            }
            catch (System.Exception ex)
            {
                ReadMePlugin.ReadMeLogger.LogWarning($"Error checking admin status: {ex.Message}");
            }

            if (!hasGuideBook && !hasReceivedGuide)
            {
                if (guideBookDistribution == Config.GuideBookDistribution.Everyone || 
                    (guideBookDistribution == Config.GuideBookDistribution.Admin && isAdmin))
                {
                    // The flag is written before the prefab lookup and before the item is added,
                    // so a missing prefab still counts as received on later spawns.
                    MarkPlayerReceivedGuideBook(playerIDString);
                
                    GameObject bookPrefab = ZNetScene.instance.GetPrefab("rm_booki_guide");
                    if (bookPrefab != null)
                    {
                        ItemDrop.ItemData bookItem = bookPrefab.GetComponent<ItemDrop>().m_itemData.Clone();
                        __instance.GetInventory().AddItem(bookItem);
                        // A second delayed action looks the book up again by prefab name, fills
                        // the first match from the guide template, then shows a center message.
                        ReadMePlugin.context.StartCoroutine(ReadMePlugin.DelayedAction(() => 
                        {
                            var updatedInventory = __instance.GetInventory().GetAllItems();
                            foreach (var item in updatedInventory)
                            {
                                if (item.m_dropPrefab != null && item.m_dropPrefab.name == "rm_booki_guide")
                                {
                                    Templates.CreateBookFromTemplate("guide", item);
                                    var bookComponent = item.Data().Get<Core.Core>();
                                    
                                    MessageHud.instance.ShowMessage(MessageHud.MessageType.Center, "You received the Guide Book!");
                                    break;
                                }
                            }
                        }, 60));
                    }
                }
            }
            
            bool hasExampleBook = false;
            foreach (var item in inventory)
            {
                if (item.m_dropPrefab != null && item.m_dropPrefab.name == "rm_booki_example_book")
                {
                    hasExampleBook = true;
                    break;
                }
            }
            
            // The example book reuses the same flag helpers with an _example_book suffix on the
            // key; for player ID 12345 the files are 12345_guide_received.flag and
            // 12345_example_book_guide_received.flag.
            bool hasReceivedExample = HasPlayerReceivedGuideBook(playerIDString + "_example_book");

            if (!hasExampleBook && !hasReceivedExample)
            {
                if (exampleBookDistribution == Config.GuideBookDistribution.Everyone || 
                    (exampleBookDistribution == Config.GuideBookDistribution.Admin && isAdmin))
                {
                    MarkPlayerReceivedGuideBook(playerIDString + "_example_book");
                
                    GameObject exampleBookPrefab = ZNetScene.instance.GetPrefab("rm_booki_example_book");
                    if (exampleBookPrefab != null)
                    {
                        ItemDrop.ItemData exampleBookItem = exampleBookPrefab.GetComponent<ItemDrop>().m_itemData.Clone();
                        __instance.GetInventory().AddItem(exampleBookItem);
                        
                        ReadMePlugin.context.StartCoroutine(ReadMePlugin.DelayedAction(() => 
                        {
                            var updatedInventory = __instance.GetInventory().GetAllItems();
                            foreach (var item in updatedInventory)
                            {
                                if (item.m_dropPrefab != null && item.m_dropPrefab.name == "rm_booki_example_book")
                                {
                                    Templates.CreateBookFromTemplate("example_book", item);
                                    var bookComponent = item.Data().Get<Core.Core>();
                                    
                                    MessageHud.instance.ShowMessage(MessageHud.MessageType.Center, "You received the Example Book!");
                                    break;
                                }
                            }
                        }, 60));
                    }
                }
            }
            else
            {
                // This branch runs when the example book is carried or already flagged. It repairs
                // the first guide or example book whose stored name is empty or Untitled Book by
                // applying its template again, and the loop stops after that one repair.
                foreach (var item in inventory)
                {
                    if (item.m_dropPrefab != null && item.m_dropPrefab.name == "rm_booki_guide")
                    {
                        if (string.IsNullOrEmpty(item.Data().Get<Core.Core>()?.GetBookName()) || 
                            item.Data().Get<Core.Core>()?.GetBookName() == "Untitled Book")
                        {
                            Templates.CreateBookFromTemplate("guide", item);
                            break;
                        }
                    }
                    else if (item.m_dropPrefab != null && item.m_dropPrefab.name == "rm_booki_example_book")
                    {
                        if (string.IsNullOrEmpty(item.Data().Get<Core.Core>()?.GetBookName()) || 
                            item.Data().Get<Core.Core>()?.GetBookName() == "Untitled Book")
                        {
                            Templates.CreateBookFromTemplate("example_book", item);
                            break;
                        }
                    }
                }
            }
        }, 60));
    }
    
    /// <summary>
    /// True only when the file named after the key exists; an empty key reads as not received.
    /// </summary>
    private static bool HasPlayerReceivedGuideBook(string playerID)
    {
        if (string.IsNullOrEmpty(playerID))
            return false;
        
        EnsurePlayerFlagsDirectoryExists();
        string flagFilePath = Path.Combine(PlayerFlagsPath, $"{playerID}_guide_received.flag");
        return File.Exists(flagFilePath);
    }
    
    /// <summary>
    /// Recreates the folder if it was removed after the static constructor ran, so the later write
    /// does not fail on a missing directory.
    /// </summary>
    private static void EnsurePlayerFlagsDirectoryExists()
    {
        if (!Directory.Exists(PlayerFlagsPath))
            Directory.CreateDirectory(PlayerFlagsPath);
    }
    
    /// <summary>
    /// Writes the flag file for the key, overwriting any existing one, and returns false only for
    /// an empty key. The text written is never read back.
    /// </summary>
    private static bool MarkPlayerReceivedGuideBook(string playerID)
    {
        if (string.IsNullOrEmpty(playerID))
            return false;
        
        EnsurePlayerFlagsDirectoryExists();
        string flagFilePath = Path.Combine(PlayerFlagsPath, $"{playerID}_guide_received.flag");
        File.WriteAllText(flagFilePath, "received");
        return true;
    }
}
