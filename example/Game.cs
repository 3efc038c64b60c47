// The host's part, standing in for the game and BepInEx around the mod: it lays out the game's side, adds the
// plugin as BepInEx does, wakes the ZNetScene, then plays the commands read from standard input, a line each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CrystalCollector;
using UnityEngine;
using Collector = CrystalCollector.CrystalCollector;
using Object = UnityEngine.Object;

namespace Example;

public static class Game
{
	/// <summary>
	/// Each "place" command sets this to the newest station, and the hover, use, hold, look and
	/// ward commands read it. Before any place those commands throw, and Main prints the
	/// exception's message.
	/// </summary>
	public static Collector m_station;

	public static List<GameObject> Pieces => ObjectDB.instance.GetItemPrefab("Hammer").GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces.m_pieces;

	public static void Main()
	{
		Start();
		// The loop reads until standard input ends, when ReadLine gives null. A failing command
		// prints its message and the loop goes on.
		for (string line; (line = Console.ReadLine()) != null;)
		{
			try
			{
				Console.WriteLine(Run(line));
			}
			catch (Exception e)
			{
				Console.WriteLine(e.Message);
			}
		}
	}

	public static void Start()
	{
		// These must be registered before the plugin is added, because the plugin's object is
		// active and its Awake runs as soon as it is added.
		Shader.s_game.AddRange(new[] { "Custom/Piece", "Custom/FlowOpaque", "Custom/StaticRock" }.Select(name => new Shader { name = name }));
		EnvMan.instance.m_currentEnv = "Clear";
		Localization.instance.AddWord("KEY_Use", "E");
		ObjectDB.instance.m_items.AddRange(new[] { "SurtlingCore", "Iron", "ElderBark", "FineWood", "Stone", "Crystal", "Hammer" }.Select(name => new GameObject(name).AddComponent<ItemDrop>().gameObject));
		ObjectDB.instance.GetItemPrefab("Hammer").GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces = new PieceTable();
		GameObject scene = new GameObject("_NetScene");
		// The scene is kept inactive so its Awake, and the postfix the plugin patches onto it, run
		// only when it is activated after the plugin has loaded. That Awake also indexes the
		// prefabs added here.
		scene.SetActive(false);
		scene.AddComponent<ZNetScene>().m_prefabs.AddRange([new GameObject("piece_workbench").AddComponent<CraftingStation>().gameObject, new GameObject("sfx_pickable_pick"), new GameObject("vfx_pickable_pick")]);
		new GameObject("BepInEx_Manager").AddComponent<Plugin>();
		scene.SetActive(true);
	}

	public static string Run(string line)
	{
		string[] command = line.Split(' ');
		// This is null when the line has one word, so commands that parse it then throw.
		string arg = command.ElementAtOrDefault(1);
		switch (command[0])
		{
			case "pieces":
				return string.Join("\n", Pieces.Select(piece => piece.GetComponent<Piece>()).Select(piece => $"{piece.name} at {piece.m_craftingStation.name}: " + string.Join(", ", piece.m_resources.Select(r => $"{r.m_amount} {r.m_resItem.name}"))));
			case "place":
				Heightmap.s_zones.Add(Enum.Parse<Heightmap.Biome>(arg));
				// Each place adds a zone, and the station goes to the middle of the newest one.
				// The first goes to x = 32, which FindBiome maps to zone 0, and the second to x =
				// 96, which is zone 1. Stations placed before stay in the world and keep running.
				m_station = Object.Instantiate(Pieces.Find(piece => piece.GetComponent<Collector>() != null), new Vector3(64f * Heightmap.s_zones.Count - 32f, 0f, 0f), Quaternion.identity).GetComponent<Collector>();
				return $"placed {m_station.name} in {arg}";
			case "wait":
				Time.Advance(float.Parse(arg, CultureInfo.InvariantCulture));
				return $"time {Time.time}";
			case "env":
				EnvMan.instance.m_currentEnv = arg;
				return "weather " + arg;
			case "ward":
				PrivateArea.m_allAreas.Clear();
				if (arg == "on")
				{
					// An owner one above this peer's id marks a foreign ward centred on the
					// station, which denies access. Any argument other than "on" leaves no ward.
					PrivateArea.m_allAreas.Add(new PrivateArea { m_position = m_station.transform.position, m_owner = ZNet.instance.GetUID() + 1 });
				}
				return "ward " + arg;
			case "hover":
				return m_station.GetHoverText();
			case "use":
			case "hold":
				// The crystal count covers every root in the world, including drops from earlier
				// stations.
				return $"handled: {m_station.Interact(null, command[0] == "hold", false)}, crystals in the world: {Object.s_instances.Count(o => o.name == "Crystal(Clone)")}";
			case "look":
				return "showing: " + string.Join(" ", new[] { m_station.m_enabledObject, m_station.m_notEmpty, m_station.m_halfEmpty, m_station.m_full }.Where(o => o.activeSelf).Select(o => o.name))
					+ "; " + string.Join(" ", m_station.m_animators.Where(a => a.gameObject.activeInHierarchy).Select(a => $"{a.name} active={a.GetBool("active")} activef={a.GetFloat("activef")}"));
			default:
				return "unknown command: " + line;
		}
	}
}
