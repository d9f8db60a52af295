/*
 * Reuses prefab instances. SpawnObject pops a released instance of the prefab if one is left;
 * otherwise it instantiates a new one and records which prefab it came from. ReleaseObject
 * deactivates an instance and stacks it under that prefab. Reused instances come back still
 * inactive, so callers must activate them.
 */
using System.Collections.Generic;
using UnityEngine;

public static class PoolManager
{
    private static Dictionary<GameObject, Stack<GameObject>> releasedObjects = new Dictionary<GameObject, Stack<GameObject>>();
    private static Dictionary<GameObject, GameObject> prefabOfObject = new Dictionary<GameObject, GameObject>();

    public static GameObject SpawnObject(GameObject prefab)
    {
        Stack<GameObject> released;
        if (releasedObjects.TryGetValue(prefab, out released))
        {
            while (released.Count > 0)
            {
                GameObject pooled = released.Pop();
                // Under Unity's overloaded ==, an instance destroyed while in the stack is null,
                // so it is discarded and the next one is tried.
                if (pooled != null)
                {
                    return pooled;
                }
            }
        }
        GameObject obj = Object.Instantiate(prefab);
        prefabOfObject[obj] = prefab;
        return obj;
    }

    public static void ReleaseObject(GameObject obj)
    {
        obj.SetActive(false);
        GameObject prefab;
        // An object not created by SpawnObject is only deactivated, never pooled.
        if (!prefabOfObject.TryGetValue(obj, out prefab))
        {
            return;
        }
        if (!releasedObjects.ContainsKey(prefab))
        {
            releasedObjects.Add(prefab, new Stack<GameObject>());
        }
        releasedObjects[prefab].Push(obj);
    }
}
