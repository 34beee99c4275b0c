// The Realtek path of the five control screens, run from the start with the drone stand-in and a
// Realtek SSID.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Phone;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// xUnit builds a new instance for each test, so each test captures the console into its own log
/// and Dispose gives the previous writer back.
/// </summary>
public class RealtekTests : IDisposable
{
    readonly TextWriter console = Console.Out;
    readonly StringWriter log = new StringWriter();
    /// <summary>
    /// The app and the drone print from other threads, so the log is written only through this
    /// synchronized wrapper, which locks on itself for every write.
    /// </summary>
    readonly TextWriter synced;

    public RealtekTests()
    {
        synced = TextWriter.Synchronized(log);
        Console.SetOut(synced);
    }

    public void Dispose()
    {
        Console.SetOut(console);
    }

    string Log
    {
        // Taking the wrapper's own lock keeps the read from interleaving with a half-written line.
        get { lock (synced) return log.ToString(); }
    }

    // The screen on the drone's Realtek WiFi, its modes off, at full speed, the controls shown.
    static void Load(string screen)
    {
        FYDUIState s = FYDUIState.Instance;
        // FYDUIState.Instance is reached through a static, so the four mode flags are cleared here
        // to stop one test's modes carrying into the next screen; PlayerPrefs.DeleteAll drops
        // saved settings for the same reason.
        s.staticHeightMode = s.gravityMode = s.noHeadMode = s.oneKeyReturn = false;
        PlayerPrefs.DeleteAll();
        TestHost.Load("Control", "ipcam-1234", screen);
    }

    // Steps the engine in real time until the condition holds; false after the timeout.
    static bool Until(Func<bool> condition, double seconds = 3)
    {
        // The deadline is wall-clock time, while each loop advances the engine by 0.02 s and
        // sleeps 5 ms so work on other threads can run; the condition is checked before every
        // step.
        DateTime end = DateTime.UtcNow.AddSeconds(seconds);
        while (!condition())
        {
            if (DateTime.UtcNow > end)
            {
                return false;
            }
            EngineHost.Step(0.02f);
            Thread.Sleep(5);
        }
        return true;
    }

    static bool Packet(Func<byte[], bool> test, double seconds = 3)
    {
        // The count is taken before waiting so that only packets sent after this call can match;
        // the list is locked while it is read because other code appends to it.
        int from = DataLink.Packets.Count;
        return Until(() =>
        {
            lock (DataLink.Packets)
            {
                return DataLink.Packets.Skip(from).Any(test);
            }
        }, seconds);
    }

    static bool Shown(string text)
    {
        // Matches a whole text attribute in the engine dump, so a string that only contains the
        // wanted text does not count.
        return EngineHost.Dump().Contains("text=\"" + text + "\"");
    }

    static string MediaFolder
    {
        get { return RealtekRemoteDevice.GetInstance().GetMediaPath(); }
    }

    static T Get<T>(string name) where T : Component
    {
        return TestHost.Find(name).GetComponent<T>();
    }

    /// <summary>
    /// Every theory fed from this list runs once for each of the five control screens.
    /// </summary>
    public static TheoryData<string> Screens = new TheoryData<string>
    {
        "ControlController", "DortatraControlController", "KDControlController", "QuadeTorControlController", "jhControlController"
    };

    [Theory, MemberData(nameof(Screens))]
    public void RealtekStackIsBuiltAndTheClockSet(string screen)
    {
        Load(screen);
        // Waits for the clock-setting line carrying today's date, which the screen prints once it
        // reaches the drone.
        Assert.True(Until(() => Log.Contains("设置时间:" + DateTime.Now.ToString("yyyy-MM-dd"))));
        Assert.NotNull(RealtekRemoteDevice.GetInstance());
        // Only the Realtek device exists, not the JieLi one.
        Assert.Null(JLRemoteDevice.GetInstance());
        Assert.NotNull(TestHost.Find("Realtek_SYSAREN_Controller(Clone)").GetComponent<Realtek_SYSAREN_Controller>());
        Assert.NotNull(TestHost.Find("RealtekRTView(Clone)").GetComponent<RealtekRTPlayControl>());
        Assert.DoesNotContain("Exception", Log);
    }

    // The phone moves between the drone's Realtek and JieLi WiFi: the screen builds the other
    // chip's device, controller and live view in place of the first's, also when the app was in
    // the background and heard no WiFi change.
    [Theory, MemberData(nameof(Screens))]
    public void ChangingChipBuildsTheOtherStack(string screen)
    {
        Load(screen);
        Assert.True(Until(() => Log.Contains("设置时间:")));
        PhoneNative.JoinWifi("YD-1234");
        // Joining the JieLi SSID must leave exactly one ProtocolController, not the Realtek one,
        // and no Realtek live view.
        Assert.True(Until(() => JLRemoteDevice.isVerified));
        Assert.IsNotType<Realtek_SYSAREN_Controller>(Assert.Single(UnityEngine.Object.FindObjectsOfType<ProtocolController>()));
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<RealtekRTPlayControl>());

        PhoneNative.JoinWifi("ipcam-1234");
        // A single 0.1 s step is enough for the switch back to Realtek, and the photo then goes
        // through the Realtek /photo route.
        EngineHost.Step(0.1f);
        Assert.IsType<Realtek_SYSAREN_Controller>(Assert.Single(UnityEngine.Object.FindObjectsOfType<ProtocolController>()));
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<JLRTPlayControl>());
        TestHost.Click("photoButton");
        Assert.True(Until(() => Log.Contains("drone: realtek /photo -> 200") && Shown(I18n.Instance.s("takephotoSuccess"))));

        // With focus lost and NativeHelper disabled, the WiFi change happens unheard; the screen
        // has to notice the JieLi network only when focus comes back.
        EngineHost.Focus(false);
        NativeHelper native = TestHost.Find(screen).GetComponent<NativeHelper>();
        native.enabled = false;
        PhoneNative.JoinWifi("YD-1234");
        native.enabled = true;
        EngineHost.Focus(true);
        Assert.True(Until(() => JLRemoteDevice.isVerified));
        Assert.IsNotType<Realtek_SYSAREN_Controller>(Assert.Single(UnityEngine.Object.FindObjectsOfType<ProtocolController>()));
        Assert.DoesNotContain("Exception", Log);
    }

    [Fact]
    public void UnreachableClockIsLoggedAsError()
    {
        string host = App.DRONE_HOST;
        // App.DRONE_HOST is static, so the unreachable address is put back in finally even when
        // the assertion fails.
        App.DRONE_HOST = "127.0.0.254";
        try
        {
            Load("ControlController");
            Assert.True(Until(() => Log.Contains("Error: http://127.0.0.254:80/settime")));
        }
        finally
        {
            App.DRONE_HOST = host;
        }
    }

    [Theory, MemberData(nameof(Screens))]
    public void FlyingSendsSticksAndSpeed(string screen)
    {
        Load(screen);
        Get<Joystick>("rightJoystick").InputVector = new Vector2(0.6f, 0.8f);
        Get<Joystick>("leftJoystick").InputVector = new Vector2(-1, 0);
        // On failure the last packet sent is decoded into the message.
        Assert.True(Packet(p => p[0] == 0x66 && p[1] == 205 && p[2] == 231 && p[4] == 0 && p[7] == 1 && p[9] == 0x99), DataLink.Decode(DataLink.Last));
        TestHost.Click("speedButton");
        // After one click the label reads 30%, and the same stick input is then sent as 151 and
        // 159 in bytes 1 and 2, in place of 205 and 231.
        Assert.Equal("30%", Get<Button>("speedButton").GetComponentInChildren<Text>().text);
        Assert.True(Packet(p => p[1] == 151 && p[2] == 159));
    }

    [Theory, MemberData(nameof(Screens))]
    public void CommandsAndModesAct(string screen)
    {
        Load(screen);
        // Without altitude hold take off is not sent.
        TestHost.Click("takeOffButton");
        // Only half a second is given, as no packet with bit 1 of byte 5 set may appear at all.
        Assert.False(Packet(p => (p[5] & 1) != 0, 0.5));
        TestHost.Click("staticHeightButton");
        Assert.True(TestHost.Find("stopButton").activeSelf);
        // Each command sets its own bit of byte 5 (1, 2 or 4), and that bit must be clear again
        // after a further 1.1 s step.
        foreach (var c in new[] { Tuple.Create("takeOffButton", 1), Tuple.Create("landButton", 2), Tuple.Create("stopButton", 4) })
        {
            TestHost.Click(c.Item1);
            Assert.True(Packet(p => (p[5] & c.Item2) != 0));
            EngineHost.Step(1.1f);
            Assert.True(Packet(p => (p[5] & c.Item2) == 0));
        }
        TestHost.Click("noHeadButton");
        TestHost.Click("returnButton");
        TestHost.Click("gyroscopeButton");
        // The three toggles together make byte 5 equal 176.
        Assert.True(Packet(p => p[5] == (16 | 32 | 128)));
        TestHost.Click("turnOutButton");
        Get<Joystick>("rightJoystick").InputVector = new Vector2(-1, 0);
        // Turn-out adds bits 8 and 64, with byte 1 at 0 from the right stick pushed fully left.
        Assert.True(Packet(p => (p[5] & (8 | 64)) == (8 | 64) && p[1] == 0));
        TestHost.Click("gravityButton");
        EngineHost.Acceleration = new Vector3(0, 1, 0);
        // In gravity mode a tilt of (0, 1, 0) is sent as 128 and 255 in bytes 1 and 2; the next
        // line puts the acceleration back.
        Assert.True(Packet(p => p[1] == 128 && p[2] == 255));
        EngineHost.Acceleration = new Vector3(0, 0, -1);
    }

    [Theory, MemberData(nameof(Screens))]
    public void PhotoAndRecordingLandInTheMediaFolder(string screen)
    {
        Load(screen);
        // The folder is emptied so that Single() below finds only the files this test makes.
        foreach (string f in Directory.GetFiles(MediaFolder))
        {
            File.Delete(f);
        }
        EngineHost.Click(TestHost.Find("photoButton"));
        // The controls are hidden while the shot is taken on every screen but QuadeTor's, and all
        // screens show them again within 0.1 s.
        if (screen != "QuadeTorControlController")
        {
            Assert.Equal(0, Get<CanvasGroup>("controlWrapper").alpha);
        }
        EngineHost.Step(0.1f);
        Assert.Equal(1, Get<CanvasGroup>("controlWrapper").alpha);
        Assert.True(Until(() => Shown(I18n.Instance.s("takephotoSuccess"))));
        var photo = new Texture2D(1, 1);
        Assert.True(photo.LoadImage(File.ReadAllBytes(Directory.GetFiles(MediaFolder, "*.jpg").Single())));
        // 1920 is the width of the drone's photo, unlike the 640-wide live frame used as a
        // fallback.
        Assert.Equal(1920, photo.width);

        TestHost.Click("recordButton");
        Assert.True(Until(() => Shown(I18n.Instance.s("StartRecord"))));
        EngineHost.Step(1.5f);
        // A 1.5 s step shows as 00:01 on the recording clock.
        Assert.Equal("00:01", Get<Text>("usedTimeText").text);
        Thread.Sleep(200);
        TestHost.Click("recordButton");
        Assert.True(Until(() => Shown(I18n.Instance.s("StopRecord"))));
        string recorded = Directory.GetFiles(MediaFolder, "*.avi").Single();
        // The preview is named after the video with .jpg appended, inside a preview subfolder.
        Assert.True(File.Exists(Path.Combine(MediaFolder, "preview", Path.GetFileName(recorded) + ".jpg")));
        byte[] video = File.ReadAllBytes(recorded);
        // An AVI file is a RIFF container, so its first four bytes read RIFF.
        Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(video, 0, 4));
        Assert.False(TestHost.Find("recodingGroup").activeSelf);
    }

    [Fact]
    public void PhotoFallsBackToTheNewestLiveFrame()
    {
        Load("KDControlController");
        // A live frame must exist before the host is made unreachable, since the fallback photo is
        // taken from it.
        Assert.True(Until(() => Get<RawImage>("RealtekRTView(Clone)").texture != null));
        foreach (string f in Directory.GetFiles(MediaFolder))
        {
            File.Delete(f);
        }
        string host = App.DRONE_HOST;
        App.DRONE_HOST = "127.0.0.254";
        try
        {
            TestHost.Click("photoButton");
            Assert.True(Until(() => Shown(I18n.Instance.s("takephotoSuccess"))));
        }
        finally
        {
            App.DRONE_HOST = host;
        }
        var photo = new Texture2D(1, 1);
        Assert.True(photo.LoadImage(File.ReadAllBytes(Directory.GetFiles(MediaFolder, "*.jpg").Single())));
        Assert.Equal(640, photo.width);
    }

    [Theory, MemberData(nameof(Screens))]
    public void FpsAndDelayShow(string screen)
    {
        Load(screen);
        Text fps = Get<Text>("fpsText"), delay = Get<Text>("delayText");
        // Besides its prefix, the FPS text must not read 0, so frames really arrive.
        Assert.True(Until(() => fps.text.StartsWith("FPS: ") && fps.text != "FPS: 0" && delay.text.StartsWith("Delay: ")));
        Assert.Equal(640, Get<RawImage>("RealtekRTView(Clone)").texture.width);
    }

    /// <summary>
    /// The QuadeTor screen is left out here; on Realtek WiFi it sets the clock again, as tested
    /// below.
    /// </summary>
    [Theory]
    [InlineData("ControlController")]
    [InlineData("DortatraControlController")]
    [InlineData("KDControlController")]
    [InlineData("jhControlController")]
    public void RealtekWifiReconnectsAfter15Seconds(string screen)
    {
        Load(screen);
        // A different Realtek SSID shows the connected message at once, but reconnection waits:
        // nothing at 14.8 s, then the reconnect at 15.1 s.
        PhoneNative.JoinWifi("ipcam-5678");
        EngineHost.Step(0.1f);
        Assert.True(Shown("链接上WiFi！"));
        EngineHost.Step(14.7f);
        Assert.DoesNotContain("Realtek reconnect", Log);
        // Split gives one more piece than the number of video requests logged, so a larger count
        // later means a new request.
        int videoAsks = Log.Split("drone: realtek video to").Length;
        EngineHost.Step(0.3f);
        Assert.Contains("Realtek reconnect", Log);
        Assert.True(Until(() => Log.Split("drone: realtek video to").Length > videoAsks));
        Assert.True(Packet(p => p[0] == 0x66));
    }

    [Fact]
    public void QuadeTorSetsTheClockAgainOnRealtekWifi()
    {
        Load("QuadeTorControlController");
        Assert.True(Until(() => Log.Contains("设置时间:")));
        PhoneNative.JoinWifi("ipcam-5678");
        // Three pieces mean two clock-setting lines: one from loading, one after joining the new
        // SSID.
        Assert.True(Until(() => Log.Split("设置时间:").Length == 3));
    }
}
