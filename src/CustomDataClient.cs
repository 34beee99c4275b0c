using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The data link to the drone: UDP to App.DRONE_HOST port 6666 from an ephemeral local port.
/// Send takes the bytes as space-separated hex text, one datagram a call, and sends nothing while
/// paused; each datagram from the drone reaches m_OnRecvEvent on the main thread.
/// </summary>
public class CustomDataClient : MonoBehaviour
{
    const int PORT = 6666;

    public bool pause;
    public UnityEvent<byte[]> m_OnRecvEvent = new UnityEvent<byte[]>();

    private UdpClient client;
    private ConcurrentQueue<byte[]> received = new ConcurrentQueue<byte[]>();

    /// <summary>
    /// Opens the link anew: a new local port, and a thread that queues what the drone sends.
    /// </summary>
    public void InitSocket()
    {
        CloseSocket();
        UdpClient udp = new UdpClient();
        udp.Connect(App.DRONE_HOST, PORT);
        client = udp;
        new Thread(() => Receive(udp)) { IsBackground = true }.Start();
    }

    public void Send(string hex)
    {
        if (pause || client == null)
        {
            return;
        }
        string[] parts = hex.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        byte[] bytes = new byte[parts.Length];
        for (int i = 0; i < parts.Length; i++)
        {
            bytes[i] = byte.Parse(parts[i], NumberStyles.HexNumber);
        }
        try
        {
            client.Send(bytes, bytes.Length);
        }
        catch (SocketException e)
        {
            // Nothing listens yet: the datagram is lost, as UDP loses it.
            Debug.Log("data link: " + e.Message);
        }
    }

    void Receive(UdpClient udp)
    {
        while (udp == client)
        {
            try
            {
                System.Net.IPEndPoint from = null;
                byte[] data = udp.Receive(ref from);
                if (data.Length == 0)
                {
                    // A read cut short by the socket's shutdown, no frame of the drone's: this link is over.
                    return;
                }
                received.Enqueue(data);
            }
            catch (SocketException e)
            {
                // An unreachable drone is reported on the socket; the link stays open.
                if (e.SocketErrorCode != SocketError.ConnectionRefused && e.SocketErrorCode != SocketError.ConnectionReset)
                {
                    return;
                }
            }
            catch (Exception)
            {
                // The socket was closed under the receive (a disposed UdpClient may also throw
                // NullReferenceException): this link is over.
                return;
            }
        }
    }

    void Update()
    {
        byte[] data;
        while (received.TryDequeue(out data))
        {
            m_OnRecvEvent.Invoke(data);
        }
    }

    void CloseSocket()
    {
        if (client != null)
        {
            client.Close();
            client = null;
        }
    }

    void OnDestroy()
    {
        CloseSocket();
    }
}
