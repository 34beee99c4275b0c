// Part of the drone stand-in (see Program.cs): stands in for the drone's data link, UDP on
// Drone.Host port 6666. It prints every SYSAREN control packet it gets, decoded, keeps them for
// tests, and on the typed line `status FLAGS CMD [SEQ]` (numbers, 0x.. for hex) sends the last
// sender a status frame: 0x66, FLAGS, CMD and SEQ, by default a sequence byte that counts up from 1,
// one per frame (a given SEQ repeats a frame).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public static class DataLink
{
    public const int PORT = 6666;
    static readonly string[] FlagNames = { "TAKE_OFF", "LAND", "STOP", "TURN_OUT", "NO_HEAD", "RETURN_BACK", "TURN_OUT2", "CORRECTION" };

    static UdpClient socket;
    static IPEndPoint app;
    static byte sequence;
    // Every control packet received, as sent (HEAD AIL ELE THR RUDD FLAG CLOUDROT isON sum END).
    public static readonly List<byte[]> Packets = new List<byte[]>();

    public static void Start()
    {
        socket = new UdpClient(new IPEndPoint(IPAddress.Parse(Drone.Host), PORT));
        new Thread(Listen) { IsBackground = true }.Start();
    }

    static void Listen()
    {
        while (true)
        {
            IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
            byte[] p;
            try
            {
                p = socket.Receive(ref from);
            }
            catch (SocketException)
            {
                continue;
            }
            lock (Packets)
            {
                app = from;
                Packets.Add(p);
            }
            Console.WriteLine("drone: " + Decode(p));
        }
    }

    public static string Decode(byte[] p)
    {
        if (p.Length != 10)
        {
            return "data " + BitConverter.ToString(p).Replace('-', ' ');
        }
        byte sum = 0;
        for (int i = 1; i < 8; i++)
        {
            sum ^= p[i];
        }
        var flags = new List<string>();
        for (int bit = 0; bit < 8; bit++)
        {
            if ((p[5] & (1 << bit)) != 0)
            {
                flags.Add(FlagNames[bit]);
            }
        }
        return string.Format("packet AIL {0} ELE {1} THR {2} RUDD {3} FLAG {4} CLOUDROT {5} isON {6}{7}",
            p[1], p[2], p[3], p[4], flags.Count == 0 ? "-" : string.Join(",", flags), p[6], p[7],
            sum == p[8] ? "" : " BAD CHECKSUM");
    }

    // The last control packet, or null before any.
    public static byte[] Last
    {
        get { lock (Packets) return Packets.Count == 0 ? null : Packets[Packets.Count - 1]; }
    }

    // Sends a status frame to the app that sent the last packet; false when none has.
    public static bool Status(byte flags, byte command, int seq = -1)
    {
        IPEndPoint to;
        byte[] frame;
        lock (Packets)
        {
            to = app;
            if (to == null)
            {
                return false;
            }
            frame = new byte[] { 0x66, flags, command, seq < 0 ? ++sequence : (byte)seq };
        }
        socket.Send(frame, frame.Length, to);
        Console.WriteLine("drone: status " + BitConverter.ToString(frame).Replace('-', ' '));
        return true;
    }

    // Handles a typed command; false when it is not this link's.
    public static bool Command(string[] words)
    {
        if (words[0] != "status")
        {
            return false;
        }
        byte flags, command, seq = 0;
        if (words.Length < 3 || words.Length > 4 || !Number(words[1], out flags) || !Number(words[2], out command)
            || (words.Length == 4 && !Number(words[3], out seq)) || !Status(flags, command, words.Length == 4 ? seq : -1))
        {
            Console.WriteLine("drone: status FLAGS CMD [SEQ], once the app has sent a packet");
        }
        return true;
    }

    static bool Number(string text, out byte value)
    {
        return text.StartsWith("0x") ? byte.TryParse(text.Substring(2), NumberStyles.HexNumber, null, out value) : byte.TryParse(text, out value);
    }
}
