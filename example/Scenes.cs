// The scenes of the start, built as the app's scenes and prefabs hold them: objects, the
// project's components, their public fields filled and their UI events wired.
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

public static partial class Scenes
{
    // Which of the five control screens the control scenes hold (the start's second argument).
    public static string ControlScreen = "ControlController";

    /// <summary>
    /// Control and VALLATROControl share one builder, and the three media scene names share
    /// MediaBrowser.
    /// </summary>
    public static void Register()
    {
        EngineHost.RegisterScene("VALLATROMainScene", SydeliaMain);
        EngineHost.RegisterScene("jhMainScene", JhMain);
        EngineHost.RegisterScene("jhSettings", JhSettings);
        EngineHost.RegisterScene("Control", Control);
        EngineHost.RegisterScene("VALLATROControl", Control);
        EngineHost.RegisterScene("MediaBrowser", MediaBrowser);
        EngineHost.RegisterScene("jhMediaBrowser", MediaBrowser);
        EngineHost.RegisterScene("jhMediaBrowser1", MediaBrowser);
    }

    /// <summary>
    /// Selected is orange (red 1, green 0.5, blue 0); Normal is white.
    /// </summary>
    static readonly Color Selected = new Color(1, 0.5f, 0), Normal = Color.white;

    static void SydeliaMain()
    {
        Transform canvas = Canvas();
        GameObject root = UI("SydeliaMainController", canvas);
        NativeHelper native = root.AddComponent<NativeHelper>();
        SydeliaMainController main = root.AddComponent<SydeliaMainController>();
        // The settings panel holds both switches and the language selector.
        main.settingBG = UI("SettingPanel", canvas);
        main.fixedModeSwitch = Switch("AltitudeHoldSwitch", main.settingBG.transform);
        main.languageChange = Switch("LanguageSwitch", main.settingBG.transform);
        GameObject selector = UI("LanguageSelector", main.settingBG.transform);
        main.qcLanguageSelected = selector.AddComponent<QCSelected>();
        main.qcLanguageSelected.normalColor = Normal;
        main.qcLanguageSelected.SelectedColor = Selected;
        // The array's three slots match the three language names below.
        main.qcLanguageSelected.labs = new Text[3];
        string[] languages = { "English", "Deutsch", "Français" };
        for (int i = 0; i < 3; i++)
        {
            // tag is a fresh copy for each pass; if the lambdas captured i itself, all three would
            // share that variable and see 3 after the loop.
            int tag = i;
            // GetComponentInChildren finds the button's "Text" label, because the button object
            // and its Icon hold no Text.
            main.qcLanguageSelected.labs[i] = Button(languages[i], selector.transform, () => main.qcLanguageSelected.OnFirstTouch(tag), languages[i]).GetComponentInChildren<Text>();
        }
        main.titleText = Label("WifiWarningTitle", canvas, "Please join the drone's WiFi");
        main.versionText = Label("VersionText", canvas);
        main.mbpsText = Label("MbpsText", canvas);
        main.playButton = Button("PlayButton", canvas, main.play, "Play");
        Button("MediaButton", canvas, main.openMedia, "Media");
        Button("HelpButton", canvas, main.openHelp, "Help");
        Button("SettingButton", canvas, main.OnSettingTouch, "Settings");
        Button("SettingsSceneButton", main.settingBG.transform, main.openSetting, "More settings");
        Button("SimulatorButton", canvas, main.openSimulator, "Simulator");
        Button("WifiButton", canvas, main.openWifiSetting, "WiFi");
        Button("QuitButton", canvas, main.Quit, "Quit");
        // This listener is added at run time, unlike the persistent ones on the buttons.
        native.onNetWorkStateChanged.AddListener(main.OnNetworkStatusChanged);
    }

    static void JhMain()
    {
        Transform canvas = Canvas();
        GameObject root = UI("jhMainController", canvas);
        root.AddComponent<NativeHelper>();
        jhMainController main = root.AddComponent<jhMainController>();
        // The main screen loads these scenes by name; "Control" must match a registered name.
        main.controlScene = "Control";
        main.helpScene = "jhHelp";
        main.settingScene = "jhSettings";
        main.moreOnSp = Sprite("more_on");
        main.moreOffSp = Sprite("more_off");
        main.moreBtn = Button("MoreButton", canvas, main.openMore);
        // The more button starts with the on sprite while its panel starts hidden.
        main.moreBtn.GetComponent<Image>().sprite = main.moreOnSp;
        main.moreBG = UI("MorePanel", canvas);
        main.moreBG.SetActive(false);
        main.playButton = Button("PlayButton", canvas, main.play, "Play");
        Button("MediaButton", main.moreBG.transform, main.openMedia, "Media");
        Button("HelpButton", main.moreBG.transform, main.openHelp, "Help");
        Button("SettingButton", main.moreBG.transform, main.openSetting, "Settings");
        Button("QuitButton", canvas, main.Quit, "Quit");
    }

    static void JhSettings()
    {
        Transform canvas = Canvas();
        GameObject root = UI("jhSetting", canvas);
        // Both components share the root object.
        jhSetting setting = root.AddComponent<jhSetting>();
        jhSetView view = root.AddComponent<jhSetView>();
        setting.selectColor = Selected;
        setting.normalColor = Normal;
        setting.currencyBG = UI("GeneralPage", canvas);
        setting.languageBG = UI("LanguagePage", canvas);
        // cnText and enText are the label Texts of the two language buttons.
        setting.cnText = Button("ChineseButton", setting.languageBG.transform, setting.onChinaButtonTouch, "中文").GetComponentInChildren<Text>();
        setting.enText = Button("EnglishButton", setting.languageBG.transform, setting.onEnglishButtonTouch, "English").GetComponentInChildren<Text>();
        // changeButton is read only after Fill, which makes it while the field is still empty; the
        // fields set above are left as they are.
        Fill(setting, canvas);
        setting.changeButton.onClick.AddPersistentListener(setting.onChangeButtonTouch);
        Fill(view, canvas);
        Button("OptionTab", canvas, view.OnOptionTouch, "Option");
        Button("ControlTab", canvas, view.OnControlTouch, "Control");
        // jhLeftSide has an object of its own, and its four buttons are children of that object.
        jhLeftSide side = UI("jhLeftSide", canvas).AddComponent<jhLeftSide>();
        Button("MediaButton", side.transform, side.openMedia, "Media");
        Button("SettingButton", side.transform, side.openSetting, "Settings");
        Button("HelpButton", side.transform, side.openHelp, "Help");
        Button("BackButton", side.transform, side.openBack, "Back");
    }
}
