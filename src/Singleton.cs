using UnityEngine;

/// <summary>A component reached through the static Instance, set when it wakes.</summary>
public class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
    public static T Instance;

    protected virtual void Awake()
    {
        Instance = (T)this;
    }
}
