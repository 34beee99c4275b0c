/*
 * Checks the menu scenes of the VALLATRO and jh apps: version text, the WiFi warning, buttons that
 * load scenes, quitting, a saved settings switch, language changes and the jh settings pages. Each
 * test loads its scene on the home network, clicks by object name and reads the active scene,
 * sprite names or the locale. Settings live in the FYDUIState and I18n singletons that outlast
 * scene loads, so tests read the current value before toggling and reset the locale where they
 * change it.
 */
using System.IO;
using Phone;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Looked up again on each use, since the menu scene is reloaded.
    /// </summary>
    static GameObject Panel { get { return TestHost.Find("SettingPanel"); } }

    [Fact]
    public void SydeliaMenuShowsVersionAndWifiWarningFollowsTheWifi()
    {
        TestHost.Load("VALLATROMainScene", "home");
        Assert.Equal("Version: 1.0.0", TestHost.Find("VersionText").GetComponent<Text>().text);
        Assert.True(TestHost.Find("WifiWarningTitle").activeSelf);
        // An ipcam SSID counts as the drone's WiFi and hides the warning; joining home shows it
        // again.
        PhoneNative.JoinWifi("ipcam-12");
        Assert.False(TestHost.Find("WifiWarningTitle").activeSelf);
        PhoneNative.JoinWifi("home");
        Assert.True(TestHost.Find("WifiWarningTitle").activeSelf);
    }

    [Fact]
    public void SydeliaMenuButtonsOpenTheirScenes()
    {
        // Each pair is a button name and the scene it must load. The menu is reloaded before every
        // click.
        string[][] buttons = { new[] { "PlayButton", "VALLATROControl" }, new[] { "MediaButton", "MediaBrowser" },
            new[] { "HelpButton", "VALLATROHelp" }, new[] { "SettingsSceneButton", "Settings" }, new[] { "SimulatorButton", "Simulator" } };
        foreach (string[] b in buttons)
        {
            TestHost.Load("VALLATROMainScene", "home");
            EngineHost.Click(TestHost.Find(b[0]));
            EngineHost.Step(0.1f);
            Assert.Equal(b[1], EngineHost.ActiveScene);
        }
    }

    [Fact]
    public void WifiButtonOpensThePhonesWifiSettings()
    {
        TestHost.Load("VALLATROMainScene", "home");
        Assert.Contains("phone: WiFi settings page opened", TestHost.Capture(() => TestHost.Click("WifiButton")));
    }

    [Fact]
    public void QuitClosesTheDeviceLinkAndEscapeQuits()
    {
        TestHost.Load("Control", "YD-1234");
        // Waits up to 100 short steps for the JieLi link, so the quit below has an open link to
        // close.
        for (int i = 0; i < 100 && !JLRemoteDevice.GetInstance().isConnected; i++)
        {
            System.Threading.Thread.Sleep(20);
            EngineHost.Step(0.02f);
        }
        Assert.True(JLRemoteDevice.GetInstance().isConnected);
        EngineHost.LoadScene("VALLATROMainScene");
        EngineHost.Step(0.1f);
        TestHost.Click("QuitButton");
        // The link is closed by the click itself, before any engine step.
        Assert.False(JLRemoteDevice.GetInstance().isConnected);
        Assert.True(EngineHost.QuitRequested);
        TestHost.Load("VALLATROMainScene", "home");
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.Step(0.1f);
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void AltitudeHoldSwitchIsSavedForTheNextStart()
    {
        // Read back as at a start, so that it is saved on quit (other tests set it in place).
        typeof(FYDUIState).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        TestHost.Load("VALLATROMainScene", "home");
        bool before = FYDUIState.Instance.staticHeightMode;
        if (!Panel.activeSelf)
        {
            TestHost.Click("SettingButton");
        }
        TestHost.Click("AltitudeHoldSwitch");
        Assert.Equal(!before, FYDUIState.Instance.staticHeightMode);
        // Quitting writes the state to FYDUIState.json, with the flag as a lower-case JSON bool.
        // The reloaded menu must show the matching switch sprite.
        Application.Quit();
        string saved = File.ReadAllText(Path.Combine(EngineHost.PersistentDataPath, "FYDUIState.json"));
        Assert.Contains("\"staticHeightMode\":" + (!before).ToString().ToLower(), saved);
        TestHost.Load("VALLATROMainScene", "home");
        Assert.Equal(!before ? "switch_on" : "switch_off", TestHost.Find("AltitudeHoldSwitch").GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void LanguageControlsReloadTheMenuInTheLocaleWithThePanelOpen()
    {
        TestHost.Load("VALLATROMainScene", "home");
        if (!Panel.activeSelf)
        {
            TestHost.Click("SettingButton");
        }
        bool zh = FYDUIState.Instance.iszh_cn;
        // The switch goes to English when the UI state is Chinese, and to Chinese otherwise. The
        // panel must stay open through the menu's reload in the new locale.
        TestHost.Click("LanguageSwitch");
        Assert.Equal(zh ? I18n.EN_US : I18n.ZH_CN, I18n.Instance.CurrentLocale);
        Assert.True(Panel.activeSelf);
        TestHost.Click("Français");
        Assert.Equal(I18n.fr, I18n.Instance.CurrentLocale);
        Assert.True(Panel.activeSelf);
        // The chosen language's label turns orange.
        Assert.Equal(new Color(1, 0.5f, 0), TestHost.Find("LanguageSelector/Français/Text").GetComponent<Text>().color);
        TestHost.Click("SettingButton");
        Assert.False(Panel.activeSelf);
        // Back to English, so later tests read English strings.
        I18n.Instance.CurrentLocale = I18n.EN_US;
    }

    [Fact]
    public void JhMenuMoreToggles()
    {
        TestHost.Load("jhMainScene", "home");
        TestHost.Click("MoreButton");
        Assert.True(TestHost.Find("MorePanel").activeSelf);
        // While the panel is open the button shows more_off, and more_on once it is closed.
        Assert.Equal("more_off", TestHost.Find("MoreButton").GetComponent<Image>().sprite.name);
        TestHost.Click("MoreButton");
        Assert.False(TestHost.Find("MorePanel").activeSelf);
        Assert.Equal("more_on", TestHost.Find("MoreButton").GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void JhMenusOpenTheirScenes()
    {
        // Each row is a start scene, a button path and the expected scene. QuitButton keeps
        // jhMainScene and only requests a quit, which is checked after the loop.
        string[][] buttons = { new[] { "jhMainScene", "PlayButton", "Control" }, new[] { "jhMainScene", "MorePanel/MediaButton", "jhMediaBrowser" },
            new[] { "jhMainScene", "MorePanel/HelpButton", "jhHelp" }, new[] { "jhMainScene", "MorePanel/SettingButton", "jhSettings" },
            new[] { "jhSettings", "jhLeftSide/MediaButton", "jhMediaBrowser" }, new[] { "jhSettings", "jhLeftSide/HelpButton", "jhHelp" },
            new[] { "jhSettings", "jhLeftSide/BackButton", "jhMainScene" }, new[] { "jhMainScene", "QuitButton", "jhMainScene" } };
        foreach (string[] b in buttons)
        {
            TestHost.Load(b[0], "home");
            // More is clicked on every row, including those starting on jhSettings.
            TestHost.Click("MoreButton");
            EngineHost.Click(TestHost.Find(b[1]));
            EngineHost.Step(0.1f);
            Assert.Equal(b[2], EngineHost.ActiveScene);
        }
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void JhSettingsPagesLanguagesAndTabs()
    {
        TestHost.Load("jhSettings", "home");
        bool general = TestHost.Find("GeneralPage").activeSelf;
        // The change button swaps the General and Language pages, and its sprite shows which page
        // the next click opens.
        TestHost.Click("changeButton");
        Assert.Equal(!general, TestHost.Find("GeneralPage").activeSelf);
        Assert.Equal(general, TestHost.Find("LanguagePage").activeSelf);
        Assert.Equal(general ? "languageSp" : "currencySp", TestHost.Find("changeButton").GetComponent<Image>().sprite.name);
        // Makes sure the Language page is showing before the language buttons are clicked,
        // whichever page the scene started on.
        if (!TestHost.Find("LanguagePage").activeSelf)
        {
            TestHost.Click("changeButton");
        }
        TestHost.Click("ChineseButton");
        Assert.Equal(I18n.ZH_CN, I18n.Instance.CurrentLocale);
        Assert.Equal(new Color(1, 0.5f, 0), TestHost.Find("ChineseButton/Text").GetComponent<Text>().color);
        TestHost.Click("EnglishButton");
        Assert.Equal(I18n.EN_US, I18n.Instance.CurrentLocale);
        Assert.Equal(new Color(1, 0.5f, 0), TestHost.Find("EnglishButton/Text").GetComponent<Text>().color);
        TestHost.Click("ControlTab");
        Assert.True(TestHost.Find("controlCanvas").activeSelf);
        Assert.False(TestHost.Find("optionCanvas").activeSelf);
        // The background sprite follows the tab: cantrolSp for Control, optionSp for Option.
        Assert.Equal("cantrolSp", TestHost.Find("setBG").GetComponent<Image>().sprite.name);
        TestHost.Click("OptionTab");
        Assert.True(TestHost.Find("optionCanvas").activeSelf);
        Assert.Equal("optionSp", TestHost.Find("setBG").GetComponent<Image>().sprite.name);
    }
}
