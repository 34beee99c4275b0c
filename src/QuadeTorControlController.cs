/*
 * Runs the drone control screen. It reads the current Wi-Fi SSID to decide which chipset (JieLi or
 * Realtek) is attached, then builds that chipset's device object, protocol controller and live
 * video view, and connects. The same detect, switch and connect sequence runs on enable, on
 * regaining focus and on network changes, with SwitchHardware running before Connect so the
 * matching device singleton exists first. UI buttons forward to whichever protocol controller is
 * current, and that controller is handed the shared UI widgets. The hide_control preference hides
 * the control panel, and while it is hidden a timer and main-screen touches fade the top bar in
 * and out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class QuadeTorControlController : MonoBehaviour {

    private JLRemoteDevice _remoteDevice;
    /// <summary>
    /// Fetches the JieLi device singleton on first use and caches it, so later reads skip
    /// GetInstance.
    /// </summary>
    private JLRemoteDevice remoteDevice {
        get {
            if(null == _remoteDevice) {
                _remoteDevice = JLRemoteDevice.GetInstance();
            }
            return _remoteDevice;
        }
    }
    private NativeHelper nativeHelper;

    public CanvasGroup controlWrapper;
    public GameObject wifiWarnnigDialog;
    private bool wifiDialogShown;
    public Button showHideButton;
    public Sprite showSprite;
    public Sprite hideSprite;
    public CanvasGroup topBarGroup;
    public CanvasGroup borderGroup;

    /// <summary>
    /// Pending 5-second auto-hide of the top bar; kept so a main-screen touch can cancel it.
    /// </summary>
    public Coroutine hideCoroutine;

    /// <summary>
    /// SSID prefix that marks a Realtek drone; it is lowercased before DetectHardware compares it.
    /// </summary>
    public string realtekWifiName;

    public Transform background;
    public GameObject jieLiDeviceObj;
    public GameObject jieLiProtocolObj;
    public GameObject jieLiRTViewObj;
    public GameObject realtekDeviceObj;
    public GameObject realtekprotocolObj;
    public GameObject realtekRTViewObj;

    public Joystick leftJoystick;
    public Joystick rightJoystick;
    public Button previewButton;
    public Button photoButton;
    public Button recordButton;
    public Text usedTimeText;
    public GameObject recodingGroup; // 录像时显示的View
    public Text fpsText;

    public Button takeOffButton;
    public Button landButton;
    public Button turnOutButton;
    public Button stopButton;
    public Text delayText;
    public Button staticHeightButton;
    public Button gravityButton;
    public Button speedButton;
    public Button moreButton; // 更多菜单
    public GameObject moreMenuGroup; // 更多菜单里的按钮

    public Button revButton;
    public Button vrButton;
    public Button noHeadButton;
    public Button gyroscopeButton; 
    public Button simulatorButton;
    public Button sizeModeButton;
    public Button voiceButton;
    public Button drawingButton;
    public Text speechText;
    public Button returnButton;
    public Seekbar AILSeekbar; 
    public Seekbar ELESeekbar;
    public Seekbar RUDDSeekbar; 

    public GameObject gasJoystickGroup; 
    public GameObject dirJoystickGroup;
    public UILineRenderer uiLineRenderer;
    public Image littleDrone;

    public Text unityFPSText;
    /// <summary>
    /// Frame counter and the time of the last sample, used by Update to show frames per second when
    /// debug view is on.
    /// </summary>
    public int frames = 0;
    public float times = 0;

    public CustomDataClient dataClient;
    // 具体飞机控制器
    private ProtocolController protocolController;

    public Text consoleText;

    void Awake() {
        // Debug readouts stay visible only when App.showDebugView is set.
        if(!App.showDebugView) {
            unityFPSText.gameObject.SetActive(false);
            fpsText.gameObject.SetActive(false);
        }
    }

    // Use this for initialization
    void Start () {
        // Keeps the screen awake while flying, since touches may be rare during flight.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // Records entry to the control screen as a level start in the Umeng analytics SDK.
        Umeng.GA.StartLevel("控制界面");
    }

    public NotificationCenter.Observer observer;
    void OnEnable() {
        // Message通知回调
        NotificationCenter.Instance.AddObserver("Message", delegate (string evetName, object data) {
            // Each "Message" notification is appended as a new line of the on-screen console.
            consoleText.text += (string) data + "\n";
        });
        nativeHelper = GetComponent<NativeHelper>();
        // Wifi连接状态变化回调
        nativeHelper.onNetWorkStateChanged.AddListener(OnNetworkStateChanged);
        HideWifiWarnningDialog();
        HardwardType type = DetectHardware();
        // The JieLi stack is built here unless the detected type is Realtek.
        SwitchHardware(type == HardwardType.Realtek ? type : HardwardType.JieLi);
        // Connect gets the detected type, not the switched one, so with no known Wi-Fi (None) the
        // JieLi stack is built but no connection is started.
        Connect(type);
        // PlayerPrefs.GetInt returns 0 for a missing key, so on first run the control panel is
        // shown.
        int hide = PlayerPrefs.GetInt("hide_control");
        Debug.Log("hide = " + hide);
        if(hide == 1) { // 隐藏控制面板
            controlWrapper.alpha = 0;
            controlWrapper.gameObject.SetActive(false);
            showHideButton.GetComponentInChildren<Text>().text = "Off";
            // With the panel hidden, the top bar also fades out after 5 seconds.
            hideCoroutine = StartCoroutine(ScheduleHideViews());
        } else {
            controlWrapper.alpha = 1;
            controlWrapper.gameObject.SetActive(true);
            showHideButton.GetComponentInChildren<Text>().text = "On";
        }

        moreMenuGroup.SetActive(false);
        // Every handler reads protocolController when clicked, not when registered, so it follows
        // whichever controller SwitchHardware last installed; the null checks cover clicks before
        // any controller exists.
        photoButton.onClick.AddListener(()=> {
            if(protocolController != null) {
                protocolController.OnPhotoClick(photoButton);
            }
        });
        recordButton.onClick.AddListener(()=> {
            if (protocolController != null) {
                protocolController.OnRecordClick(recordButton);
            }
        });

        takeOffButton.onClick.AddListener(() =>
        {
            if (protocolController != null)
            {
                protocolController.TakeOff();
            }
        });

        landButton.onClick.AddListener(() =>
            {
                if (protocolController != null)
                {
                    protocolController.Land();
                }
            });

        turnOutButton.onClick.AddListener(() =>
            {
                if (protocolController != null)
                {
                    protocolController.TurnOut();
                }
            });

        stopButton.onClick.AddListener(() =>
            {
                if (protocolController != null)
                {
                    protocolController.Stop();
                }
            });

        staticHeightButton.onClick.AddListener(()=> {
            if (protocolController != null) {
                protocolController.OnStaticHeightClick(staticHeightButton);
            }
        });

        gravityButton.onClick.AddListener(()=> {
            if (protocolController != null) {
                protocolController.OnGravityClick(gravityButton);
            }
        });

        moreButton.onClick.AddListener(() =>
        {
            // Toggles the extra-buttons menu, which starts closed.
            if(moreMenuGroup.activeSelf) {
                moreMenuGroup.SetActive(false);
            } else {
                moreMenuGroup.SetActive(true);
            }
        });

        revButton.onClick.AddListener(() =>
        {
            if (protocolController != null)
            {
                protocolController.OnRevButtonClick(revButton);
            }
        });

        vrButton.onClick.AddListener(() =>
        {
            if (protocolController != null)
            {
                protocolController.OnVRButtonClick(vrButton);
            }
        });

        noHeadButton.onClick.AddListener(() =>
        {
            if (protocolController != null)
            {
                protocolController.OnNoHeadButtonClick(noHeadButton);
            }
        });

        gyroscopeButton.onClick.AddListener(() =>
        {
            if (protocolController != null)
            {
                protocolController.OnGyroscopeButtonClick(gyroscopeButton);
            }
        });

        speedButton.onClick.AddListener(() =>
        {
            if (protocolController != null)
            {
                protocolController.OnSpeedButtonClick(speedButton);
            }
        });

        sizeModeButton.onClick.AddListener(() =>
        {
            if (protocolController != null)
            {
                protocolController.OnSizeModeButtonClick(sizeModeButton);
            }
        });

        drawingButton.onClick.AddListener(() =>
        {
            if (protocolController != null)
            {
                protocolController.OnDrawingModeButtonClick(drawingButton);
            }
        });

        voiceButton.onClick.AddListener(() =>
        {
            if (protocolController != null)
            {
                protocolController.OnVoiceButtonClick(voiceButton);
            }
        });

        // returnButton may be unassigned, so its listener is only added when it exists.
        if(returnButton) {
            returnButton.onClick.AddListener(()=> {
                if(protocolController != null) {
                    protocolController.OnReturnBackButtonClick(returnButton);
                }
            });
        }

    }

    void OnDisable() {
        // Listeners are removed here because OnEnable adds them again; without this, each
        // disable/enable cycle would stack duplicate handlers and one click would fire several
        // commands.
        NotificationCenter.Instance.RemoveObserver("Message");
        GetComponent<NativeHelper>().onNetWorkStateChanged.RemoveAllListeners();
        foreach (Button button in new Button[] { photoButton, recordButton, takeOffButton, landButton, turnOutButton,
            stopButton, staticHeightButton, gravityButton, moreButton, revButton, vrButton, noHeadButton, gyroscopeButton,
            speedButton, sizeModeButton, drawingButton, voiceButton, returnButton }) {
            // Skips unassigned buttons such as an absent returnButton.
            if (button) {
                button.onClick.RemoveAllListeners();
            }
        }
    }

    void OnApplicationFocus(bool focus) {
        Debug.Log("OnApplicationFocus " + focus);
        if(focus) {
            // On returning to the app the Wi-Fi may have changed, so detection reruns; it updates
            // App.hardware, which is then read instead of the return value.
            DetectHardware();
            // With no recognised network nothing is switched or connected.
            if (HardwardType.None != App.hardware) {
                SwitchHardware(App.hardware);
                Connect(App.hardware);
            }
        }
    }

    void Update() {
        if(App.showDebugView) {
            frames++;
            // Shows how many frames ran in the last second or more; e.g. 58 frames counted when
            // 1.02 s have passed since the last sample shows "Unity FPS: 58" and the count
            // restarts.
            if (Time.timeSinceLevelLoad - times >= 1) {
                unityFPSText.text = "Unity FPS: " + frames;
                frames = 0;
                times = Time.timeSinceLevelLoad;
            }
        }
    }

    bool isJLWifi(string wifiName) {
        return App.isJLWifi(wifiName);
    }

    /// <summary>
    /// Classifies the connected Wi-Fi and stores the result in App.hardware, which
    /// OnApplicationFocus and OpenSetting also read. JieLi names are checked first, then the
    /// Realtek prefix. App.preWifiName is updated only for a recognised network.
    /// </summary>
    HardwardType DetectHardware() {
        App.currentWifiName = nativeHelper.GetWifiSSID();
        string ssid = nativeHelper.GetWifiSSID();
        Debug.Log("wifi name: " + ssid);
        if (isJLWifi(ssid)) {
            Debug.Log("杰理的wifi");
            App.hardware = HardwardType.JieLi;
            App.preWifiName = nativeHelper.GetWifiSSID();
        } else if (ssid.StartsWith(realtekWifiName.ToLower())) {
            Debug.Log("Realtek的wifi");
            App.hardware = HardwardType.Realtek;
            App.preWifiName = nativeHelper.GetWifiSSID();
        } else {
            Debug.Log("未知wifi ");
            // Leaving a JieLi network marks its device disconnected, so the next Connect on JieLi
            // Wi-Fi creates a new client.
            if (HardwardType.JieLi == App.hardware) {
                remoteDevice.isConnected = false;
            }
            App.hardware = HardwardType.None;
        }
        return App.hardware;
    }

    /// <summary>
    /// Makes the objects for the given chipset exist and removes the other chipset's objects. A
    /// controller of the same chipset is kept, so repeated calls only rewire UI references. A None
    /// type changes nothing but that rewiring.
    /// </summary>
    void SwitchHardware(HardwardType type) {
        if (HardwardType.JieLi == type) {
            // Only one chipset's device singleton may live at a time, so the other one is
            // destroyed before this one is created.
            if (null != RealtekRemoteDevice.GetInstance()) {
                RealtekRemoteDevice.GetInstance().Destroy();
            }
            if (null == JLRemoteDevice.GetInstance()) {
                Instantiate(jieLiDeviceObj);
            }
            // The protocol controller is built once per chipset; switching chipset destroys the
            // other one's controller and video view.
            if (protocolController is Realtek_SYSAREN_Controller) {
                // The video view is a separate object, not a child of the controller, so it must
                // be destroyed on its own.
                Destroy(((Realtek_SYSAREN_Controller)protocolController).rtPlayControl.gameObject);
                Destroy(protocolController.gameObject);
                protocolController = null;
            }
            if(null == protocolController) {
                GameObject controllerObj = Instantiate(jieLiProtocolObj);
                Helicopter_SYSAREN_Controller controller = controllerObj.GetComponent<Helicopter_SYSAREN_Controller>();
                controller.leftJoystick = leftJoystick;
                controller.rightJoystick = rightJoystick;
                controller.recodingGroup = recodingGroup;
                protocolController = controller;
                GameObject rtViewObj = Instantiate(jieLiRTViewObj);
                // SetParent keeps world transform by default, so zero offsets make the rect match
                // its anchors and the scale is reset to 1 inside the background.
                rtViewObj.transform.SetParent(background);
                RectTransform rt = rtViewObj.GetComponent<RectTransform>();
                rt.offsetMin = new Vector2(0, 0);
                rt.offsetMax = new Vector2(0, 0);
                rt.localScale = new Vector3(1, 1, 1);
                controller.rtPlayControl = rtViewObj.GetComponent<JLRTPlayControl>();
                controller.rtPlayControl.fpsText = fpsText;
                // JieLi video shows no recording time or delay readout, so those texts are hidden;
                // only the Realtek branch receives them.
                usedTimeText.gameObject.SetActive(false);
                delayText.gameObject.SetActive(false);


                // A JieLi controller starts paused when the control panel was left hidden,
                // matching OnHideControlButtonClick.
                int hide = PlayerPrefs.GetInt("hide_control");
                if (hide == 1) {
                    controller.pause = true;
                } else {
                    controller.pause = false;
                }
            }
        } else if (HardwardType.Realtek == type) {
            if (null != JLRemoteDevice.GetInstance()) {
                JLRemoteDevice.GetInstance().Destroy();
            }
            if (null == RealtekRemoteDevice.GetInstance()) {
                Instantiate(realtekDeviceObj);
            }
            if (protocolController is Helicopter_SYSAREN_Controller) {
                Destroy(((Helicopter_SYSAREN_Controller)protocolController).rtPlayControl.gameObject);
                Destroy(protocolController.gameObject);
                protocolController = null;
            }
            if(null == protocolController) {
                GameObject controllerObj = Instantiate(realtekprotocolObj);
                Realtek_SYSAREN_Controller controller = controllerObj.GetComponent<Realtek_SYSAREN_Controller>();
                controller.leftJoystick = leftJoystick;
                controller.rightJoystick = rightJoystick;
                controller.recodingGroup = recodingGroup;
                controller.usedTimeText = usedTimeText;
                protocolController = controller;
                GameObject rtViewObj = Instantiate(realtekRTViewObj);
                rtViewObj.transform.SetParent(background);
                RectTransform rt = rtViewObj.GetComponent<RectTransform>();
                rt.offsetMin = new Vector2(0, 0);
                rt.offsetMax = new Vector2(0, 0);
                rt.localScale = new Vector3(1, 1, 1);
                controller.rtPlayControl = rtViewObj.GetComponent<RealtekRTPlayControl>();
                controller.rtPlayControl.fpsText = fpsText;
                controller.rtPlayControl.delayText = delayText;
            }
        }

        // Shared widgets are assigned on every call, whether the controller is new or kept.
        if (protocolController != null) {
            protocolController.recordButton = recordButton;
            protocolController.showHideButton = showHideButton;
            protocolController.landButton = landButton;
            protocolController.takeOffButton = takeOffButton;
            protocolController.turnOutButton = turnOutButton;
            protocolController.stopButton = stopButton;
            protocolController.revButton = revButton;
            protocolController.vrButton = vrButton;
            protocolController.noHeadButton = noHeadButton;
            protocolController.gyroscopeButton = gyroscopeButton;
            protocolController.speedButton = speedButton;
            protocolController.gravityButton = gravityButton;
            protocolController.staticHeightButton = staticHeightButton;
            protocolController.sizeModeButton = sizeModeButton;
            protocolController.voiceButton = voiceButton;
            protocolController.drawingButton = drawingButton;
            protocolController.speechText = speechText;

            protocolController.AILSeekbar = AILSeekbar;
            protocolController.ELESeekbar = ELESeekbar;
            protocolController.RUDDSeekbar = RUDDSeekbar;

            protocolController.gasJoystickGroup = gasJoystickGroup;
            protocolController.dirJoystickGroup = dirJoystickGroup;
            protocolController.uiLineRenderer = uiLineRenderer;
            protocolController.littleDrone = littleDrone;
            protocolController.dataClient = dataClient;
            protocolController.returnButton = returnButton;
        }

    }

    /// <summary>
    /// Starts communication for the detected chipset; a None type does nothing.
    /// </summary>
    void Connect(HardwardType type) {
        if (HardwardType.JieLi == type) {
            // A client is created only while disconnected, so repeated calls from focus and
            // network events do not open a second one.
            if (!remoteDevice.isConnected) {
                remoteDevice.CreateClient();
                if (wifiDialogShown) {
                    HideWifiWarnningDialog();
                }
            }
        } else if(HardwardType.Realtek == type) {
            if (wifiDialogShown) {
                HideWifiWarnningDialog();
            }
            if (null != RealtekRemoteDevice.GetInstance()) {
                // On Realtek the drone's clock is set; the callback logs the error text when
                // present, otherwise the returned message.
                RealtekRemoteDevice.GetInstance().SetTime(delegate (string error, string msg) {
                    if (!string.IsNullOrEmpty(error)) {
                        Debug.LogError(error);
                    } else {
                        Debug.Log("设置时间:" + msg);
                    }
                });

            }
        }
    }


    public void ShowWifiWarnningDialog() {
    }

    public void HideWifiWarnningDialog() {
    }


    public void OnNetworkStateChanged() {
        // The SSID is read here only for the log; DetectHardware reads it again.
        string ssid = GetComponent<NativeHelper>().GetWifiSSID();
        Debug.Log("当前SSID " + ssid);
        HardwardType type = DetectHardware();
        // An unrecognised network shows the Wi-Fi warning instead of switching hardware.
        if (HardwardType.None == type) {
            if (!wifiDialogShown) {
                ShowWifiWarnningDialog();
            }
        } else {
            SwitchHardware(type);
            Connect(type);
        }
    }

    public void OpenMediaBrowserScene() {
        LoadManager.Instance.LoadSceneSync("MediaBrowser");
    }

    public void OnBack() {
        LoadManager.Instance.Back(false);
    }

    public void OpenSimulatorScene() {
        LoadManager.Instance.LoadScene("Simulator");
    }

    /// <summary>
    /// Realtek has its own settings scene; JieLi and undetected hardware both open the shared one.
    /// </summary>
    public void OpenSetting() {
        if (App.hardware == HardwardType.JieLi) {
            Application.LoadLevel("Settings");
        } else if (App.hardware == HardwardType.Realtek) {
            Application.LoadLevel("RealtekSettings");
        } else {
            Application.LoadLevel("Settings");
        }
    }

    // 显示/隐藏控制面板
    public void OnHideControlButtonClick() {
        // Flips the stored hide_control flag and applies the new state to the panel and button
        // label.
        int hide = PlayerPrefs.GetInt("hide_control");
        if (hide == 1) {
            PlayerPrefs.SetInt("hide_control", 0);
            controlWrapper.alpha = 1;
            controlWrapper.gameObject.SetActive(true);
            showHideButton.GetComponentInChildren<Text>().text = "On";
            // Only the JieLi controller is paused while the panel is hidden.
            if (protocolController is Helicopter_SYSAREN_Controller) {
                protocolController.pause = false;
            }
        } else {
            PlayerPrefs.SetInt("hide_control", 1);
            controlWrapper.alpha = 0;
            controlWrapper.gameObject.SetActive(false);
            hideCoroutine = StartCoroutine(ScheduleHideViews());
            showHideButton.GetComponentInChildren<Text>().text = "Off";
            if (protocolController is Helicopter_SYSAREN_Controller) {
                protocolController.pause = true;
            }
        }
        if (protocolController != null) {
            // The new state is read back from PlayerPrefs, so the controller receives the value
            // just stored.
            protocolController.OnControlWrapperHide(PlayerPrefs.GetInt("hide_control") == 1);
        }
    }


    public void HideViews() {
        // The top bar fades only while the control panel is hidden; otherwise it stays visible.
        if (!controlWrapper.gameObject.activeSelf) {
            topBarGroup.alpha = 0;
            borderGroup.alpha = 0;
            Button[] buttons = topBarGroup.GetComponentsInChildren<Button>();
            foreach (Button button in buttons) {
                // Invisible buttons are also made non-interactable so taps on the faded bar do
                // nothing.
                button.interactable = false;
            }
        }
    }

    public void ShowViews() {
        if (!controlWrapper.gameObject.activeSelf) {
            topBarGroup.alpha = 1;
            borderGroup.alpha = 1;
            Button[] buttons = topBarGroup.GetComponentsInChildren<Button>();
            foreach (Button button in buttons) {
                // In VR mode the show/hide button stays disabled even when the bar is shown.
                if(button == showHideButton && protocolController != null && protocolController.vrMode) {
                    button.interactable = false;
                    continue;
                }
                button.interactable = true;
            }
        }
    }

    public IEnumerator ScheduleHideViews() {
        // Waits 5 seconds, then fades the top bar unless the control panel was shown meanwhile.
        yield return new WaitForSeconds(5);
        HideViews();
    }


    public void OnTouchedMain() {
        Debug.Log("OnTouchedMain");
        // Cancels a pending auto-hide so it cannot hide the bar the user just toggled.
        if (null != hideCoroutine) {
            StopCoroutine(hideCoroutine);
        }
        // The bar's alpha tells its current state: 0 means faded, so a touch shows it, otherwise a
        // touch hides it.
        if (topBarGroup.alpha == 0) {
            ShowViews();
        } else {
            HideViews();
        }

    }
}
