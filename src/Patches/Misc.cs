/*
 * Two Harmony patches. When the audio manager wakes, every AudioSource in the prefabs of the
 * rm_bundle asset bundle is routed to the game's SFX mixer group. Debug.Log calls whose message
 * text contains PlatformUserID are dropped.
 */
using System;
using System.Linq;
using BepInEx;
using HarmonyLib;
using ItemManager;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Audio;
using static ReadMe.Core.Core;
using Object = System.Object;
using Type = System.Type;

namespace ReadMe.Patches;

public static class Misc
{
	[HarmonyPatch]
	public static class AudioPatches
	{
		[HarmonyPatch(typeof(AudioMan), nameof(AudioMan.Awake))]
		[HarmonyPostfix]
		[UsedImplicitly]
		private static void AudioMan_Awake_Postfix(AudioMan __instance)
		{
			AudioMixerGroup group = __instance.m_masterMixer.FindMatchingGroups("SFX")[0];
			AssetBundle bundle = ItemManager.PrefabManager.RegisterAssetBundle("rm_bundle", "assets");
			GameObject[] objs = bundle.LoadAllAssets<GameObject>();
			foreach (GameObject obj in objs)
			{
				// Passing true also covers AudioSources on inactive children.
				foreach(AudioSource source in obj.GetComponentsInChildren<AudioSource>(true))
				{
					source.outputAudioMixerGroup = group;
				}
			}
		}
	}
	
	[HarmonyPatch(typeof(Debug))]
	private static class DebugPatch
	{
		[HarmonyPatch("Log", new Type[] { typeof(object) })]
		private static bool Prefix(Object message)
		{
			if (message != null && message.ToString().Contains("PlatformUserID"))
			{
				// False makes Harmony skip the original Log, so the message is never written.
				return false;
			}
			return true;
		}
	}
}
