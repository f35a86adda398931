/*
 * Lets a prefab show rotating speech text when interacted with. AddAsShowText binds four config
 * entries per prefab name and attaches the interaction component once. Interact later finds those
 * entries by the object's prefab name, applies a per-object cooldown, picks one of the
 * '|'-separated texts and shows it above the object.
 */
using System;
using System.Collections.Generic;
using BepInEx;
using BepInEx.Configuration;
using ItemDataManager;
using UnityEngine;
using static ReadMe.Registration.Config;

namespace ReadMe.Patches;

public class Talk
{
	/// <summary>
	/// Keyed by GameObject name; a second registration under the same name is ignored, and the
	/// first settings are kept.
	/// </summary>
	public static Dictionary<string, TextConfig> Configs = [];
	
	public class TextConfig
	{
		public ConfigEntry<TextType>? Type = null!;
		public ConfigEntry<string>? Texts = null!;
		public ConfigEntry<float>? Duration = null!;
		public ConfigEntry<float>? Cooldown = null!;
	}
	
	public enum TextType
	{
		Order,
		Random
	}

	public static void AddAsShowText(BaseUnityPlugin plugin, GameObject go, TextType type, string text, float duration,
		float cooldown)
	{
		if (!Configs.ContainsKey(go.name))
		{
			Configs.Add(go.name, new TextConfig
			{
				Type = plugin.Config.Bind("Texts", go.name + " Type", type),
				Texts = plugin.Config.Bind("Texts", go.name + " Texts", text),
				Duration = plugin.Config.Bind("Texts", go.name + " Duration", duration),
				Cooldown = plugin.Config.Bind("Texts", go.name + " Cooldown", cooldown),
			});
			go.AddComponent<ShowSomeText_Piece>();
		}
	}

	public class ShowSomeText_Piece : MonoBehaviour, Interactable, Hoverable
	{
		/// <summary>
		/// Per object: the next index for Order mode, and below it the time of the last accepted
		/// interaction.
		/// </summary>
		private int _order = 0;
		
		private DateTime _lastInteract = DateTime.MinValue;
		
		public bool Interact(Humanoid user, bool hold, bool alt)
		{
			var prefabName = global::Utils.GetPrefabName(gameObject);
			if (!Configs.ContainsKey(prefabName)) return true;
            
			var config = Configs[prefabName];

			var now = DateTime.Now;
			// An interaction inside the cooldown returns without updating the timestamp, so the
			// wait counts from the last text shown.
			if (config.Cooldown?.Value is not null && (now - _lastInteract).TotalSeconds < config.Cooldown.Value) return true;
			_lastInteract = now;

			var texts = config.Texts?.Value?.Split('|') ?? [];
			if (texts.Length == 0) return true;

			var type = config.Type?.Value ?? TextType.Random;
			// With Texts A|B|C in Order mode, successive interactions show A, B, C, A; the index
			// also advances in Random mode.
			var selectedText = type == TextType.Order 
				? texts[_order % texts.Length] 
				: texts[UnityEngine.Random.Range(0, texts.Length)];
    
			_order = (_order + 1) % texts.Length;

			var duration = config.Duration?.Value ?? 5f;

			Chat.instance.SetNpcText(gameObject, Vector3.up * 2f, 20f, duration, "", selectedText, false);
			return true;
		}

		public bool UseItem(Humanoid user, ItemDrop.ItemData item) => false;
		public string GetHoverText() => Localization.instance.Localize("[<color=yellow><b>$KEY_Use</b></color>] Interact");
		public string GetHoverName() => "";
	}
}
