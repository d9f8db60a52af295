/*
 * Loads a prefab from a Resources path without instantiating it; a missing path gives null.
 */
using UnityEngine;

public static class GameObjectUtils
{
    public static GameObject LoadPrefab(string path)
    {
        return Resources.Load<GameObject>(path);
    }
}
