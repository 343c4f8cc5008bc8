/*
 * Finds a named child transform and returns its component of type T.
 */
using UnityEngine;
using UniRx;

public static class MonoExtension
{
    public static T FindGet<T>(this Transform transform, string name)
    {
        return transform.Find(name).GetComponent<T>();
    }
}
