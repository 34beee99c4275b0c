/*
 * Runs the app's start screen. Start shows the version and syncs two Switch controls and a
 * language selector with the shared FYDUIState and I18n singletons. It then hides the title when
 * the current Wi-Fi SSID matches the JL or Realtek check in App. Changing the language reloads
 * mainScene, so Start runs again and reads the updated shared state. The public methods are button
 * handlers that load other scenes through LoadManager or quit, and a static flag keeps the
 * settings panel's visibility across those reloads.
 */
using UnityEngine;
using UnityEngine.UI;

//应用主场景组件
public class SydeliaMainController : MonoBehaviour
{
    public bool isWep = false;
    public Button playButton;
    public Text titleText;
    public Text versionText;

    public Text mbpsText;
    //realtek wifi,不带密码
    public string realtekWifiName = "ipcam";
    public string wifiPassword = "12345678";

    //控制模式
    public string controlScene = "VALLATROControl";
    //主场景
    public string mainScene = "VALLATROMainScene";

    //开机帮助
    public string helpScene = "VALLATROHelp";

    //设置场景
    public string settingScene = "Settings";

    //是否显示Title
    public bool isShowTitle = true;

    public Switch fixedModeSwitch;

    public Switch languageChange;
    public bool isEnglish = false;

    public bool isStaticMode = false;

    public GameObject settingBG;

    public QCSelected qcLanguageSelected;
    private float time;
    void Start()
    {
        // uiState is the same singleton as FYDUIState.Instance below; the language switch reads
        // and writes iszh_cn through this reference.
        var uiState = FYDUIState.Instance;
        Debug.Log("Update UI");

        Debug.Log("Version: " + Application.version);
        versionText.text = "Version: " + Application.version;

        //初始化 友盟统计
        Umeng.Analytics.StartWithAppKeyAndChannelId("UMENG_APP_KEY", "Android");
        Umeng.GA.StartLevel("开始界面");

        // When isStaticMode is set, the shared height mode is forced off before the switch is
        // synced, so the switch starts in the off position.
        if (isStaticMode)
        {
            FYDUIState.Instance.staticHeightMode = false;
        }

        // The listener is added only after this sync, so setting the initial state cannot run it
        // and write back to FYDUIState.
        fixedModeSwitch.isOn = FYDUIState.Instance.staticHeightMode;
        fixedModeSwitch.UpdatePosition();

        fixedModeSwitch.onValueChanged.AddListener(
        delegate (bool isOn) {
            FYDUIState.Instance.staticHeightMode = isOn;
        });

        checkWifi();


        // On means iszh_cn; toggling picks ZH_CN or EN_US and reloads mainScene so Start runs
        // again under the new locale.
        languageChange.isOn = uiState.iszh_cn;
        languageChange.UpdatePosition();

        languageChange.onValueChanged.AddListener(
        delegate (bool isOn) {
            uiState.iszh_cn = isOn;
            if (uiState.iszh_cn)
            {
                I18n.Instance.CurrentLocale = I18n.ZH_CN;
            }
            else
            {
                I18n.Instance.CurrentLocale = I18n.EN_US;
            }
            Application.LoadLevel(mainScene);
        });

        // Index mapping, shared with the listener below: 0 is EN_US, 1 is de, 2 is fr. Any other
        // locale, such as ZH_CN, leaves the selector's choice as it was.
        if (I18n.Instance.CurrentLocale == I18n.EN_US)
        {
            qcLanguageSelected.SetCurSeleted(0);
        }
        else if (I18n.Instance.CurrentLocale == I18n.de)
        {
            qcLanguageSelected.SetCurSeleted(1);
        }
        else if (I18n.Instance.CurrentLocale == I18n.fr)
        {
            qcLanguageSelected.SetCurSeleted(2);
        }
        Debug.Log("当前语言"+ I18n.Instance.CurrentLocale);
        // Restores the panel from the static g_isShowBG, which outlives the scene reload that each
        // language change triggers.
        settingBG.SetActive(g_isShowBG);

        qcLanguageSelected.changedEvent.AddListener(delegate (int flag)
        {
            // A flag outside 0 to 2 keeps the locale unchanged but still reloads the scene.
            if(flag == 0)
            {
                I18n.Instance.CurrentLocale = I18n.EN_US;
            }
            else if(flag == 1)
            {
                I18n.Instance.CurrentLocale = I18n.de;
            }
            else if(flag == 2)
            {
                I18n.Instance.CurrentLocale = I18n.fr;
            }
            Application.LoadLevel(mainScene);
        });
    }

    public void openWifiSetting()
    {
        GetComponent<NativeHelper>().OpenWifiSetting();
    }

    public void openSimulator()
    {

        LoadManager.Instance.LoadScene("Simulator");
    }

    public void openMedia()
    {
        LoadManager.Instance.LoadSceneSync("MediaBrowser");
    }

    public void play()
    {
        LoadManager.Instance.LoadSceneSync(controlScene);
    }

    public void openHelp()
    {
        LoadManager.Instance.LoadSceneSync(helpScene);
    }

    public void openSetting()
    {
        string wifi = GetComponent<NativeHelper>().GetWifiSSID().ToLower();

        LoadManager.Instance.LoadSceneSync(settingScene);


    }

    void OnApplicationFocus(bool focus)
    {
        Debug.Log("NotRightWifiController OnApplicationFocus " + focus);
        if (focus)
        {
        }
    }

    void Update()
    {

        // On Android the back key arrives as Escape and quits at once.
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Application.Quit();
            }
        }
    }

    public void Quit()
    {
        // The client is closed only when an instance exists and reports a connection.
        if (JLRemoteDevice.GetInstance() != null && JLRemoteDevice.GetInstance().isConnected)
        {
            JLRemoteDevice.GetInstance().CloseClient();
        }
        Application.Quit();
    }


    private static bool g_isFirstInit = false;

    /// <summary>
    /// Returns true and hides the title when the SSID passes either check. Otherwise it returns
    /// false and shows the title only if isShowTitle is set. Neither caller uses the result.
    /// </summary>
    private bool checkWifi()
    {
        string wifi = GetComponent<NativeHelper>().GetWifiSSID();

        Debug.Log("wifiName " + wifi);
        if (App.isJLWifi(wifi) || App.isRealtekWifi(wifi))
        {
            titleText.gameObject.SetActive(false);
            return true;
        }
        else
        {
            if (isShowTitle)
            {
                titleText.gameObject.SetActive(true);
            }
        }
        return false;
    }


    public void OnNetworkStatusChanged()
    {
        // Re-runs the SSID check so the title tracks the current network.
        checkWifi();
    }

    //设置按钮
    public void OnSettingTouch()
    {
        // The flag is computed before the toggle. For example, a hidden panel has activeSelf
        // false, so g_isShowBG becomes true, and then the panel is shown.
        g_isShowBG = !settingBG.gameObject.activeSelf;
        settingBG.gameObject.SetActive(!settingBG.gameObject.activeSelf);
    }
    /// <summary>
    /// Static, so it survives Application.LoadLevel reloads of this scene.
    /// </summary>
    private static bool g_isShowBG = false;
}
