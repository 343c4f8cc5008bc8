/*
 * Reuses instances of one prefab kept under this object. GetObject returns the first inactive one
 * it made, or a new inactive one that it adds to the pool. The object comes back inactive, so the
 * caller must activate it, or the next GetObject returns the same one.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 小对象池：只回收/取出自己生成的物体，回收时不改父物体
/// </summary>
public class SmallPool : MonoBehaviour
{
    public GameObject prefab;
    private List<GameObject> pool = new List<GameObject>();

    public GameObject GetObject()
    {
        for (int i = 0; i < pool.Count; i++)
        {
            if (!pool[i].activeSelf)
            {
                return pool[i];
            }
        }
        GameObject go = Instantiate(prefab, transform);
        go.SetActive(false);
        pool.Add(go);
        return go;
    }

    public void RecycleObject(GameObject go)
    {
        // Deactivating is all it takes for GetObject to hand the object out again.
        go.SetActive(false);
    }
}
