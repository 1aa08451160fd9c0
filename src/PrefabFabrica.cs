using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools copies of prefabs: Get reuses a released copy of the same prefab before making a new
/// one. Copies destroyed with their scene are skipped; ClearPool forgets them all.
/// </summary>
public static class PrefabFabrica
{
    private static readonly Dictionary<GameObject, Stack<GameObject>> _pool = new Dictionary<GameObject, Stack<GameObject>>();

    public static T Get<T>(GameObject prefab) where T : Component
    {
        Stack<GameObject> released;
        if (_pool.TryGetValue(prefab, out released))
        {
            while (released.Count > 0)
            {
                GameObject copy = released.Pop();
                if (copy != null)
                {
                    copy.SetActive(true);
                    return copy.GetComponent<T>();
                }
            }
        }
        return Object.Instantiate(prefab).GetComponent<T>();
    }

    public static void Release(Component obj, GameObject prefab)
    {
        Stack<GameObject> released;
        if (!_pool.TryGetValue(prefab, out released))
        {
            released = new Stack<GameObject>();
            _pool.Add(prefab, released);
        }
        released.Push(obj.gameObject);
    }

    public static void ClearPool()
    {
        _pool.Clear();
    }
}
