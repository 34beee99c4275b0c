using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Realtek live view: asks the drone for its frames by UDP and shows the newest one on its
/// RawImage, with the frames per second in fpsText and the delay in delayText. Each datagram from
/// the drone is a frame: 8 bytes of the drone's clock when it sent it (milliseconds since 1970,
/// big-endian), then the JPEG. The request is repeated every second; the drone streams to the
/// asker while it hears it.
/// </summary>
public class RealtekRTPlayControl : MonoBehaviour
{
    const int VIDEO_PORT = 3335;
    public Text fpsText;
    public Text delayText;

    private RawImage rawImage;
    private Texture2D texture;
    private UdpClient client;
    private readonly object frameLock = new object();
    private byte[] newestFrame;
    private long newestStamp;
    private bool frameChanged;
    private int frames;
    private float fpsSince;
    private float askedAt = -1;

    void Awake()
    {
        rawImage = GetComponent<RawImage>();
        texture = new Texture2D(2, 2);
    }

    void OnEnable()
    {
        StartRTPlay();
    }

    void OnDisable()
    {
        StopRTPlay();
    }

    /// <summary>
    /// Opens the stream again on a new socket.
    /// </summary>
    public void StartRTPlay()
    {
        StopRTPlay();
        UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Any, 0));
        client = udp;
        new Thread(() => Receive(udp)) { IsBackground = true }.Start();
        askedAt = -1;
        fpsSince = Time.realtimeSinceStartup;
    }

    private void StopRTPlay()
    {
        if (client != null)
        {
            client.Close();
            client = null;
        }
    }

    /// <summary>
    /// The newest frame's JPEG, or null before the first frame.
    /// </summary>
    public byte[] GetNewestFrame()
    {
        lock (frameLock)
        {
            return newestFrame;
        }
    }

    private void Receive(UdpClient udp)
    {
        IPEndPoint from = null;
        while (true)
        {
            byte[] data;
            try
            {
                data = udp.Receive(ref from);
            }
            catch (Exception)
            {
                return;
            }
            if (data.Length <= 8)
            {
                continue;
            }
            long stamp = 0;
            for (int i = 0; i < 8; i++)
            {
                stamp = (stamp << 8) | data[i];
            }
            byte[] jpeg = new byte[data.Length - 8];
            Buffer.BlockCopy(data, 8, jpeg, 0, jpeg.Length);
            lock (frameLock)
            {
                newestFrame = jpeg;
                newestStamp = stamp;
                frameChanged = true;
                frames++;
            }
        }
    }

    void Update()
    {
        float now = Time.realtimeSinceStartup;
        if (client != null && (askedAt < 0 || now - askedAt >= 1))
        {
            askedAt = now;
            try
            {
                client.Send(new byte[] { 1 }, 1, App.DRONE_HOST, VIDEO_PORT);
            }
            catch (SocketException e)
            {
                Debug.Log("Realtek stream request: " + e.Message);
            }
        }
        byte[] jpeg = null;
        long stamp = 0;
        lock (frameLock)
        {
            if (frameChanged)
            {
                frameChanged = false;
                jpeg = newestFrame;
                stamp = newestStamp;
            }
        }
        if (jpeg != null && texture.LoadImage(jpeg))
        {
            rawImage.texture = texture;
            long delay = DateTimeOffset.Now.ToUnixTimeMilliseconds() - stamp;
            delayText.text = "Delay: " + delay + "ms";
        }
        if (now - fpsSince >= 1)
        {
            int count;
            lock (frameLock)
            {
                count = frames;
                frames = 0;
            }
            fpsText.text = "FPS: " + Mathf.RoundToInt(count / (now - fpsSince));
            fpsSince = now;
        }
    }
}
