/*
 * Loads the mod when BepInEx adds it: it binds the two settings, takes the station prefab from a
 * bundle embedded in the assembly, passes it to SwapShader, loads translation pairs from an
 * embedded text file, and applies its Harmony patches. The patch on ZNetScene.Awake then registers
 * the effects and the station once the scene wakes. It also puts the station in the Hammer's build
 * list, which must already exist by then.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BepInEx;
using BepInEx.Configuration;
using CrystalCollector.Functions;
using HarmonyLib;
using UnityEngine;

namespace CrystalCollector;

[BepInPlugin(GUID, "CrystalCollector", "1.0.0")]
public class Plugin : BaseUnityPlugin
{
	public const string GUID = "bcc.CrystalCollector";

	public static AssetBundle _crystalBundle;

	public static GameObject _crystalCollector;

	public static ConfigEntry<float> _secPerUnit;

	public static ConfigEntry<int> _maxCrystal;

	public void Awake()
	{
		_secPerUnit = Config.Bind("General", "SecondsPerCrystal", 10f, "Seconds of game time for one crystal");
		_maxCrystal = Config.Bind("General", "MaxCrystals", 4, "Most crystals a station holds");
		Assembly assembly = Assembly.GetExecutingAssembly();
		_crystalBundle = AssetBundle.LoadFromStream(assembly.GetManifestResourceStream("crystalcollector"));
		_crystalCollector = _crystalBundle.LoadAsset<GameObject>("bcc_crystalcollector");
		SwapShader.Init(_crystalCollector);
		using StreamReader words = new StreamReader(assembly.GetManifestResourceStream("English.txt"));
		for (string line; (line = words.ReadLine()) != null;)
		{
			// Only the first '=' splits a line, so a translation may itself contain '=', but each
			// line needs at least one.
			string[] word = line.Split('=', 2);
			Localization.instance.AddWord(word[0], word[1]);
		}
		new Harmony(GUID).PatchAll();
	}

	[HarmonyPatch(typeof(ZNetScene), "Awake")]
	public static class ZNetSceneAwake
	{
		// The station joins the Hammer's build pieces, so a player can build it.
		public static void Postfix(ZNetScene __instance)
		{
			RegisterEffects.Init(__instance);
			CollectorSetup.Init(__instance);
			List<GameObject> pieces = ObjectDB.instance.GetItemPrefab("Hammer").GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces.m_pieces;
			// This check keeps the station from being listed twice if the scene wakes again.
			if (!pieces.Contains(_crystalCollector))
			{
				pieces.Add(_crystalCollector);
			}
		}
	}
}
