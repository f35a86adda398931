using HarmonyLib;
using ItemDataManager;
using JetBrains.Annotations;
using UnityEngine;

using ReadMe.Core;

namespace ReadMe.Patches;

/// <summary>
/// Patches to allow interactions with the player for making readable notes.
/// This allows showing book information in item tooltips.
/// This allows books to be attached to the item stand - especially for wizard books on plinth.
/// This allows ReadMeUI to be opened from book interactions.
/// This allows book copy mechanism.
/// </summary>
[HarmonyPatch]
public static class Interaction
{
    /// <summary>
    /// Handle the book copy mechanism.
    /// </summary>
    /// <param name="item">The item to copy from.</param>
    /// <param name="idm">The book component to copy from.</param>
    public static void HandleBookCopy(ItemDrop.ItemData item, ReadMe.Core.Core idm)
    {
        // Both singletons exist only inside a loaded world. Before that, the copy silently does
        // nothing.
        if (ObjectDB.instance == null || ZNetScene.instance == null)
        {
            return;
        }

        // The recipe and the spawned copy are looked up by prefab name, so the copy is the same
        // item type as the source.
        string itemName = item.m_dropPrefab!.name;
        Recipe recipe = ObjectDB.instance.GetRecipe(ZNetScene.instance.GetPrefab(itemName).GetComponent<ItemDrop>().m_itemData);
        // Recipe is a Unity object, so this tests for existence. A book with no recipe is copied
        // without consuming anything.
        if (recipe)
        {
            // Check player has the required materials.
            if (!Player.m_localPlayer.HaveRequirementItems(recipe, false, 1))
            {
                MessageHud.instance.ShowMessage(MessageHud.MessageType.Center, "Missing materials");
                return;
            }

            // Reduce player's inventory by the required materials.
            Player.m_localPlayer.ConsumeResources(recipe.m_resources, 1);
        }

        GameObject prefab = ZNetScene.instance.GetPrefab(itemName);

        // Instantiates a new book item in the player world location.
        GameObject copy = Object.Instantiate(prefab, Player.m_localPlayer.transform.position, Quaternion.identity);

        // Copies the book component data to the new book item.
        copy.GetComponent<ItemDrop>().m_itemData.Data().Get<ReadMe.Core.Core>().LoadFromOther(idm);

        // Copies crafter data to the new book item.
        copy.GetComponent<ItemDrop>().m_itemData.m_crafterName = idm.Item.m_crafterName;
        copy.GetComponent<ItemDrop>().m_itemData.m_crafterID = idm.Item.m_crafterID;

        // Writes the item data, including the copied book content, onto the spawned world object.
        copy.GetComponent<ItemDrop>().Save();

        // If the inventory accepts the item, the world object is removed. Otherwise the copy
        // remains on the ground at the player's position.
        if (Player.m_localPlayer.m_inventory.AddItem(copy.GetComponent<ItemDrop>().m_itemData))
        {
            ZNetScene.instance.Destroy(copy);
        }

        // The same message is shown whether the copy went to the inventory or to the ground.
        MessageHud.instance.ShowMessage(MessageHud.MessageType.Center, "Book copied");
    }

    [HarmonyPatch(typeof(ItemDrop.ItemData), nameof(ItemDrop.ItemData.GetTooltip), typeof(ItemDrop.ItemData), typeof(int), typeof(bool), typeof(float), typeof(int))]
    private static class ItemDrop_GetTooltip_Patch
    {
        [UsedImplicitly]
        private static void Postfix(ItemDrop.ItemData item, bool crafting, ref string __result)
        {
            ReadMe.Core.Core component = item.Data().Get<ReadMe.Core.Core>();
            // Crafting previews skip these lines, so recipe tooltips do not show the template
            // book's data.
            if (component is not null && !crafting)
            {
                __result += $"\n<color=yellow>Book Name:</color> <color=green>{component.GetBookName()}</color>";
                __result += $"\n<color=yellow>Max Pages:</color> <color=green>{component.GetMaxPages()}</color>";
                __result += "\n<color=green>Right Click</color> <color=yellow>to read</color>";

                // The copy hint is shown only when editing is allowed, which matches the condition
                // checked before copying.
                if (component.CanEdit())
                {
                    __result += "\n<color=yellow>Hold <color=green>L. Shift + L. Ctrl + Right Click</color> to copy</color>";
                }
            }
        }
    }

    [HarmonyPatch(typeof(ItemStand), nameof(ItemStand.CanAttach))]
    private static class ItemStand_CanAttach_Patch
    {
        [UsedImplicitly]
        private static void Postfix(ItemStand __instance, ItemDrop.ItemData item, ref bool __result)
        {
            ReadMe.Core.Core component = item.Data().Get<ReadMe.Core.Core>();
            if (component is not null)
            {
                // The result is forced to true only for books. Every other item keeps the game's
                // own answer.
                __result = true;
            }
        }
    }

    [HarmonyPatch(typeof(Humanoid), nameof(Humanoid.UseItem))]
    private static class Humanoid_UseItem_Patch
    {
        [UsedImplicitly]
        private static void Postfix(Humanoid __instance, ItemDrop.ItemData item, bool fromInventoryGui)
        {
            ReadMe.Core.Core component = item.Data().Get<ReadMe.Core.Core>();
            if (component is not null)
            {
                if (__instance is Player player)
                {
                    // When the player is aiming at an item stand, the book is left to the stand to
                    // attach instead of being opened.
                    GameObject hover = player.GetHoverObject();
                    if (hover is not null && hover.GetComponentInParent<ItemStand>())
                    {
                        return;
                    }
                }

                // Copying needs edit rights and both left modifier keys held. It returns before
                // opening, so a copy never shows the reader.
                if (component.CanEdit() && Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.LeftControl))
                {
                    HandleBookCopy(item, component);
                    return;
                }

                // The inventory is closed first so it does not stay open over the reader.
                if (fromInventoryGui && InventoryGui.IsVisible())
                {
                    InventoryGui.instance.Hide();
                }

                ReadMeUI.Show(component);
            }
        }
    }
}
