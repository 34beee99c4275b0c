using System;
using UnityEngine;

/// <summary>
/// The Realtek drone, reached over HTTP. One instance, made by the Realtek device prefab.
/// </summary>
public class RealtekRemoteDevice : MonoBehaviour
{
    private static RealtekRemoteDevice instance;

    public static RealtekRemoteDevice GetInstance()
    {
        return instance;
    }

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void Destroy()
    {
        Destroy(gameObject);
    }

    public string GetMediaPath()
    {
        return null;
    }

    public void SetTime(Action<string, string> callback)
    {
    }
}
