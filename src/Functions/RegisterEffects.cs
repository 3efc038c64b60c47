/*
 * Loads five sound and visual effect prefabs from the plugin's asset bundle by name and registers
 * clones with the scene. This lets them be found through the scene's prefab lookup like the game's
 * own effects.
 */
using BepInEx;
using UnityEngine;

namespace CrystalCollector.Functions;

public static class RegisterEffects
{
	public static void Init(ZNetScene zScene)
	{
		Helper.AddClonedObject(zScene, Plugin._crystalBundle.LoadAsset<GameObject>("bcc_sfx_build_hammer_wood"), true);
		Helper.AddClonedObject(zScene, Plugin._crystalBundle.LoadAsset<GameObject>("bcc_sfx_rock_hit"), true);
		Helper.AddClonedObject(zScene, Plugin._crystalBundle.LoadAsset<GameObject>("bcc_sfx_wood_destroyed"), true);
		Helper.AddClonedObject(zScene, Plugin._crystalBundle.LoadAsset<GameObject>("bcc_vfx_Place_spinningwheel"), true);
		Helper.AddClonedObject(zScene, Plugin._crystalBundle.LoadAsset<GameObject>("bcc_vfx_SawDust"), true);
	}
}
