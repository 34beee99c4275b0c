/*
 * Runs a line-based TCP command link to the JieLi drone, and saves photos and MJPEG AVI videos
 * from the live frames the live view passes in. CreateClient starts a thread that connects, reads
 * tab-separated lines and posts each step to a queue. Update drains that queue on the main thread,
 * so the handlers and events run there. Each post carries the generation its client was made in,
 * and CloseClient advances the generation, so late lines and errors from a replaced or closed link
 * are dropped. Recording writes a blank header, then frame chunks, then an index; StopNoCardRecord
 * writes the real header over the blank one.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using Phone;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The JieLi drone: its command link, its TF card and the phone-side photo and video taken from
/// its live stream. One instance, made by the device prefab and kept across scenes.
/// </summary>
public class JLRemoteDevice : MonoBehaviour
{
    // The command link's TCP port on the drone.
    const int PORT = 3333;

    /// <summary>
    /// Set by each Awake. OnDestroy clears it only if it still points to this object, so destroying
    /// an older copy does not null a newer one.
    /// </summary>
    private static JLRemoteDevice instance;

    /// <summary>
    /// Static, so it outlives the object. Handle sets it from the connection answer, and
    /// CloseClient clears it.
    /// </summary>
    public static bool isVerified;

    public bool isConnected;
    /// <summary>
    /// Sent as an argument of the stream-open request.
    /// </summary>
    public int frameRate;
    public string sdCardState = string.Empty;
    public string sdCardRecordState = string.Empty;

    public UnityEvent onConnect = new UnityEvent();
    public UnityEvent<string> onError = new UnityEvent<string>();
    public UnityEvent<JLMessage> onReceive = new UnityEvent<JLMessage>();
    public UnityEvent onTakePhoto = new UnityEvent();
    public UnityEvent<bool> onVerifyDevcie = new UnityEvent<bool>();

    TcpClient client;
    StreamWriter writer;
    // Counts the clients made; what an older client reports is dropped.
    int generation;
    /// <summary>
    /// Filled by the link's thread and emptied by Update.
    /// </summary>
    readonly ConcurrentQueue<Action> events = new ConcurrentQueue<Action>();
    /// <summary>
    /// One FIFO of callbacks per message name, so two open requests of the same name get answers in
    /// the order they were sent. CloseClient clears it, so callbacks from a closed link never run.
    /// </summary>
    readonly Dictionary<string, Queue<Action<JLMessage>>> waiting = new Dictionary<string, Queue<Action<JLMessage>>>();

    byte[] lastFrame;
    FileStream recordFile;
    /// <summary>
    /// In-memory idx1 entries of 16 bytes each: id, flags, offset, size.
    /// </summary>
    MemoryStream recordIndex;
    int recordFrames;
    float recordStart;

    public static JLRemoteDevice GetInstance()
    {
        return instance;
    }

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    // What the link's thread reported, handed on here on the main thread.
    void Update()
    {
        Action action;
        while (events.TryDequeue(out action))
        {
            try
            {
                // Each action is caught on its own, so a throwing listener does not stop the rest
                // of this frame's events.
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    void OnDestroy()
    {
        // The link is closed first; then a recording still in progress gets its header written and
        // its file closed.
        CloseClient();
        StopNoCardRecord();
        if (instance == this)
        {
            instance = null;
        }
    }

    public void CreateClient()
    {
        // Closing first advances the generation. The gen captured below then matches only this
        // client.
        CloseClient();
        TcpClient tcp = new TcpClient();
        client = tcp;
        int gen = generation;
        Looper.RunInNewThread(() =>
        {
            try
            {
                tcp.Connect(App.DRONE_HOST, PORT);
                NetworkStream stream = tcp.GetStream();
                // No byte-order mark, with "\n" line ends and AutoFlush, so each request line goes
                // out as soon as it is written.
                StreamWriter w = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
                Post(gen, () =>
                {
                    // The writer is published only on the main thread. Until then Request sends
                    // nothing, so the connection request is the first line sent.
                    writer = w;
                    isConnected = true;
                    Request(JLCommon.CMD_APP_REQUEST_CONNECTION, null);
                    onConnect.Invoke();
                });
                StreamReader reader = new StreamReader(stream, Encoding.UTF8);
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // For example, "CMD_SDCARD_STATE\tARGS_SDCARD_ONLINE\tARGS_IN_RECORDING" gives
                    // the name CMD_SDCARD_STATE and two arguments.
                    string[] parts = line.Split('\t');
                    JLMessage msg = new JLMessage { name = parts[0], args = parts.Skip(1).ToArray() };
                    Post(gen, () => Handle(msg));
                }
                Post(gen, () => Lost("the drone closed the link"));
            }
            catch (Exception e)
            {
                // Closing the socket in CloseClient makes the blocked read throw here. By then the
                // generation has moved on, so the Lost is dropped.
                Post(gen, () => Lost(e.Message));
            }
        });
    }

    public void CloseClient()
    {
        // Advanced before anything else, so every event already queued for the old client fails
        // the check in Post.
        generation++;
        if (client != null)
        {
            client.Close();
        }
        client = null;
        writer = null;
        isConnected = false;
        isVerified = false;
        waiting.Clear();
    }

    /// <summary>
    /// Destroying the object later runs OnDestroy, which also ends any recording.
    /// </summary>
    public void Destroy()
    {
        CloseClient();
        Destroy(gameObject);
    }

    void Post(int gen, Action action)
    {
        events.Enqueue(() =>
        {
            // The generation is compared when the action runs, not when it is queued. A link
            // closed after queueing still loses its events.
            if (gen == generation)
            {
                action();
            }
        });
    }

    void Lost(string error)
    {
        CloseClient();
        onError.Invoke(error);
    }

    void Handle(JLMessage msg)
    {
        // Empty when the message has no arguments.
        string answer = msg.args.Length > 0 ? msg.args[0] : string.Empty;
        if (msg.name == JLCommon.CMD_APP_REQUEST_CONNECTION)
        {
            isVerified = answer == JLCommon.ARGS_ACCEPTED;
            // A device held by another phone is told through onReceive, where the screens show
            // their dialog; a failed verification would quit before it.
            if (answer != JLCommon.ARGS_DEVICE_HAS_TAKEN)
            {
                // Any answer other than ARGS_ACCEPTED reports false here, except
                // ARGS_DEVICE_HAS_TAKEN.
                onVerifyDevcie.Invoke(isVerified);
            }
        }
        else if (msg.name == JLCommon.CMD_SDCARD_STATE)
        {
            sdCardState = answer;
            if (msg.args.Length > 1)
            {
                sdCardRecordState = msg.args[1];
            }
        }
        else if (msg.name == JLCommon.CMD_SDCARD_START_RECORD && answer == JLCommon.ARGS_START_RECORD_SUCCESS)
        {
            sdCardRecordState = JLCommon.ARGS_IN_RECORDING;
        }
        else if (msg.name == JLCommon.CMD_SDCARD_STOP_RECORD && answer == JLCommon.ARGS_STOP_RECORD_SUCCESS)
        {
            sdCardRecordState = JLCommon.ARGS_NOT_RECORDING;
        }
        Queue<Action<JLMessage>> callbacks;
        // The oldest waiting callback sees the answer before onReceive does. A message with no
        // callback waiting still reaches onReceive.
        if (waiting.TryGetValue(msg.name, out callbacks) && callbacks.Count > 0)
        {
            callbacks.Dequeue()(msg);
        }
        onReceive.Invoke(msg);
    }

    // Sends a request; the callback gets the device's answer, the next message of the same name.
    // Without a link nothing is sent and nothing answers.
    internal void Request(string name, Action<JLMessage> callback, params string[] args)
    {
        if (writer == null)
        {
            return;
        }
        if (callback != null)
        {
            if (!waiting.ContainsKey(name))
            {
                waiting[name] = new Queue<Action<JLMessage>>();
            }
            waiting[name].Enqueue(callback);
        }
        try
        {
            // For example, Request(CMD_RT_STREAM_OPEN, cb, "ARGS_RT_STREAM_720P", "0", "5000")
            // writes "CMD_RT_STREAM_OPEN\tARGS_RT_STREAM_720P\t0\t5000\n".
            writer.WriteLine(string.Join("\t", new[] { name }.Concat(args)));
        }
        catch (IOException e)
        {
            // The link's thread reports the loss.
            Debug.Log("JieLi link write failed: " + e.Message);
        }
    }

    public void GetSDCardState(Action<JLMessage> callback)
    {
        Request(JLCommon.CMD_SDCARD_STATE, callback);
    }

    public void SDCardTakePhoto(Action<JLMessage> callback)
    {
        Request(JLCommon.CMD_SDCARD_TAKE_PHOTO, callback);
    }

    public void SDCardStartRecord(Action<JLMessage> callback)
    {
        Request(JLCommon.CMD_SDCARD_START_RECORD, callback);
    }

    public void SDCardStopRecord(Action<JLMessage> callback)
    {
        Request(JLCommon.CMD_SDCARD_STOP_RECORD, callback);
    }

    // A live frame (JPEG) from the view: the newest is kept for photos, each is recorded.
    internal void OnFrame(byte[] jpeg)
    {
        lastFrame = jpeg;
        if (recordFile != null)
        {
            // idx1 offsets count from the "movi" id, which sits at AVI_HEADER - 4 = 220. So the
            // first frame's chunk, at position 224, gets offset 4.
            long offset = recordFile.Position - AVI_HEADER + 4;
            WriteChunk(recordFile, "00dc", jpeg);
            BinaryWriter index = new BinaryWriter(recordIndex);
            index.Write(Encoding.ASCII.GetBytes("00dc"));
            // 0x10 marks each frame as a key frame.
            index.Write(0x10);
            index.Write((int)offset);
            index.Write(jpeg.Length);
            recordFrames++;
        }
    }

    public void TakePhoto()
    {
        if (lastFrame == null)
        {
            Debug.Log("TakePhoto: no live frame yet");
            return;
        }
        File.WriteAllBytes(Path.Combine(GetMediaPath(), DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".jpg"), lastFrame);
        onTakePhoto.Invoke();
    }

    // Records the live frames into an MJPEG AVI in the media folder.
    public void StartNoCardRecord()
    {
        // Reserves the header's 224 bytes as zeros; StopNoCardRecord writes over them.
        recordFile = File.Create(Path.Combine(GetMediaPath(), DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".avi"));
        recordFile.Write(new byte[AVI_HEADER], 0, AVI_HEADER);
        recordIndex = new MemoryStream();
        recordFrames = 0;
        recordStart = Time.time;
    }

    public void StopNoCardRecord()
    {
        if (recordFile == null)
        {
            return;
        }
        // Counts from the "movi" id to the end of the frames. For example, one 1000-byte frame is
        // a 1008-byte chunk: the position becomes 1232 and moviSize becomes 1012.
        int moviSize = (int)recordFile.Position - AVI_HEADER + 4;
        // The index follows the movi list and is not counted in moviSize.
        WriteChunk(recordFile, "idx1", recordIndex.ToArray());
        Texture2D frame = new Texture2D(1, 1);
        // The frame size in the header is read by decoding the newest frame.
        frame.LoadImage(lastFrame);
        byte[] header = AviHeader(recordFrames, GetRecordingTime(), frame.width, frame.height, moviSize, (int)recordFile.Length);
        // The real header replaces the zeros, using the final file length that includes idx1.
        recordFile.Position = 0;
        recordFile.Write(header, 0, header.Length);
        Debug.Log("recorded " + recordFile.Name + ": " + recordFrames + " frames");
        string name = Path.GetFileName(recordFile.Name);
        recordFile.Close();
        // The newest frame is the video's thumbnail in the preview folder the media browser reads.
        if (lastFrame != null)
        {
            string preview = Directory.CreateDirectory(Path.Combine(GetMediaPath(), "preview")).FullName;
            File.WriteAllBytes(Path.Combine(preview, name + ".jpg"), lastFrame);
        }
        recordFile = null;
    }

    public bool IsRecording
    {
        get { return recordFile != null; }
    }

    public float GetRecordingTime()
    {
        return recordFile != null ? Time.time - recordStart : 0;
    }

    // The folder the media browser reads.
    public string GetMediaPath()
    {
        string path = Path.Combine(PhoneNative.GetStorageDirectory(), Application.productName, Application.productName + "Record");
        Directory.CreateDirectory(path);
        return path;
    }

    // Bytes of an AVI before its first frame: RIFF, hdrl (avih, strl with strh and strf), movi.
    const int AVI_HEADER = 224;

    /// <summary>
    /// Writes the id, a 4-byte little-endian length and the data, plus one pad byte for an odd
    /// length that the length field does not count. A 1001-byte frame takes 1010 bytes.
    /// </summary>
    static void WriteChunk(Stream s, string id, byte[] data)
    {
        BinaryWriter w = new BinaryWriter(s);
        w.Write(Encoding.ASCII.GetBytes(id));
        w.Write(data.Length);
        w.Write(data);
        if (data.Length % 2 == 1)
        {
            w.Write((byte)0);
        }
    }

    static byte[] AviHeader(int frames, float seconds, int width, int height, int moviSize, int fileSize)
    {
        // With a scale of 1000, 300 frames in 10 s give a rate of 30000, which is 30 fps.
        int rate = seconds > 0 ? (int)(frames * 1000 / seconds) : 0;
        MemoryStream m = new MemoryStream();
        BinaryWriter w = new BinaryWriter(m);
        Action<string> id = s => w.Write(Encoding.ASCII.GetBytes(s));
        // The RIFF size leaves out its own id and size field, hence the 8.
        id("RIFF"); w.Write(fileSize - 8); id("AVI ");
        // 192 = "hdrl" (4) + avih (8+56) + strl list (8+116).
        id("LIST"); w.Write(192); id("hdrl");
        id("avih"); w.Write(56);
        // Microseconds per frame (33333 for 300 frames in 10 s), then two zeros, then 0x10, which
        // marks that an index is present.
        w.Write(frames > 0 ? (int)(seconds * 1000000 / frames) : 0); w.Write(0); w.Write(0); w.Write(0x10);
        w.Write(frames); w.Write(0); w.Write(1); w.Write(0); w.Write(width); w.Write(height);
        w.Write(new byte[16]);
        // 116 = "strl" (4) + strh (8+56) + strf (8+40).
        id("LIST"); w.Write(116); id("strl");
        id("strh"); w.Write(56); id("vids"); id("MJPG");
        w.Write(0); w.Write(0); w.Write(0); w.Write(1000); w.Write(rate); w.Write(0); w.Write(frames);
        // A quality of -1 means the default.
        w.Write(0); w.Write(-1); w.Write(0);
        w.Write((short)0); w.Write((short)0); w.Write((short)width); w.Write((short)height);
        // strf is a 40-byte bitmap header: planes 1, 24 bits, MJPG compression, image size
        // width*height*3, then 16 zero bytes.
        id("strf"); w.Write(40); w.Write(40); w.Write(width); w.Write(height); w.Write((short)1); w.Write((short)24);
        id("MJPG"); w.Write(width * height * 3); w.Write(new byte[16]);
        // 12 + 200 + 12 = 224 bytes, which equals AVI_HEADER; the first frame chunk starts right
        // after.
        id("LIST"); w.Write(moviSize); id("movi");
        return m.ToArray();
    }
}
