/*
 * Adds a prefab to the scene's list and its name-hash table; when that hash is taken, the old
 * prefab stays unless overwrite is true, and is then replaced in both.
 */
using UnityEngine;

namespace CrystalCollector.Functions;

public static class Helper
{
	public static void AddClonedObject(ZNetScene zScene, GameObject gameObject, bool overwrite)
	{
		int hash = gameObject.name.GetStableHashCode();
		if (zScene.m_namedPrefabs.TryGetValue(hash, out GameObject existing))
		{
			if (!overwrite)
			{
				return;
			}
			zScene.m_prefabs.Remove(existing);
		}
		zScene.m_prefabs.Add(gameObject);
		zScene.m_namedPrefabs[hash] = gameObject;
	}
}
