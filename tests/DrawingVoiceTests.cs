// Path drawing and voice control on the control screens, read off the packets the drone stand-in
// gets and off the screen. Spoken commands are made with espeak-ng and sox and heard by the phone's
// microphone.
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using Phone;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DrawingVoiceTests : IDisposable
{
    /// <summary>
    /// Byte offsets into a control packet and the take-off bit of its FLAG byte, as in FlightTests.
    /// </summary>
    const int AIL = 1, ELE = 2, THR = 3, FLAG = 5, TAKE_OFF = 1;
    readonly SYSAREN_Protocol protocol = SYSAREN_Protocol.Instance;

    public DrawingVoiceTests()
    {
        // Resetting on construction as well as on disposal means each test starts clean, whatever
        // the last one left behind.
        Dispose();
    }

    public void Dispose()
    {
        PlayerPrefs.DeleteAll();
        // A fresh FYDUIState in its private static field keeps settings such as rightHandMode from
        // carrying into the next test.
        typeof(FYDUIState).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new FYDUIState());
        I18n.Instance.CurrentLocale = I18n.EN_US;
        protocol.FLAG = 0;
    }

    // Loads the screen and waits for the drone to get its packets.
    static void Start(string screen = "ControlController")
    {
        EngineHost.PersistentDataPath = Path.Combine(TestHost.Root, "appdata");
        TestHost.Load("Control", "YD-1234", screen);
        // Byte 7 is the on byte (ISON in FlightTests); once it reads 1 the screen is sending, and
        // 22 more frames run.
        Until(() => DataLink.Last != null && DataLink.Last[7] == 1);
        Run(1.1f);
    }

    static void Run(float seconds)
    {
        // The 1e-4 slack stops float rounding from adding a frame: Run(1.1f) takes 22 steps of
        // 0.05 s, not 23.
        for (float t = 0; t < seconds - 1e-4f; t += 0.05f)
        {
            EngineHost.Step(0.05f);
            Thread.Sleep(5);
        }
    }

    // Runs the engine in small steps until the test holds (recognition and packets take real time).
    static void Until(Func<bool> test)
    {
        // At most 300 tries, about 6 s; the closing assert fails the test instead of letting it
        // wait forever.
        for (int i = 0; i < 300 && !test(); i++)
        {
            EngineHost.Step(0.02f);
            Thread.Sleep(20);
        }
        Assert.True(test());
    }

    // The packet the drone got last, after a few more frames.
    static byte[] Packet()
    {
        Run(0.1f);
        // Real time for the link to deliver; the packet returned is whatever arrived last by then.
        Thread.Sleep(60);
        return DataLink.Last;
    }

    static void Draw(params float[] xy)
    {
        GameObject area = TestHost.Find("uiLineRenderer");
        // Pairs of x, y, each pressed on the drawing area in turn, then one release; an odd count
        // throws at xy[i + 1].
        for (int i = 0; i < xy.Length; i += 2)
        {
            Program.Stick(area, xy[i], xy[i + 1]);
        }
        Program.Release(area);
    }

    static Vector2 DronePoint()
    {
        return TestHost.Find("littleDrone").transform.position;
    }

    static string Sprite(string name)
    {
        return TestHost.Find(name).GetComponent<Image>().sprite.name;
    }

    static void Say(string words)
    {
        string dir = Path.Combine(TestHost.Root, "voice");
        Directory.CreateDirectory(dir);
        string raw = Path.Combine(dir, "raw.wav"), wav = Path.Combine(dir, words.Replace(' ', '_') + ".wav");
        Exec("espeak-ng", "-v en-us -w \"" + raw + "\" \"" + words + "\"");
        // Resampled to 16 kHz mono 16-bit with 0.3 s of silence before and 0.5 s after, and saved
        // under the words, e.g. take_off.wav.
        Exec("sox", "\"" + raw + "\" -r 16000 -c 1 -b 16 \"" + wav + "\" pad 0.3 0.5");
        PhoneNative.HearFile(wav);
    }

    static void Exec(string file, string args)
    {
        using (Process p = Process.Start(new ProcessStartInfo(file, args) { RedirectStandardError = true }))
        {
            p.WaitForExit();
            Assert.Equal(0, p.ExitCode);
        }
    }

    [Fact]
    public void DrawnPathSteersTheRightStick()
    {
        Start();
        TestHost.Click("drawingButton");
        Assert.Equal(0, TestHost.Find("dirJoystickGroup").GetComponent<CanvasGroup>().alpha);
        Assert.NotNull(EngineHost.Find("uiLineRenderer"));
        Vector2 home = DronePoint();

        // Up 360 points, then right 160, at 200 points a second.
        Draw(0, -0.5f, 0, 0, 0, 0.5f, 0.5f, 0.5f);
        // At 200 points a second the upward leg lasts 1.8 s and the right leg 0.8 s, ending at 2.6
        // s; the checks fall at 0.6 s (going up, ELE off centre), 2.3 s (going right, AIL off
        // centre) and 3.4 s (done, both at 128).
        Run(0.5f);
        byte[] p = Packet();
        Assert.Equal(new byte[] { 128, 141 }, new[] { p[AIL], p[ELE] });
        Assert.NotEqual(home, DronePoint());
        Run(1.6f);
        p = Packet();
        Assert.Equal(new byte[] { 141, 128 }, new[] { p[AIL], p[ELE] });
        Run(1f);
        p = Packet();
        Assert.Equal(new byte[] { 128, 128 }, new[] { p[AIL], p[ELE] });
    }

    [Fact]
    public void LeavingDrawingRecentresAndClearsThePath()
    {
        Start();
        TestHost.Click("staticHeightButton");
        // Each pass leaves drawing by a different button; each must recentre ELE, remove the drone
        // marker and show the direction stick again.
        foreach (string end in new[] { "drawingButton", "stopButton", "showHideButton" })
        {
            TestHost.Click("drawingButton");
            Draw(0, -0.5f, 0, 0.5f);
            Run(0.3f);
            Assert.Equal(141, protocol.ELE);
            TestHost.Click(end);
            Assert.Equal(128, protocol.ELE);
            Assert.Null(EngineHost.Find("littleDrone"));
            Assert.Equal(1, TestHost.Find("dirJoystickGroup").GetComponent<CanvasGroup>().alpha);
        }
        // The last pass hid the controls; this shows them.
        TestHost.Click("showHideButton");
        // Back in drawing mode, a touch without a new stroke flies nothing.
        TestHost.Click("drawingButton");
        Vector2 home = DronePoint();
        Program.Release(TestHost.Find("uiLineRenderer"));
        Run(0.3f);
        Assert.Equal(home, DronePoint());
        Assert.Equal(128, Packet()[ELE]);
    }

    [Fact]
    public void DrawingAreaTakesTheDirectionStickSide()
    {
        // Set before Start so the screen loads in right-hand mode, which puts the drawing area on
        // the left.
        FYDUIState.Instance.rightHandMode = true;
        Start();
        TestHost.Click("drawingButton");
        Assert.True(TestHost.Find("uiLineRenderer").transform.position.x < 0);
    }

    [Fact]
    public void VoiceCommandsFlyInAltitudeHold()
    {
        Start();
        TestHost.Click("staticHeightButton");
        TestHost.Click("voiceButton");
        // Voice in altitude hold starts recognition, swaps the button to its close sprite and
        // shows a hint that is gone within 4 s.
        Assert.True(PocketSphinx.Instance.isRecognizing);
        Assert.Equal("closeSpeechSprite", Sprite("voiceButton"));
        Assert.NotNull(EngineHost.Find("speechText"));
        Run(4f);
        Assert.Null(EngineHost.Find("speechText"));

        Say("take off");
        Until(() => (protocol.FLAG & TAKE_OFF) != 0);
        Assert.Equal(TAKE_OFF, Packet()[FLAG] & TAKE_OFF);
        Run(1.1f);

        Say("forward");
        Until(() => protocol.ELE != 128);
        Assert.Equal(180, Packet()[ELE]);
        // Forward holds ELE at 180 for a time and is over 2.1 s later.
        Run(2.1f);
        Assert.Equal(128, Packet()[ELE]);

        Say("higher");
        Until(() => protocol.THR != 128);
        Assert.Equal(255, Packet()[THR]);
        Run(0.6f);
        Assert.Equal(128, Packet()[THR]);

        TestHost.Click("voiceButton");
        Assert.False(PocketSphinx.Instance.isRecognizing);
        Assert.Equal("openSpeechSprite", Sprite("voiceButton"));

        TestHost.Click("voiceButton");
        Assert.True(PocketSphinx.Instance.isRecognizing);
        // Leaving altitude hold stops recognition too.
        TestHost.Click("staticHeightButton");
        Assert.False(PocketSphinx.Instance.isRecognizing);
    }

    [Fact]
    public void ChineseModelIsMissingAndNothingListens()
    {
        // Set before Start so the screen loads in Chinese, whose missing model must then show in
        // the captured log.
        I18n.Instance.CurrentLocale = I18n.ZH_CN;
        string log = TestHost.Capture(() =>
        {
            Start("DortatraControlController");
            TestHost.Click("staticHeightButton");
            TestHost.Click("voiceButton");
        });
        Assert.Contains("model zh-ptm is missing", log);
        Assert.False(PocketSphinx.Instance.isRecognizing);
    }
}
