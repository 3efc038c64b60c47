/*
 * Configures the collector prefab and then registers it with the scene. The order matters: every
 * field is set before AddClonedObject, so the registered prefab carries the build cost, configured
 * timings, effects and child references. Because it looks up items and prefabs by name, it needs
 * ObjectDB and the given ZNetScene to already hold them.
 */
using BepInEx;
using UnityEngine;

namespace CrystalCollector.Functions;

public static class CollectorSetup
{
	public static void Init(ZNetScene zScene)
	{
		// These edits act on the shared prefab, so every collector built from it inherits them.
		Piece piece = Plugin._crystalCollector.GetComponent<Piece>();
		// Building requires a workbench.
		piece.m_craftingStation = zScene.GetPrefab("piece_workbench").GetComponent<CraftingStation>();
		// Five ingredients; m_recover returns them when the piece is deconstructed.
		piece.m_resources = new Piece.Requirement[]
		{
			new Piece.Requirement
			{
				m_resItem = ObjectDB.instance.GetItemPrefab("SurtlingCore").GetComponent<ItemDrop>(),
				m_amount = 5,
				m_extraAmountOnlyOneIngredient = 0,
				m_amountPerLevel = 1,
				m_recover = true
			},
			new Piece.Requirement
			{
				m_resItem = ObjectDB.instance.GetItemPrefab("Iron").GetComponent<ItemDrop>(),
				m_amount = 16,
				m_extraAmountOnlyOneIngredient = 0,
				m_amountPerLevel = 1,
				m_recover = true
			},
			new Piece.Requirement
			{
				m_resItem = ObjectDB.instance.GetItemPrefab("ElderBark").GetComponent<ItemDrop>(),
				m_amount = 36,
				m_extraAmountOnlyOneIngredient = 0,
				m_amountPerLevel = 1,
				m_recover = true
			},
			new Piece.Requirement
			{
				m_resItem = ObjectDB.instance.GetItemPrefab("FineWood").GetComponent<ItemDrop>(),
				m_amount = 22,
				m_extraAmountOnlyOneIngredient = 0,
				m_amountPerLevel = 1,
				m_recover = true
			},
			new Piece.Requirement
			{
				m_resItem = ObjectDB.instance.GetItemPrefab("Stone").GetComponent<ItemDrop>(),
				m_amount = 80,
				m_extraAmountOnlyOneIngredient = 0,
				m_amountPerLevel = 1,
				m_recover = true
			}
		};
		CrystalCollector collector = Plugin._crystalCollector.GetComponent<CrystalCollector>();
		collector.m_name = "$bcc_crystal_collector";
		collector.m_output = Utils.FindChild(Plugin._crystalCollector.transform, "output");
		// Config values are read once here; instances take whatever the prefab held at this point.
		collector.m_secPerUnit = Plugin._secPerUnit.Value;
		collector.m_maxCrystal = Plugin._maxCrystal.Value;
		collector.m_CrystalItem = ObjectDB.instance.GetItemPrefab("Crystal").GetComponent<ItemDrop>();
		collector.m_outputEffect.m_effectPrefabs = new EffectList.EffectData[]
		{
			new EffectList.EffectData
			{
				m_prefab = zScene.GetPrefab("sfx_pickable_pick"),
				m_enabled = true,
				m_variant = -1
			},
			new EffectList.EffectData
			{
				m_prefab = zScene.GetPrefab("vfx_pickable_pick"),
				m_enabled = true,
				m_variant = -1
			}
		};
		// SetAnimation drives these three model variants together, skipping those not currently
		// active.
		collector.m_animators = new Animator[]
		{
			Utils.FindChild(Plugin._crystalCollector.transform, "CollectorHigh").GetComponent<Animator>(),
			Utils.FindChild(Plugin._crystalCollector.transform, "CollectorWorn").GetComponent<Animator>(),
			Utils.FindChild(Plugin._crystalCollector.transform, "CollectorBroken").GetComponent<Animator>()
		};
		// The four objects UpdateEffects toggles to show the working and fill states.
		collector.m_enabledObject = Utils.FindChild(Plugin._crystalCollector.transform, "_enabled").gameObject;
		collector.m_notEmpty = Utils.FindChild(Plugin._crystalCollector.transform, "_notEmpty").gameObject;
		collector.m_halfEmpty = Utils.FindChild(Plugin._crystalCollector.transform, "_halfEmpty").gameObject;
		collector.m_full = Utils.FindChild(Plugin._crystalCollector.transform, "_full").gameObject;
		// Production is allowed in either of these two biomes.
		collector.m_biome = Heightmap.Biome.Mountain | Heightmap.Biome.DeepNorth;
		Helper.AddClonedObject(zScene, Plugin._crystalCollector, true);
	}
}
