using BepInEx;
using UnityEngine;

namespace CrystalCollector.Functions;

public static class RegisterEffects
{
	public static void Init(ZNetScene zScene)
	{
		// Each bundle effect is added to the scene so it can be found by name, like the built-in
		// sfx and vfx prefabs used elsewhere.
		GameObject gameObject = Plugin._crystalBundle.LoadAsset<GameObject>("bcc_sfx_build_hammer_wood");
		Helper.AddClonedObject(zScene, gameObject, true);
		GameObject gameObject2 = Plugin._crystalBundle.LoadAsset<GameObject>("bcc_sfx_rock_hit");
		Helper.AddClonedObject(zScene, gameObject2, true);
		GameObject gameObject3 = Plugin._crystalBundle.LoadAsset<GameObject>("bcc_sfx_wood_destroyed");
		Helper.AddClonedObject(zScene, gameObject3, true);
		GameObject gameObject4 = Plugin._crystalBundle.LoadAsset<GameObject>("bcc_vfx_Place_spinningwheel");
		Helper.AddClonedObject(zScene, gameObject4, true);
		GameObject gameObject5 = Plugin._crystalBundle.LoadAsset<GameObject>("bcc_vfx_SawDust");
		Helper.AddClonedObject(zScene, gameObject5, true);
	}
}
