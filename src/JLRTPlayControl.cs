using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The JieLi live view: asks the drone for its stream and shows the newest frame.
/// </summary>
public class JLRTPlayControl : MonoBehaviour
{
    public Text fpsText;
    public UnityEvent onRTStreamOpened = new UnityEvent();

    public string SizeMode { get; set; } = JLCommon.ARGS_RT_STREAM_720P;

    bool isReverse, isVR, opened, supportHD;
    UdpClient udp;
    readonly ConcurrentQueue<byte[]> frames = new ConcurrentQueue<byte[]>();
    Texture2D texture;
    RawImage[] eyes;
    int fpsFrames;
    float fpsStart;

    // Mirrors the picture.
    public bool reverse
    {
        get { return isReverse; }
        set
        {
            isReverse = value;
            Vector3 s = transform.localScale;
            transform.localScale = new Vector3(value ? -Mathf.Abs(s.x) : Mathf.Abs(s.x), s.y, s.z);
        }
    }

    // Shows the picture twice, side by side, for a VR headset.
    public bool VRMode
    {
        get { return isVR; }
        set
        {
            isVR = value;
            if (eyes == null)
            {
                eyes = new RawImage[2];
                for (int i = 0; i < 2; i++)
                {
                    GameObject eye = new GameObject(i == 0 ? "LeftEye" : "RightEye", typeof(RectTransform));
                    eye.transform.SetParent(transform, false);
                    RectTransform rect = eye.GetComponent<RectTransform>();
                    rect.anchorMin = new Vector2(i * 0.5f, 0);
                    rect.anchorMax = new Vector2(i * 0.5f + 0.5f, 1);
                    eyes[i] = eye.AddComponent<RawImage>();
                    eyes[i].texture = texture;
                }
            }
            GetComponent<RawImage>().enabled = !value;
            eyes[0].gameObject.SetActive(value);
            eyes[1].gameObject.SetActive(value);
        }
    }

    public bool IsRTStreamOpened
    {
        get { return opened; }
    }

    public bool IsSupportHD
    {
        get { return supportHD; }
    }

    // The stream starts as soon as the drone is connected.
    void Start()
    {
        JLRemoteDevice device = JLRemoteDevice.GetInstance();
        device.onConnect.AddListener(StartRTPlay);
        if (device.isConnected)
        {
            StartRTPlay();
        }
    }

    void OnDestroy()
    {
        if (JLRemoteDevice.GetInstance() != null)
        {
            JLRemoteDevice.GetInstance().onConnect.RemoveListener(StartRTPlay);
        }
        // A request still on its way is answered to no one: the controller went with this view.
        onRTStreamOpened.RemoveAllListeners();
        StopRTPlay();
    }

    // Asks the drone to send its frames to this view's UDP port, in SizeMode (1080 in the VGA
    // slot when JLBridge.Open1080 is on) and at the device's frameRate (0: the drone's own).
    public void StartRTPlay()
    {
        JLRemoteDevice device = JLRemoteDevice.GetInstance();
        if (udp == null)
        {
            UdpClient socket = new UdpClient(new IPEndPoint(IPAddress.Any, 0));
            udp = socket;
            Looper.RunInNewThread(() =>
            {
                IPEndPoint from = null;
                try
                {
                    while (true)
                    {
                        frames.Enqueue(socket.Receive(ref from));
                    }
                }
                catch (Exception)
                {
                    // closed by StopRTPlay
                }
            });
        }
        string size = JL.JLBridge.is1080 && SizeMode == JLCommon.ARGS_RT_STREAM_VGA ? JLCommon.ARGS_RT_STREAM_1080 : SizeMode;
        int port = ((IPEndPoint)udp.Client.LocalEndPoint).Port;
        device.Request(JLCommon.CMD_RT_STREAM_OPEN, msg =>
        {
            SizeMode = msg.args[0] == JLCommon.ARGS_RT_STREAM_720P ? JLCommon.ARGS_RT_STREAM_720P : JLCommon.ARGS_RT_STREAM_VGA;
            supportHD = msg.args[1] == JLCommon.ARGS_HD_SUPPORTED;
            opened = true;
            onRTStreamOpened.Invoke();
        }, size, device.frameRate.ToString(), port.ToString());
    }

    public void StopRTPlay()
    {
        if (udp == null)
        {
            return;
        }
        if (JLRemoteDevice.GetInstance() != null)
        {
            JLRemoteDevice.GetInstance().Request(JLCommon.CMD_RT_STREAM_CLOSE, null);
        }
        udp.Close();
        udp = null;
        opened = false;
    }

    // Asks again for a playing stream, in the SizeMode set since.
    public void UpdateChanged()
    {
        if (udp != null)
        {
            StartRTPlay();
        }
    }

    void Update()
    {
        byte[] frame, newest = null;
        JLRemoteDevice device = JLRemoteDevice.GetInstance();
        while (frames.TryDequeue(out frame))
        {
            newest = frame;
            fpsFrames++;
            // Frames still in flight when the device was destroyed are only shown.
            if (device != null)
            {
                device.OnFrame(frame);
            }
        }
        if (newest != null)
        {
            if (texture == null)
            {
                texture = new Texture2D(2, 2);
            }
            texture.LoadImage(newest);
            GetComponent<RawImage>().texture = texture;
            if (eyes != null)
            {
                eyes[0].texture = eyes[1].texture = texture;
            }
        }
        if (Time.realtimeSinceStartup - fpsStart >= 1)
        {
            fpsText.text = "FPS: " + fpsFrames;
            fpsFrames = 0;
            fpsStart = Time.realtimeSinceStartup;
        }
    }
}
