// Stand-in for the game Valheim (global namespace): the members that the mod and the host call, for one peer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public static class StringExtensionMethods
{
	public static int GetStableHashCode(this string text) => text.Aggregate(5381, (hash, c) => hash * 33 ^ c);
}

public class ZNet
{
	public static ZNet instance = new();

	private readonly long m_uid = System.Random.Shared.NextInt64(1L, long.MaxValue);

	public DateTime GetTime() => new DateTime(2026, 1, 1).AddSeconds(Time.time);

	public long GetUID() => m_uid;
}

public class ZDO
{
	public long m_owner;

	private readonly Dictionary<int, object> m_values = new();

	public void Set<T>(int hash, T value) => m_values[hash] = value;

	public long GetLong(int hash, long defaultValue = 0L) => (long)m_values.GetValueOrDefault(hash, defaultValue);

	public int GetInt(int hash, int defaultValue = 0) => (int)m_values.GetValueOrDefault(hash, defaultValue);

	public float GetFloat(int hash, float defaultValue = 0f) => (float)m_values.GetValueOrDefault(hash, defaultValue);
}

public static class ZDOVars
{
	public static readonly int s_lastTime = "lastTime".GetStableHashCode(), s_level = "level".GetStableHashCode(), s_product = "product".GetStableHashCode();
}

public class ZNetView : MonoBehaviour
{
	public const long Everybody = 0L;

	private ZDO m_zdo;

	private readonly Dictionary<string, Action<long>> m_functions = new();

	public void Awake() => m_zdo = new ZDO { m_owner = ZNet.instance.GetUID() };

	public ZDO GetZDO() => m_zdo;

	public bool IsValid() => m_zdo != null;

	public bool IsOwner() => m_zdo?.m_owner == ZNet.instance.GetUID();

	public void Register(string name, Action<long> function) => m_functions[name] = function;

	public void InvokeRPC(string method) => m_functions[method](ZNet.instance.GetUID());

	/// <summary>
	/// The target id is ignored, and the handler runs here at once with this peer as the sender,
	/// unlike the game, which routes the call to the given peer.
	/// </summary>
	public void InvokeRPC(long targetID, string method) => InvokeRPC(method);
}

public class ZNetScene : MonoBehaviour
{
	public static ZNetScene instance;

	public List<GameObject> m_prefabs = new();

	public Dictionary<int, GameObject> m_namedPrefabs = new();

	public void Awake()
	{
		instance = this;
		foreach (GameObject prefab in m_prefabs)
		{
			m_namedPrefabs[prefab.name.GetStableHashCode()] = prefab;
		}
	}

	public GameObject GetPrefab(string name) => m_namedPrefabs.GetValueOrDefault(name.GetStableHashCode());
}

public class ObjectDB
{
	public static ObjectDB instance = new();

	public List<GameObject> m_items = new();

	public GameObject GetItemPrefab(string name) => m_items.Find(item => item.name == name);
}

public class ItemDrop : MonoBehaviour
{
	public ItemData m_itemData = new();

	public class ItemData
	{
		public SharedData m_shared = new();

		public class SharedData
		{
			public PieceTable m_buildPieces;
		}
	}
}

public class PieceTable
{
	public List<GameObject> m_pieces = new();
}

public class Piece : MonoBehaviour
{
	public CraftingStation m_craftingStation;

	public Requirement[] m_resources;

	public class Requirement
	{
		public ItemDrop m_resItem;

		public int m_amount, m_extraAmountOnlyOneIngredient, m_amountPerLevel;

		public bool m_recover;
	}
}

public class CraftingStation : MonoBehaviour;

public class Humanoid : MonoBehaviour;

public interface Hoverable
{
	string GetHoverText();

	string GetHoverName();
}

public interface Interactable
{
	bool Interact(Humanoid user, bool hold, bool alt);

	bool UseItem(Humanoid user, ItemDrop.ItemData item);
}

public class EffectList
{
	public EffectData[] m_effectPrefabs = [];

	public GameObject[] Create(Vector3 basePos, Quaternion baseRot) => m_effectPrefabs.Where(effect => effect.m_enabled).Select(effect => UnityEngine.Object.Instantiate(effect.m_prefab, basePos, baseRot)).ToArray();

	public class EffectData
	{
		public GameObject m_prefab;

		public bool m_enabled;

		public int m_variant;
	}
}

public class Heightmap
{
	[Flags]
	public enum Biome
	{
		Meadows = 1, Swamp = 2, Mountain = 4, BlackForest = 8, Plains = 16, AshLands = 32, DeepNorth = 64, Ocean = 256, Mistlands = 512
	}

	// The zones that the host laid out, 64 units each along x.
	public static readonly List<Biome> s_zones = new();

	public static Biome FindBiome(Vector3 point) => s_zones.ElementAtOrDefault((int)MathF.Floor(point.x / 64f));
}

public class EnvMan
{
	public static EnvMan instance = new();

	public string m_currentEnv;

	public bool IsEnvironment(List<string> names) => names.Contains(m_currentEnv);
}

public class PrivateArea
{
	public static readonly List<PrivateArea> m_allAreas = new();

	public Vector3 m_position;

	public float m_radius = 32f;

	public long m_owner;

	/// <summary>
	/// The flash flag is ignored, and every ward whose owner is not this peer denies access within
	/// its radius plus the given one. The game also admits a ward's permitted players and skips
	/// wards that are switched off.
	/// </summary>
	public static bool CheckAccess(Vector3 point, float radius, bool flash) => !m_allAreas.Any(area => area.m_owner != ZNet.instance.GetUID() && Vector3.Distance(area.m_position, point) <= area.m_radius + radius);
}

public class Localization
{
	public static Localization instance = new();

	private readonly Dictionary<string, string> m_words = new();

	public void AddWord(string key, string value) => m_words[key] = value;

	public string Localize(string text) => Regex.Replace(text, @"\$(\w+)", match => m_words.GetValueOrDefault(match.Groups[1].Value, $"[{match.Groups[1].Value}]"));
}

public static class Utils
{
	public static Transform FindChild(Transform aParent, string aName) => aParent.gameObject.GetComponentsInChildren<Transform>(includeInactive: true).Skip(1).FirstOrDefault(child => child.name == aName);
}
