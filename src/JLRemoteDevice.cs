using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The JieLi drone: its command link, its TF card and the phone-side photo and video taken from
/// its live stream. One instance, made by the device prefab and kept across scenes.
/// </summary>
public class JLRemoteDevice : MonoBehaviour
{
    private static JLRemoteDevice instance;

    public static bool isVerified;

    public bool isConnected;
    public int frameRate;
    public string sdCardState;
    public string sdCardRecordState;

    public UnityEvent onConnect = new UnityEvent();
    public UnityEvent<string> onError = new UnityEvent<string>();
    public UnityEvent<JLMessage> onReceive = new UnityEvent<JLMessage>();
    public UnityEvent onTakePhoto = new UnityEvent();
    public UnityEvent<bool> onVerifyDevcie = new UnityEvent<bool>();

    public static JLRemoteDevice GetInstance()
    {
        return instance;
    }

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void CreateClient()
    {
    }

    public void CloseClient()
    {
    }

    public void Destroy()
    {
        CloseClient();
        Destroy(gameObject);
    }

    public void GetSDCardState(Action<JLMessage> callback)
    {
    }

    public void SDCardTakePhoto(Action<JLMessage> callback)
    {
    }

    public void SDCardStartRecord(Action<JLMessage> callback)
    {
    }

    public void SDCardStopRecord(Action<JLMessage> callback)
    {
    }

    public void TakePhoto()
    {
    }

    public void StartNoCardRecord()
    {
    }

    public void StopNoCardRecord()
    {
    }

    public bool IsRecording
    {
        get { return false; }
    }

    public float GetRecordingTime()
    {
        return 0;
    }

    public string GetMediaPath()
    {
        return null;
    }
}
