/*
 * Static helpers for creating objects. One makes an empty GameObject carrying a new component.
 * Others instantiate a prefab, given directly or loaded from Resources by path, either under an
 * anchor at a local position or at a world position. Results are the GameObject or a component
 * fetched from it.
 */
using UnityEngine;

public static class CreationHelper
{
    public static T SpawnScriptInstance<T>(Transform anchor) where T : Component
    {
        // The object is named after the type's full name and parented to anchor before the
        // component is added.
        return new GameObject(typeof(T).ToString()) { transform = { parent = anchor } }.AddComponent<T>();
    }

    public static GameObject SpawnLocal(UnityEngine.Object prefab, Transform anchor, Vector3 pos = default(Vector3))
    {
        // The cast yields null when prefab is not a GameObject.
        GameObject gameObject = UnityEngine.Object.Instantiate(prefab) as GameObject;
        if (anchor != null)
        {
            gameObject.transform.parent = anchor;
        }

        // Set after parenting so the position is relative to anchor; with no anchor it is a world
        // position.
        gameObject.transform.localPosition = pos;
        return gameObject;
    }

    public static GameObject SpawnLocal(string prefabPath, Transform anchor, Vector3 pos = default(Vector3))
    {
        return SpawnLocal(Resources.Load(prefabPath), anchor, pos);
    }

    public static T SpawnLocal<T>(UnityEngine.Object prefab, Transform anchor, Vector3 pos = default(Vector3)) where T : Component
    {
        // GetComponent returns null when the prefab lacks that component.
        return SpawnLocal(prefab, anchor, pos).GetComponent<T>();
    }

    public static T SpawnLocal<T>(string prefabPath, Transform anchor, Vector3 pos = default(Vector3)) where T : Component
    {
        return SpawnLocal(prefabPath, anchor, pos).GetComponent<T>();
    }

    public static T Spawn<T>(string prefabPath, Vector3 pos = default(Vector3)) where T : Component
    {
        return Spawn<T>(Resources.Load(prefabPath), pos);
    }

    public static T Spawn<T>(UnityEngine.Object prefab, Vector3 pos = default(Vector3)) where T : Component
    {
        GameObject gameObject = UnityEngine.Object.Instantiate(prefab) as GameObject;
        gameObject.transform.position = pos;
        return gameObject.GetComponent<T>();
    }
}
