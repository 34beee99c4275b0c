// The flight jobs on the five control screens, read off the control packets the drone stand-in
// gets (DataLink.Packets) and off the screen.
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FlightTests : IDisposable
{
    /// <summary>
    /// Byte offsets into a control packet, then the bits of its FLAG byte; several can be set at
    /// once, e.g. TAKE_OFF | LAND | STOP is 7.
    /// </summary>
    const int AIL = 1, ELE = 2, THR = 3, RUDD = 4, FLAG = 5, CLOUDROT = 6, ISON = 7;
    const int TAKE_OFF = 1, LAND = 2, STOP = 4, TURN_OUT = 8, NO_HEAD = 16, RETURN_BACK = 32, TURN_OUT2 = 64, CORRECTION = 128;
    const string Sydelia = "DortatraControlController", Jh = "jhControlController";

    public static TheoryData<string> Screens = new TheoryData<string> { "ControlController", Sydelia, "KDControlController", "QuadeTorControlController", Jh };

    // The screens whose controller has the gimbal bar (JL and Sydelia).
    static bool Gimbal(string screen)
    {
        // True for any other name, so ControlController, Sydelia and KD count as gimbal screens.
        return screen != "QuadeTorControlController" && screen != Jh;
    }

    /// <summary>
    /// xUnit calls this after each test; since the class has no constructor doing it, Start (when
    /// not again) and NoControlLayout call it first as well.
    /// </summary>
    public void Dispose()
    {
        PlayerPrefs.DeleteAll();
        App.isFYDNoControlDevice = false;
        SetStatic(typeof(FYDUIState), "instance", new FYDUIState());
        SYSAREN_Protocol.Instance.FLAG = 0;
        SYSAREN_Protocol.Instance.isON = true;
        foreach (Type t in new[] { typeof(JL_SYSAREN_Controller), typeof(Sydelia_SYSAREN_Controller), typeof(Helicopter_SYSAREN_Controller) })
        {
            SetStatic(t, "g_ISCLOUD", false);
            SetStatic(t, "g_ISREC", false);
        }
    }

    static void SetStatic(Type type, string name, object value)
    {
        // A type without the field is skipped silently rather than failing the reset.
        FieldInfo f = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Static);
        if (f != null)
        {
            f.SetValue(null, value);
        }
    }

    // Starts a screen with nothing saved, or (again) with what the last run saved, and waits for
    // its packets past JL's start-up burst.
    void Start(string screen, bool again = false)
    {
        EngineHost.PersistentDataPath = Path.Combine(TestHost.Root, "appdata");
        // again keeps PlayerPrefs and only drops the FYDUIState singleton, so what the last run
        // saved is left for the screen to read; otherwise everything is reset.
        if (again)
        {
            SetStatic(typeof(FYDUIState), "instance", null);
        }
        else
        {
            Dispose();
        }
        // Counts packets before loading, then steps up to 200 frames (10 s of engine time) until a
        // new one arrives; no assert follows, so a silent screen fails only on later checks.
        int n = Count;
        TestHost.Load("Control", "YD-1234", screen);
        for (int i = 0; i < 200 && Count == n; i++)
        {
            Run(0.05f);
        }
        Run(1.1f);
    }

    // Runs the engine, leaving the links' threads time to answer.
    static void Run(float seconds)
    {
        for (float t = 0; t < seconds - 1e-4f; t += 0.05f)
        {
            EngineHost.Step(0.05f);
            Thread.Sleep(5);
        }
    }

    static int Count
    {
        // Locked because the links' threads add to Packets while the test reads it.
        get { lock (DataLink.Packets) return DataLink.Packets.Count; }
    }

    // The last packet the drone got once the engine has run this long: the one the controller
    // holds, when it has reached the drone within a second.
    static byte[] Packet(float seconds = 0.1f)
    {
        Run(seconds);
        // data is the packet the controller holds now; this waits up to 50 × 20 ms = 1 s for the
        // drone's last packet to match it, and returns Last either way.
        byte[] held = SYSAREN_Protocol.Instance.data;
        for (int i = 0; i < 50 && !held.AsSpan().SequenceEqual(DataLink.Last); i++)
        {
            Thread.Sleep(20);
        }
        return DataLink.Last;
    }

    // Runs the engine until done, for three seconds at most.
    static void Until(Func<bool> done)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        // Measured on the wall clock, not engine time, so as many 0.05 s frames run as fit in 3 s.
        while (!done() && clock.ElapsedMilliseconds < 3000)
        {
            Run(0.05f);
        }
        Assert.True(done());
    }

    // Hidden controls send nothing; Sydelia's controller keeps sending, saying off.
    static void AssertStopped(string screen)
    {
        // The first Packet lets the drone catch up with the held packet before counting; then 0.3
        // s (6 frames) must add no packet, except on Sydelia, whose packet must read off.
        Packet();
        int n = Count;
        byte[] p = Packet(0.3f);
        if (screen == Sydelia)
        {
            Assert.Equal(0, p[ISON]);
        }
        else
        {
            Assert.Equal(n, Count);
        }
    }

    static void Stick(string name, float x, float y)
    {
        Program.Stick(TestHost.Find(name), x, y);
    }

    static Seekbar Bar(string name)
    {
        return TestHost.Find(name).GetComponent<Seekbar>();
    }

    static bool Shown(string name)
    {
        return EngineHost.Find(name) != null;
    }

    static float Alpha(string name)
    {
        return TestHost.Find(name).GetComponent<CanvasGroup>().alpha;
    }

    static void Feedback(byte flags, byte command, int seq = -1)
    {
        Assert.True(DataLink.Status(flags, command, seq));
    }

    static bool CardRecording()
    {
        return JLRemoteDevice.GetInstance().sdCardRecordState == JLCommon.ARGS_IN_RECORDING;
    }

    static int CardFiles()
    {
        // Counts files anywhere under the test root's card folder; each photo is expected to add
        // one.
        return Directory.GetFiles(Path.Combine(TestHost.Root, "card"), "*", SearchOption.AllDirectories).Length;
    }

    [Theory, MemberData(nameof(Screens))]
    public void Fly(string screen)
    {
        Start(screen);
        byte[] p = Packet();
        // At rest the sticks sit at 128, throttle at 0, and the on byte is 1.
        Assert.Equal(new byte[] { 128, 128, 0, 128, 1 }, new[] { p[AIL], p[ELE], p[THR], p[RUDD], p[ISON] });
        Stick("rightJoystick", 1, 0);
        Stick("leftJoystick", 0, 1);
        p = Packet();
        Assert.Equal(255, p[AIL]);
        Assert.Equal(255, p[THR]);
        Program.Release(TestHost.Find("rightJoystick"));
        // A stick that only moves sideways gives full deflection off its centre line.
        TestHost.Find("rightJoystick").GetComponent<Joystick>().vertical = false;
        Stick("rightJoystick", 1, 0.8f);
        Assert.Equal(255, Packet()[AIL]);
        Program.Release(TestHost.Find("rightJoystick"));
        TestHost.Click("speedButton");
        Stick("rightJoystick", 1, 0);
        // With the speed button pressed once, full right gives 167 instead of 255.
        Assert.Equal(167, Packet()[AIL]);
        Program.Release(TestHost.Find("rightJoystick"));
        Bar("AILSeekbar").AddSeek();
        Bar("ELESeekbar").ReduceSeek();
        Bar("RUDDSeekbar").AddSeek();
        p = Packet();
        // One trim step moves each byte by 5 from 128: AIL and RUDD up to 133, ELE down to 123.
        Assert.Equal(new byte[] { 133, 123, 133 }, new[] { p[AIL], p[ELE], p[RUDD] });
        if (Gimbal(screen))
        {
            for (int i = 0; i < 12; i++)
            {
                Bar("CloudSeekbar").AddSeek();
            }
            Assert.Equal(100, Packet()[CLOUDROT]);
        }
        TestHost.Click("showHideButton");
        AssertStopped(screen);
    }

    [Theory, MemberData(nameof(Screens))]
    public void FlightCommands(string screen)
    {
        Start(screen);
        TestHost.Click("staticHeightButton");
        // In altitude hold the three command buttons set three bits at once, and within a second
        // all of them are cleared.
        TestHost.Click("takeOffButton");
        TestHost.Click("landButton");
        TestHost.Click("stopButton");
        Assert.Equal(TAKE_OFF | LAND | STOP, Packet()[FLAG]);
        Assert.Equal(0, Packet(1)[FLAG]);

        TestHost.Click("speedButton");
        TestHost.Click("turnOutButton");
        // Turn-out at reduced speed briefly gives full deflection (255) with both turn-out bits;
        // 0.3 s later the stick is back to its reduced 167 and the flags are clear.
        Stick("rightJoystick", 1, 0);
        byte[] p = Packet();
        Assert.Equal(255, p[AIL]);
        Assert.Equal(TURN_OUT | TURN_OUT2, p[FLAG]);
        p = Packet(0.3f);
        Assert.Equal(167, p[AIL]);
        Assert.Equal(0, p[FLAG]);
        Program.Release(TestHost.Find("rightJoystick"));
        // A second press followed by 4.1 s leaves neither the boost nor the flags on a new full
        // deflection.
        TestHost.Click("turnOutButton");
        Run(4.1f);
        Stick("rightJoystick", 1, 0);
        p = Packet();
        Assert.Equal(167, p[AIL]);
        Assert.Equal(0, p[FLAG]);

        TestHost.Click("gyroscopeButton");
        // Gyroscope sets CORRECTION alone; no-head and return together still show both bits 1.5 s
        // later.
        Assert.Equal(CORRECTION, Packet()[FLAG]);
        TestHost.Click("noHeadButton");
        TestHost.Click("returnButton");
        Assert.Equal(NO_HEAD | RETURN_BACK, Packet(1.5f)[FLAG]);
    }

    [Theory, MemberData(nameof(Screens))]
    public void Modes(string screen)
    {
        Start(screen);
        Assert.False(Shown("takeOffButton"));
        TestHost.Click("staticHeightButton");
        Assert.True(Shown("takeOffButton") && Shown("landButton") && Shown("stopButton"));
        // Altitude hold centres throttle at 128, where the plain mode sent 0.
        Assert.Equal(128, Packet()[THR]);
        TestHost.Click("gravityButton");
        // Gravity mode reads the tilt: x at 0.5 gives AIL 193 at full speed.
        EngineHost.Acceleration = new Vector3(0.5f, 0, -1);
        Assert.Equal(193, Packet()[AIL]);
        TestHost.Click("speedButton");
        Bar("AILSeekbar").AddSeek();

        // Restarted with the saved settings: speed shows 30%, altitude hold is still on, and the
        // same tilt now gives 152 instead of 193.
        Start(screen, true);
        Assert.Equal("30%", TestHost.Find("speedButton").GetComponentInChildren<Text>().text);
        Assert.True(Shown("takeOffButton"));
        EngineHost.Acceleration = new Vector3(0.5f, 0, -1);
        Assert.Equal(152, Packet()[AIL]);
        TestHost.Click("staticHeightButton");
        Assert.False(Shown("takeOffButton"));
        Assert.Equal(0, Packet()[THR]);
    }

    [Theory, MemberData(nameof(Screens))]
    public void ControlsOnScreen(string screen)
    {
        Start(screen);
        // Disabled and enabled again, the screen answers each touch once.
        TestHost.Find(screen).SetActive(false);
        // If one click were handled twice, the menu would open and close again, and the next
        // assert would fail.
        TestHost.Find(screen).SetActive(true);
        TestHost.Click("moreButton");
        Assert.True(Shown("moreMenuGroup"));
        // QuadeTor's More menu leaves the ELE bar.
        Assert.Equal(screen.StartsWith("Q"), Shown("ELESeekbar"));
        TestHost.Click("moreButton");
        Assert.False(Shown("moreMenuGroup"));
        Assert.True(Shown("ELESeekbar"));

        TestHost.Click("showHideButton");
        Assert.False(Shown("controlWrapper"));
        // The top bar stays fully shown 4.8 s after hiding the controls and is gone (alpha 0) by
        // 5.1 s.
        EngineHost.Step(4.8f);
        Assert.Equal(1, Alpha("topBarGroup"));
        EngineHost.Step(0.3f);
        Assert.Equal(0, Alpha("topBarGroup"));
        if (screen != Jh)
        {
            Program.Call(TestHost.Find(screen), "OnTouchedMain", null);
            Assert.Equal(1, Alpha("topBarGroup"));
        }

        // After a restart the hidden state is kept: no packets (or off, for Sydelia) and, except
        // on Jh, no controlWrapper until showHideButton is pressed, which saves hide_control as 0.
        Start(screen, true);
        AssertStopped(screen);
        if (screen != Jh)
        {
            Assert.False(Shown("controlWrapper"));
            TestHost.Click("showHideButton");
            Assert.True(Shown("controlWrapper"));
            Assert.Equal(0, PlayerPrefs.GetInt("hide_control"));
        }
    }

    [Fact]
    public void NoControlLayout()
    {
        Dispose();
        App.isFYDNoControlDevice = true;
        // Loaded without a screen name and with the no-control-device switch on, none of these
        // controls appears.
        TestHost.Load("Control", "YD-1234");
        foreach (string name in new[] { "controlWrapper", "speedButton", "staticHeightButton", "gravityButton", "showHideButton", "moreButton", "simulatorButton" })
        {
            Assert.False(Shown(name));
        }
    }

    [Theory, MemberData(nameof(Screens))]
    public void DroneFeedback(string screen)
    {
        Start(screen);
        Feedback(0x01, 0);
        if (Gimbal(screen))
        {
            Until(() => Shown("CloduButton"));
            TestHost.Click("CloduButton");
            Assert.True(Shown("CloudSeekbar"));
            Assert.False(Shown("CenterGroup"));
            // Two up frames share sequence 200 and must count once: 50 goes to 55, and one down
            // frame returns it to 50, where counting both would give 60, then 55.
            Feedback(0x01, 3, 200);
            Feedback(0x01, 3, 200);
            Until(() => Packet()[CLOUDROT] == 55);
            // Down once: back to 50 only if the repeated frame moved the gimbal once.
            Feedback(0x01, 4);
            Until(() => Packet()[CLOUDROT] == 50);
        }

        int files = CardFiles();
        // Command 1 must add one file to the card; command 2 toggles recording on, then off,
        // together with the recodingGroup panel.
        Feedback(0x01, 1);
        Until(() => CardFiles() == files + 1);
        Feedback(0x01, 2);
        Until(() => Shown("recodingGroup") && CardRecording());
        Feedback(0x01, 2);
        Until(() => !Shown("recodingGroup") && !CardRecording());

        AssertFlowingWhileHidden();
    }

    // A receive cut short by its socket's shutdown (closing the socket shuts it down first) hands
    // the screen no frame, and the link opened again hears the drone.
    [Fact]
    public void ShutDownReceiveHandsOnNothing()
    {
        Start("KDControlController");
        CustomDataClient link = UnityEngine.Object.FindObjectsOfType<CustomDataClient>()[0];
        // The link's private UdpClient, taken by reflection, so its socket can be shut down under
        // the running receive.
        var udp = (System.Net.Sockets.UdpClient)typeof(CustomDataClient).GetField("client", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(link);
        string output = TestHost.Capture(() =>
        {
            udp.Client.Shutdown(System.Net.Sockets.SocketShutdown.Both);
            Run(0.3f);
        });
        // The shut-down receive must not log an IndexOutOfRange error; InitSocket then opens the
        // link again, and a photo frame must still reach the card.
        Assert.DoesNotContain("IndexOutOfRange", output);
        link.InitSocket();
        Packet(0.5f);
        int files = CardFiles();
        Feedback(0x01, 1);
        Until(() => CardFiles() == files + 1);
    }

    [Fact]
    public void DronesRecordingKeepsPacketsFlowingWhileHidden()
    {
        Start("ControlController");
        Feedback(0x02, 0);
        AssertFlowingWhileHidden();
    }

    // Hidden controls still send, saying off.
    static void AssertFlowingWhileHidden()
    {
        TestHost.Click("showHideButton");
        // Same settling as AssertStopped, but here at least one packet must arrive in the 0.3 s
        // and it must read off.
        Packet();
        int n = Count;
        byte[] p = Packet(0.3f);
        Assert.True(Count > n);
        Assert.Equal(0, p[ISON]);
    }

    [Fact]
    public void JhExtras()
    {
        Start(Jh);
        TestHost.Click("setBtn");
        Assert.True(Shown("setView"));
        TestHost.Click("SetViewBackground");
        Assert.False(Shown("setView"));

        TestHost.Click("HideLeftSideButton");
        Assert.Equal(0, Alpha("topBarGroup"));
        TestHost.Click("leftBtn");
        Assert.Equal(1, Alpha("topBarGroup"));
        Assert.False(Shown("leftBtn"));

        TestHost.Click("setBtn");
        // box1 moves the gas stick to (440, -160), box2 reverses the video player, box3 turns on
        // altitude hold (take-off shown, THR 128), and box4's right button hides the controls and
        // closes settings.
        TestHost.Click("box1/leftBtn");
        Assert.Equal(new Vector2(440, -160), TestHost.Find("gasJoystickGroup").GetComponent<RectTransform>().anchoredPosition);
        TestHost.Click("box2/leftBtn");
        Assert.True(TestHost.Find("JLRTView(Clone)").GetComponent<JLRTPlayControl>().reverse);
        TestHost.Click("box3/leftBtn");
        Assert.True(Shown("takeOffButton"));
        Assert.Equal(128, Packet()[THR]);
        TestHost.Click("box4/rightBtn");
        Assert.Equal(0, Alpha("controlWrapper"));
        Assert.False(Shown("setView"));

        TestHost.Click("voiceButton");
        Assert.True(Shown("voiceStopButton"));
        TestHost.Click("voiceStopButton");
        Assert.False(Shown("voiceStopButton"));
        Assert.False(PocketSphinx.Instance.isRecognizing);

        TestHost.Click("vrButton");
        Assert.True(Shown("VRCloseButton"));
        TestHost.Click("VRCloseButton");
        Assert.False(Shown("VRCloseButton"));
        Assert.Equal(1, Alpha("topBarGroup"));
    }
}
