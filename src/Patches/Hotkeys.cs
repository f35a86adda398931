/*
 * Harmony prefix on Player.Update that lets number keys 1 to 8 open a book straight from the
 * hotbar. On each frame, for the local player only and only while the reading UI is hidden, a
 * pressed key picks the item in the matching column of inventory row 0. If that item carries the
 * book component, the reader opens and Humanoid's private m_useItemBlockMessage field is set to 1
 * by reflection.
 */
using System.Reflection;

using HarmonyLib;
using ItemDataManager;
using JetBrains.Annotations;
using UnityEngine;

using ReadMe.Core;

namespace ReadMe.Patches;

/// <summary>
/// Patches to allow hotkeys to open books in the hotbar with the ReadMeUI.
/// </summary>
[HarmonyPatch]
public static class Hotkeys
{
    [HarmonyPatch(typeof(Player), nameof(Player.Update))]
    private static class Player_Update_Patch
    {
        [UsedImplicitly]
        private static void Prefix(Player __instance)
        {
            if (__instance != Player.m_localPlayer || __instance == null)
            {
                return;
            }

            if (ReadMeUI.IsVisible)
            {
                return;
            }

            for (int i = 0; i < 8; i++) // Hotkeys 1-8.
            {
                // Alpha1 + i relies on Alpha1 to Alpha8 being consecutive enum values, so i = 2
                // gives Alpha3.
                if (Input.GetKeyDown(KeyCode.Alpha1 + i))
                {
                    ItemDrop.ItemData item = __instance.GetInventory().GetItemAt(i, 0);
                    if (item is not null)
                    {
                        ReadMe.Core.Core comp = item.Data().Get<ReadMe.Core.Core>();
                        if (comp is not null)
                        {
                            ReadMeUI.Show(comp);
                            // Suppress the item use block message.
                            typeof(Humanoid)
                                .GetField("m_useItemBlockMessage", BindingFlags.Instance | BindingFlags.NonPublic)
                                ?.SetValue(__instance, 1);
                        }
                    }
                }
            }
        }
    }
}
