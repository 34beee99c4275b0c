/*
 * Drives the JieLi drone control screens end to end and checks their visible results. Each test
 * calls Connect per screen, which resets the drone's card, HD and ownership flags and PlayerPrefs,
 * loads the screen on a JieLi SSID and waits for an accepted link with a live frame. Drone.Command
 * changes the drone's state and Until steps the engine until the screen reacts. Photo and record
 * checks count files in the card folder or in the phone media path to tell where a capture went.
 * Dispose restores the drone's starting flags after each test.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Phone;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class JieLiTests : IDisposable
{
    /// <summary>
    /// The five control screens that most tests loop over. The card-toast test and the 1080 loop
    /// use subsets of them.
    /// </summary>
    static readonly string[] Screens = { "ControlController", "DortatraControlController", "KDControlController",
        "QuadeTorControlController", "jhControlController" };

    /// <summary>
    /// Fetched on every use rather than cached, because the tests reload scenes between screens.
    /// </summary>
    static JLRemoteDevice Device { get { return JLRemoteDevice.GetInstance(); } }
    /// <summary>
    /// Looked up on every use, since each scene load creates a new live-view component.
    /// </summary>
    static JLRTPlayControl View { get { return UnityEngine.Object.FindObjectOfType<JLRTPlayControl>(); } }
    /// <summary>
    /// Folder on the drone's card where photos (.JPG) and recordings (.AVI) are counted.
    /// </summary>
    static string CardFolder { get { return Path.Combine(TestHost.Root, "card", "DCIMA"); } }

    // Steps the engine (about four times real time) until done; false after the time.
    static bool Until(Func<bool> done, double seconds = 4)
    {
        // Wall-clock time bounds the wait, while each pass advances the engine by 0.02 s.
        Stopwatch clock = Stopwatch.StartNew();
        while (clock.Elapsed.TotalSeconds < seconds)
        {
            // Checked before stepping, so a condition that already holds returns without moving
            // the engine.
            if (done())
            {
                return true;
            }
            EngineHost.Step(0.02f);
            Thread.Sleep(5);
        }
        return false;
    }

    static bool Shown(string text)
    {
        // Matches only an element whose whole text equals the given string, as it appears in the
        // dump's text="..." form; a substring of a longer label does not count.
        return EngineHost.Dump().Contains("text=\"" + text + "\"");
    }

    static string S(string key)
    {
        // Localised string for the key in the current locale, so toast checks follow the language
        // in use.
        return I18n.Instance.s(key);
    }

    static int Files(string folder, string extension)
    {
        // A missing folder counts as 0, so a count taken before the first capture is still a valid
        // baseline.
        return Directory.Exists(folder) ? Directory.GetFiles(folder, "*" + extension).Length : 0;
    }

    // Loads the screen on a JieLi WiFi, the drone as started, and waits for the accepted link and
    // the first live frame.
    static void Connect(string screen, string ssid = "YD-1234")
    {
        Drone.HeldByOtherPhone = false;
        Drone.Command("card online");
        Drone.Command("hd on");
        // Clears saved preferences so a size or mode chosen in an earlier test does not change the
        // starting screen.
        PlayerPrefs.DeleteAll();
        TestHost.Load("Control", ssid, screen);
        // All three must hold at once: accepted by the device, stream opened and a texture
        // assigned to the RawImage. The screen name is the failure message.
        Assert.True(Until(() => JLRemoteDevice.isVerified && View.IsRTStreamOpened && View.GetComponent<RawImage>().texture != null), screen);
    }

    // Leaves the drone as started for the other tests.
    public void Dispose()
    {
        Drone.HeldByOtherPhone = false;
        Drone.Command("card online");
        Drone.Command("hd on");
    }

    /// <summary>
    /// xUnit builds a new instance for every test and calls Dispose after it, so each test starts
    /// with the drone online, in HD and not held.
    /// </summary>
    [Fact]
    public void ConnectBuildsOnceReportsAcceptanceHeldDeviceQuitsLostLinkReconnects()
    {
        foreach (string screen in Screens)
        {
            // The console output of the whole connect is captured, so the device's acceptance is
            // checked from its log line.
            string output = TestHost.Capture(() => Connect(screen));
            Assert.True(Device.isConnected);
            Assert.Contains("验证回调", output);
            // A focus loss and regain, then a short step, must not create a second device,
            // controller or view. The three Single checks below catch a duplicate.
            EngineHost.Focus(false);
            EngineHost.Focus(true);
            EngineHost.Step(0.2f);
            Assert.Single(UnityEngine.Object.FindObjectsOfType<JLRemoteDevice>());
            Assert.Single(UnityEngine.Object.FindObjectsOfType<ProtocolController>());
            Assert.Single(UnityEngine.Object.FindObjectsOfType<JLRTPlayControl>());

            // A lost link on the drone's WiFi reconnects and loads the control scene again, whose
            // controller alone hears the device.
            for (int drop = 0; drop < 2; drop++)
            {
                // The old controller is kept so that the wait below ends only when a new scene has
                // made a different one.
                ProtocolController controller = UnityEngine.Object.FindObjectOfType<ProtocolController>();
                output = TestHost.Capture(() =>
                {
                    Drone.Command("drop");
                    Assert.True(Until(() => UnityEngine.Object.FindObjectOfType<ProtocolController>() != controller
                        && JLRemoteDevice.isVerified && Device.isConnected), screen);
                });
                // Exactly one reconnect message per drop: none, or a second attempt, fails the
                // check.
                Assert.Single(System.Text.RegularExpressions.Regex.Matches(output, "Error 重新连接"));
                Assert.Contains("Scene: Control", output);
            }
        }

        // With the drone held by another phone, the wait ends once AnswerDialog(0) returns true.
        // Answering with the first button must request a quit and leave the link unverified.
        Drone.HeldByOtherPhone = true;
        TestHost.Load("Control", "YD-1234", "ControlController");
        Assert.True(Until(() => PhoneNative.AnswerDialog(0)));
        Assert.True(EngineHost.QuitRequested);
        Assert.False(JLRemoteDevice.isVerified);
    }

    [Fact]
    public void CardStateShowsToastsAndTheTFIcon()
    {
        // The card-state toasts are JL_SYSAREN_Controller's; the other controllers' ShowToast is empty.
        foreach (string screen in new[] { "ControlController", "KDControlController" })
        {
            Connect(screen);
            // Lets 1.2 s of engine time pass after connecting before the card state changes.
            EngineHost.Step(1.2f);
            Drone.Command("card offline");
            Assert.True(Until(() => Shown(S("SDCardOffline"))), screen);
            Assert.Equal(JLCommon.ARGS_SDCARD_OFFLINE, Device.sdCardState);
            Drone.Command("card full");
            Assert.True(Until(() => Shown(S("SDCardError"))), screen);
            Drone.Command("card online");
            Assert.True(Until(() => Shown(S("SDCardOnline"))), screen);
        }

        // This screen shows card state as a sprite on TFStateImg instead of a toast. Each state
        // maps to a sprite name: online TFOnSP, offline TFOffSP, full TFOUTSP.
        Connect("DortatraControlController");
        Image icon = TestHost.Find("TFStateImg").GetComponent<Image>();
        Assert.True(Until(() => icon.sprite != null && icon.sprite.name == "TFOnSP"));
        Drone.Command("card offline");
        Assert.True(Until(() => icon.sprite != null && icon.sprite.name == "TFOffSP"));
        Drone.Command("card full");
        Assert.True(Until(() => icon.sprite != null && icon.sprite.name == "TFOUTSP"));
    }

    [Fact]
    public void PhotoOnTheCardOrFromTheLiveVideo()
    {
        foreach (string screen in Screens)
        {
            Connect(screen);
            Assert.True(Until(() => Device.sdCardState == JLCommon.ARGS_SDCARD_ONLINE));
            // With the card online the photo must land on the card, so the card's JPG count goes
            // up by exactly one.
            int onCard = Files(CardFolder, ".JPG");
            TestHost.Click("photoButton");
            Assert.True(Until(() => Shown(S("SDCSuc"))), screen);
            Assert.Equal(onCard + 1, Files(CardFolder, ".JPG"));

            // Goes full, then online, then full again without waiting. The click that follows must
            // show the card-full error instead of saving anywhere.
            Drone.Command("card full");
            Assert.True(Until(() => Device.sdCardState == JLCommon.ARGS_SDCARD_OUTMEMORY));
            Drone.Command("card online");
            Assert.True(Until(() => Device.sdCardState == JLCommon.ARGS_SDCARD_ONLINE));
            Drone.Command("card full");
            TestHost.Click("photoButton");
            Assert.True(Until(() => Shown("错误：TF card full")), screen);

            Drone.Command("card offline");
            Assert.True(Until(() => Device.sdCardState == JLCommon.ARGS_SDCARD_OFFLINE));
            // With the card offline the photo is taken from the live video and saved in the
            // phone's media path as a lower-case .jpg.
            string media = Device.GetMediaPath();
            int onPhone = Files(media, ".jpg");
            TestHost.Click("photoButton");
            Assert.True(Until(() => Shown(S("takephotoSuccess"))), screen);
            Assert.Equal(onPhone + 1, Files(media, ".jpg"));
            Texture2D photo = new Texture2D(1, 1);
            // The newest file is taken by name order. A width of 1280 shows it came from the 720
            // stream.
            Assert.True(photo.LoadImage(File.ReadAllBytes(Directory.GetFiles(media, "*.jpg").OrderBy(f => f).Last())));
            Assert.Equal(1280, photo.width);
        }
    }

    [Fact]
    public void RecordOnTheCardOrOnThePhone()
    {
        foreach (string screen in Screens)
        {
            Connect(screen);
            Assert.True(Until(() => Device.sdCardState == JLCommon.ARGS_SDCARD_ONLINE));
            GameObject group = TestHost.Find("recodingGroup");
            int videos = Files(CardFolder, ".AVI");
            TestHost.Click("recordButton");
            Assert.True(Until(() => Device.sdCardRecordState == JLCommon.ARGS_IN_RECORDING && group.activeSelf), screen);
            // Only these two screens show the start-record toast, matching the toast note in the
            // card-state test.
            if (screen == "ControlController" || screen == "KDControlController")
            {
                Assert.True(Until(() => Shown(S("SDCardStartRecord"))), screen);
            }
            // The timer text reaching 00:01 shows the recording ran for at least a second before
            // it is stopped.
            Assert.True(Until(() => Shown("00:01")), screen);
            TestHost.Click("recordButton");
            Assert.True(Until(() => Device.sdCardRecordState == JLCommon.ARGS_NOT_RECORDING && !group.activeSelf), screen);
            Assert.True(videos + 1 == Files(CardFolder, ".AVI"), screen);

            // With the card offline, recording moves to the phone. IsRecording flips on the click
            // itself, so no wait is used around it.
            Drone.Command("card offline");
            Assert.True(Until(() => Device.sdCardState == JLCommon.ARGS_SDCARD_OFFLINE));
            string media = Device.GetMediaPath();
            int onPhone = Files(media, ".avi");
            TestHost.Click("recordButton");
            Assert.True(Device.IsRecording);
            Assert.True(Until(() => Shown("00:01")), screen);
            TestHost.Click("recordButton");
            Assert.False(Device.IsRecording);
            Assert.False(group.activeSelf);
            Assert.Equal(onPhone + 1, Files(media, ".avi"));
            string recorded = Directory.GetFiles(media, "*.avi").OrderBy(f => f).Last();
            // Each phone recording also leaves a thumbnail in preview, named after the video plus
            // .jpg.
            Assert.True(File.Exists(Path.Combine(media, "preview", Path.GetFileName(recorded) + ".jpg")));
            byte[] avi = File.ReadAllBytes(recorded);
            // The AVI is checked by layout. The frame count at offset 48 must be positive, and the
            // RIFF size at offset 4 must equal the file length minus 8.
            int frames = BitConverter.ToInt32(avi, 48);
            Assert.True(frames > 0);
            Assert.Equal(avi.Length - 8, BitConverter.ToInt32(avi, 4));
            // The idx1 index closes the file with an 8-byte header plus 16 bytes per frame. With
            // 10 frames and a 100000-byte file, it starts at 100000 - 8 - 160 = 99832.
            int index = avi.Length - 8 - 16 * frames;
            Assert.Equal("idx1", System.Text.Encoding.ASCII.GetString(avi, index, 4));
            // The last index entry's offset field sits 8 bytes before the end. Counted from byte
            // 220, it must point at a 00dc video chunk.
            int last = BitConverter.ToInt32(avi, avi.Length - 8);
            Assert.Equal("00dc", System.Text.Encoding.ASCII.GetString(avi, 220 + last, 4));

            // A recording running when focus is lost must stop at once.
            TestHost.Click("recordButton");
            Assert.True(Device.IsRecording);
            EngineHost.Focus(false);
            Assert.False(Device.IsRecording, screen);
        }
    }

    [Fact]
    public void LiveVideoCountsFramesFollowsFocusSizeReverseAndVR()
    {
        foreach (string screen in Screens)
        {
            Connect(screen);
            Text fps = TestHost.Find("fpsText").GetComponent<Text>();
            // Waits for a counted, non-zero frame rate, not just the label prefix.
            Assert.True(Until(() => fps.text.StartsWith("FPS: ") && fps.text != "FPS: 0"), screen);
            EngineHost.Focus(false);
            // Losing focus closes the stream immediately; regaining it reopens the stream after
            // some steps.
            Assert.False(View.IsRTStreamOpened);
            EngineHost.Focus(true);
            Assert.True(Until(() => View.IsRTStreamOpened), screen);

            // The size button cycles 720 → VGA → 720. VGA is confirmed by a 640-wide texture.
            Text size = TestHost.Find("sizeModeButton").GetComponentInChildren<Text>();
            Assert.Equal("720", size.text);
            TestHost.Click("sizeModeButton");
            Assert.True(Until(() => size.text == "VGA" && View.GetComponent<RawImage>().texture.width == 640), screen);
            TestHost.Click("sizeModeButton");
            Assert.True(Until(() => size.text == "720"), screen);

            // Reverse mirrors the view by a negative x scale. VR shows the right eye, hides the
            // controls and disables the show/hide button.
            TestHost.Click("revButton");
            Assert.True(View.reverse);
            Assert.True(View.transform.localScale.x < 0);
            TestHost.Click("vrButton");
            Assert.True(TestHost.Find("RightEye").activeSelf, screen);
            Assert.False(TestHost.Find("controlWrapper").activeSelf, screen);
            Assert.False(TestHost.Find("showHideButton").GetComponent<Button>().interactable, screen);
        }

        // On a 1080 SSID every screen but QuadeTor switches to 1080, with a 1920-wide texture.
        foreach (string screen in Screens.Where(s => s != "QuadeTorControlController"))
        {
            Connect(screen, "YD-1080-7");
            Assert.True(Until(() => TestHost.Find("sizeModeButton").GetComponentInChildren<Text>().text == "1080"), screen);
            Assert.Equal(1920, View.GetComponent<RawImage>().texture.width);
        }

        Connect("ControlController");
        // With HD off, a click on the size button hides it, and the device's frame rate reads 17.
        Drone.Command("hd off");
        TestHost.Click("sizeModeButton");
        Assert.True(Until(() => !TestHost.Find("sizeModeButton").activeSelf));
        Assert.Equal(17, Device.frameRate);
    }

    [Fact]
    public void WifiChangeDisconnectsAndAJieLiWifiReconnects()
    {
        foreach (string screen in Screens)
        {
            Connect(screen);
            // Joining a non-JieLi WiFi drops the link at once; rejoining a JieLi SSID must
            // reconnect without showing the proximity warning.
            PhoneNative.JoinWifi("Home");
            Assert.False(Device.isConnected, screen);
            EngineHost.Step(0.5f);
            PhoneNative.JoinWifi("YD-1234");
            Assert.True(Until(() => JLRemoteDevice.isVerified && Device.isConnected), screen);
            Assert.False(EngineHost.Dump().Contains("请靠近飞行器"), screen);
        }
    }
}
