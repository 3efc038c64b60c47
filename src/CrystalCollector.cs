/*
 * Runs a buildable piece that slowly fills with crystals while it stands in an allowed biome and
 * no snowstorm is active, then spawns them as items when a player uses it. Progress is stored in
 * the network object's data (timestamp, elapsed seconds, stored level), so it survives reloads and
 * is shared across clients. Only the owner advances production in UpdateTicks, which runs every
 * five seconds. Every client refreshes visuals from the stored level. Extraction goes through an
 * RPC that spawns the items, clears the level and asks everyone to redraw.
 */
using System;
using System.Collections.Generic;
using BepInEx.Configuration;
using HarmonyLib;
using UnityEngine;

namespace CrystalCollector;

/// <summary>
/// Hover and interaction come from the two interfaces; all persistent state lives in the ZDO rather
/// than in fields.
/// </summary>
public class CrystalCollector : MonoBehaviour, Hoverable, Interactable
{
	public float m_secPerUnit = 10f;

	/// <summary>
	/// Capacity. It also splits the visuals: with 4, levels 1–2 show the not-empty model, 3 the
	/// half model, 4 the full model.
	/// </summary>
	public int m_maxCrystal = 4;

	public string m_name;

	public Transform m_output;

	public EffectList m_outputEffect = new EffectList();

	public ItemDrop m_CrystalItem;

	[Header("Texts")]
	public string m_extractText = "$bcc_crystalcollector_extract";

	public string m_collectingText = "$bcc_crystalcollector_collecting";

	public string m_notConnectedText = "$bcc_crystalcollector_notconnected";

	public string m_fullText = "$bcc_crystalcollector_isfull";

	public string m_areaText = "$bcc_crystalcollector_area";

	public string m_envText = "$bcc_crystalcollector_env";

	public GameObject m_enabledObject;

	public GameObject m_notEmpty;

	public GameObject m_halfEmpty;

	public GameObject m_full;

	public Animator[] m_animators;

	public Heightmap.Biome m_biome;

	public ZNetView m_nview;

	private Collider m_collider;

	private Piece m_piece;

	/// <summary>
	/// Becomes true on the first tick inside an allowed biome and is not cleared anywhere in this
	/// class; it only gates the status text and the timer.
	/// </summary>
	private bool m_connected;

	public void Awake()
	{
		m_nview = GetComponent<ZNetView>();
		m_collider = GetComponentInChildren<Collider>();
		m_piece = GetComponent<Piece>();
		if (m_nview.GetZDO() != null)
		{
			// Seeds the timestamp on first spawn so the first tick measures from placement instead
			// of from tick zero.
			if (m_nview.IsOwner() && m_nview.GetZDO().GetLong(ZDOVars.s_lastTime) == 0L)
			{
				m_nview.GetZDO().Set(ZDOVars.s_lastTime, ZNet.instance.GetTime().Ticks);
			}
			m_nview.Register("RPC_Extract", RPC_Extract);
			m_nview.Register("RPC_UpdateEffects", RPC_UpdateEffects);
			// The random 0–2 s start staggers many collectors; afterwards each ticks every 5 s.
			InvokeRepeating("UpdateTicks", UnityEngine.Random.Range(0f, 2f), 5f);
		}
	}

	public string GetHoverText()
	{
		if (!PrivateArea.CheckAccess(transform.position, 0f, flash: false))
		{
			return Localization.instance.Localize(m_name + "\n$bcc_noaccess");
		}
		int level = GetLevel();
		string statusText = GetStatusText();
		string text;
		// The countdown is appended only while producing; TimeLeft itself returns empty for
		// non-owners or a full collector.
		if (m_connected && !IsSnowStorm())
		{
			text = m_name + "\n( " + statusText + ", " + level + " / " + m_maxCrystal + " ) <color=orange>" + TimeLeft() + "</color>";
		}
		else
		{
			text = m_name + "\n( " + statusText + ", " + level + " / " + m_maxCrystal + " ) ";
		}
		if (level > 0)
		{
			text = text + "\n[<color=yellow><b>$KEY_Use</b></color>] " + m_extractText;
		}
		return Localization.instance.Localize(text);
	}

	public string GetHoverName()
	{
		return m_name;
	}

	public bool Interact(Humanoid character, bool repeat, bool alt)
	{
		// Ignoring held-key repeats keeps one press from firing several extractions.
		if (repeat)
		{
			return false;
		}
		if (!PrivateArea.CheckAccess(transform.position, 0f, flash: true))
		{
			// Returning true marks the press as handled, so the denied-access flash is the only
			// response.
			return true;
		}
		if (GetLevel() <= 0)
		{
			return false;
		}
		Extract();
		return true;
	}

	/// <summary>
	/// The checks run in priority order: a full collector reports full even during a storm or
	/// outside the biome.
	/// </summary>
	private string GetStatusText()
	{
		if (GetLevel() >= m_maxCrystal)
		{
			return m_fullText;
		}
		if (IsSnowStorm())
		{
			return m_envText;
		}
		if (!CheckBiome())
		{
			return m_areaText;
		}
		if (!m_connected)
		{
			return m_notConnectedText;
		}
		return m_collectingText;
	}

	public bool UseItem(Humanoid user, ItemDrop.ItemData item)
	{
		return false;
	}

	public void Extract()
	{
		m_nview.InvokeRPC("RPC_Extract");
	}

	public void RPC_Extract(long caller)
	{
		int level = GetLevel();
		if (level <= 0)
		{
			return;
		}
		m_outputEffect.Create(m_output.position, Quaternion.identity);
		// Items are stacked 0.25 apart in height with a random horizontal offset of up to 0.5; for
		// level 3 they appear at heights 0, 0.25 and 0.5 above the output point.
		for (int i = 0; i < level; i++)
		{
			Vector2 offset = UnityEngine.Random.insideUnitCircle * 0.5f;
			Vector3 position = m_output.position + new Vector3(offset.x, 0.25f * i, offset.y);
			UnityEngine.Object.Instantiate(m_CrystalItem, position, Quaternion.identity);
		}
		ResetLevel();
		// Sent to everybody so every client swaps the model without waiting for its next tick.
		m_nview.InvokeRPC(ZNetView.Everybody, "RPC_UpdateEffects");
	}

	private float GetTimeSinceLastUpdate()
	{
		// Reading the stored time and writing the current one in the same call means a second call
		// in the same tick returns about zero.
		DateTime lastTime = new DateTime(m_nview.GetZDO().GetLong(ZDOVars.s_lastTime, ZNet.instance.GetTime().Ticks));
		DateTime time = ZNet.instance.GetTime();
		TimeSpan timeSpan = time - lastTime;
		m_nview.GetZDO().Set(ZDOVars.s_lastTime, time.Ticks);
		double seconds = timeSpan.TotalSeconds;
		// Negative spans, such as a clock moved backwards, are treated as no elapsed time.
		if (seconds < 0.0)
		{
			seconds = 0.0;
		}
		return (float)seconds;
	}

	public void ResetLevel()
	{
		m_nview.GetZDO().Set(ZDOVars.s_level, 0);
	}

	public void IncreaseLevel(int i)
	{
		int level = GetLevel();
		level += i;
		// Clamped to capacity: at level 3 with max 4, adding 2 stores 4.
		level = Mathf.Clamp(level, 0, m_maxCrystal);
		m_nview.GetZDO().Set(ZDOVars.s_level, level);
	}

	public int GetLevel()
	{
		if (m_nview.GetZDO() != null)
		{
			return m_nview.GetZDO().GetInt(ZDOVars.s_level, 0);
		}
		return 0;
	}

	public void UpdateTicks()
	{
		if (CheckBiome() && !m_connected)
		{
			m_connected = true;
		}
		// The timestamp only advances here, so seconds that pass while this check fails are
		// counted on the next tick that passes it.
		if (m_nview.IsOwner() && !IsSnowStorm() && CheckBiome())
		{
			float elapsed = GetTimeSinceLastUpdate();
			if (GetLevel() < m_maxCrystal)
			{
				float product = m_nview.GetZDO().GetFloat(ZDOVars.s_product, 0f);
				product += elapsed;
				// With 10 s per unit and 25 s accumulated, 2 units are added and the counter
				// restarts at 0.
				if (product > m_secPerUnit)
				{
					int units = (int)(product / m_secPerUnit);
					IncreaseLevel(units);
					product = 0f;
				}
				m_nview.GetZDO().Set(ZDOVars.s_product, product);
			}
		}
		UpdateEffects();
	}

	public void RPC_UpdateEffects(long caller)
	{
		UpdateEffects();
	}

	public void UpdateEffects()
	{
		int level = GetLevel();
		// The working indicator is shown only while there is room and conditions allow production.
		bool active = level < m_maxCrystal && CheckBiome() && !IsSnowStorm();
		m_enabledObject.SetActive(active);
		if (level <= 0)
		{
			m_notEmpty.SetActive(value: false);
			m_halfEmpty.SetActive(value: false);
			m_full.SetActive(value: false);
		}
		if (level > 0)
		{
			m_notEmpty.SetActive(value: true);
			m_halfEmpty.SetActive(value: false);
			m_full.SetActive(value: false);
		}
		// The checks overwrite each other in order, so the highest matching threshold decides
		// which model stays visible.
		if (level > m_maxCrystal / 2)
		{
			m_notEmpty.SetActive(value: false);
			m_halfEmpty.SetActive(value: true);
			m_full.SetActive(value: false);
		}
		if (level >= m_maxCrystal)
		{
			m_notEmpty.SetActive(value: false);
			m_halfEmpty.SetActive(value: false);
			m_full.SetActive(value: true);
		}
		SetAnimation(active);
	}

	private bool CheckBiome()
	{
		// m_biome is a flag mask; a position matching any one of its biomes passes.
		return (Heightmap.FindBiome(transform.position) & m_biome) != 0;
	}

	private string TimeLeft()
	{
		string text = "";
		if (GetLevel() == m_maxCrystal)
		{
			return text;
		}
		if (!m_nview.IsValid() || !m_nview.IsOwner())
		{
			return text;
		}
		float product = m_nview.GetZDO().GetFloat(ZDOVars.s_product, 0f);
		float remaining = m_secPerUnit - product;
		// Remaining seconds are truncated to whole seconds first: 75.4 becomes 75, shown as 01:15.
		int minutes = Mathf.FloorToInt((int)remaining / 60);
		int seconds = Mathf.FloorToInt((int)remaining % 60);
		return $"( {minutes:00}:{seconds:00} )";
	}

	private static bool IsSnowStorm()
	{
		List<string> list = new List<string> { "Twilight_SnowStorm", "SnowStorm" };
		return EnvMan.instance.IsEnvironment(list);
	}

	public void SetAnimation(bool active)
	{
		foreach (Animator animator in m_animators)
		{
			// Animators on inactive objects are skipped.
			if (animator.gameObject.activeInHierarchy)
			{
				animator.SetBool("active", active);
				animator.SetFloat("activef", active ? 1f : 0f);
			}
		}
	}
}
