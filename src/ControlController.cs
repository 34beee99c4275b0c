/*
 * Runs the flight control screen. It reads the current Wi-Fi SSID to pick a JieLi or Realtek chip
 * and keeps only that chip's device singleton. It then builds the matching protocol controller and
 * live-view prefab, hands it this screen's buttons and bars, and connects. That sequence
 * (DetectHardware, SwitchHardware, Connect) runs on enable, on regained focus and on network
 * changes, and most buttons forward to whichever protocolController is current. The PlayerPrefs
 * key "hide_control" stores whether the control panel is hidden; it is read on enable, toggled by
 * the show/hide button, and also drives the JieLi controller's pause flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Umeng;

using UnityEngine;
using UnityEngine.UI;
using LitJson;
using JL;

public class ControlController : MonoBehaviour
{
    JLRemoteDevice _remoteDevice;

    public string controlScene = "Control";

    public bool isDefaultVGA = true; //控制界面默认清晰度 false标清 true高清

    public RectTransform imgsRect;

    /// <summary>
    /// These two bytes are copied to the JieLi controller in SwitchHardware; the Realtek controller
    /// never receives them.
    /// </summary>
    public byte HEAD = 0x66;
    public byte END = 0x99;

    public string mediaScene = "MediaBrowser";

    NativeHelper nativeHelper;

    public CanvasGroup controlWrapper;

    public GameObject wifiWarnnigDialog;

    bool wifiDialogShown = false;

    public Button showHideButton;
    public Sprite showSprite;
    public Sprite hideSprite;

    public CanvasGroup topBarGroup;
    public CanvasGroup borderGroup;

    /// <summary>
    /// Handle of the latest 5-second ScheduleHideViews run, kept so OnTouchedMain can stop it
    /// before toggling the bars itself.
    /// </summary>
    public Coroutine hideCoroutine;

    /// <summary>
    /// Fetches the JieLi singleton on first use and caches it; while GetInstance returns null, each
    /// access asks again. Connect and DetectHardware touch it only on JieLi paths.
    /// </summary>
    JLRemoteDevice remoteDevice
    {
        get
        {
            if (_remoteDevice == null)
            {
                _remoteDevice = JLRemoteDevice.GetInstance();
            }
            return _remoteDevice;
        }
    }

    public string realtekWifiName;

    //根布局
    public Transform background;

    //设备对象
    public GameObject jieLiDeviceObj, jieLiProtocolObj, jieLiRTViewObj, realtekDeviceObj, realtekprotocolObj, realtekRTViewObj;

    public Joystick leftJoystick, rightJoystick;
    public Button previewButton, photoButton, recordButton;
    public Text usedTimeText;
    public GameObject recodingGroup;
    public Text fpsText;

    public Button takeOffButton, landButton, turnOutButton, stopButton;

    public Text delayText;

    public Button staticHeightButton, gravityButton, speedButton, moreButton;

    public GameObject moreMenuGroup;

    public Button revButton, vrButton, noHeadButton, gyroscopeButton;

    public Button simulatorButton, sizeModeButton, voiceButton, drawingButton;

    public Text speechText;

    public Button returnButton;

    public Seekbar AILSeekbar, ELESeekbar, RUDDSeekbar;

    public GameObject gasJoystickGroup, dirJoystickGroup;
    public UILineRenderer uiLineRenderer;

    public Image littleDrone;
    ProtocolController protocolController;

    public Text consoleText;

    public Text unityFPSText;
    /// <summary>
    /// Frame count and the level time of the last readout, used by Update for the once-per-second
    /// debug FPS label.
    /// </summary>
    public int frames = 0;
    public float times = 0;

    public CustomDataClient dataClient;

    public NotificationCenter.Observer observer;

    /// <summary>
    /// Inspector defaults: isDefaultHide forces "hide_control" to 1 on every enable, while the
    /// speed, height and 1080 flags are handed to the JieLi controller only.
    /// </summary>
    public bool isShowMore = false;
    public bool isDefaultHide = false;
    public bool isDefaultLowSpeed = false;
    public bool isOpen1080 = false;
    public bool isStaticHeight = false;

    bool isIphoneX = false;

    public Seekbar CloudSeekbar;

    public GameObject CenterGroup;
    public Button CloduButton;

    /// <summary>
    /// Hides both FPS labels when the debug view is off; Update then skips the counting as well.
    /// </summary>
    void Awake()
    {
        if (!App.showDebugView)
        {
            unityFPSText.gameObject.SetActive(false);
            fpsText.gameObject.SetActive(false);
        }
    }

    // Use this for initialization
    void Start()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        GA.StartLevel("控制界面");
    }

    /// <summary>
    /// Everything registered here is removed again in OnDisable, so a disable/enable cycle does not
    /// stack duplicate listeners.
    /// </summary>
    void OnEnable()
    {
        Debug.Log("iphonex111" + imgsRect.rect.size.x + "s" + imgsRect.rect.size.y);
        // Appends each "Message" notification payload to the console on its own line; the payload
        // is cast straight to string.
        NotificationCenter.Instance.AddObserver("Message", (evetName, data) =>
        {
            consoleText.text = consoleText.text+(string)data+"\n";
        });

        nativeHelper = GetComponent<NativeHelper>();
        nativeHelper.onNetWorkStateChanged.AddListener(OnNetworkStateChanged);
        HideWifiWarnningDialog();

        // This overwrites the saved preference before it is read below, so with isDefaultHide set
        // the screen always starts hidden.
        if (isDefaultHide)
        {
            PlayerPrefs.SetInt("hide_control", 1);
        }
        // Order matters: SwitchHardware must create the device singleton and protocolController
        // before Connect uses them, and it has already set the JieLi pause flag from the same
        // "hide_control" key.
        HardwardType type = DetectHardware();
        SwitchHardware(type);
        Connect(type);
       
        // An unset key reads as 0, so the panel shows by default. Hidden mode also schedules the
        // top and border bars to fade after 5 s.
        var hide = PlayerPrefs.GetInt("hide_control");
        Debug.Log("hide = " + hide);
        if (hide == 1)
        {
            controlWrapper.alpha = 0;
            controlWrapper.gameObject.SetActive(false);
            showHideButton.GetComponentInChildren<Text>().text = "Off";
            hideCoroutine = StartCoroutine(ScheduleHideViews());
        }
        else
        {
            controlWrapper.alpha = 1;
            controlWrapper.gameObject.SetActive(true);
            showHideButton.GetComponentInChildren<Text>().text = "On";
        }
        moreMenuGroup.SetActive(isShowMore);
        // type is the value detected in this OnEnable and is captured by the lambda, so a later
        // hardware switch does not change this check until the component is enabled again. For
        // Realtek the overlays are transparent while OnPhotoClick runs, and TakePhotoSuc restores
        // them 0.05 s later.
        photoButton.onClick.AddListener(()=> {
            if (protocolController != null)
            {
                if (type == HardwardType.Realtek)
                {
                    controlWrapper.alpha = 0;
                    topBarGroup.alpha = 0;
                    Invoke("TakePhotoSuc", 0.05f);
                    
                }
                protocolController.OnPhotoClick(photoButton);
            }
        });

        recordButton.onClick.AddListener(()=> {
            if (protocolController != null)
            {
                protocolController.OnRecordClick(recordButton);
            }
        });

        // Each handler null-checks protocolController because it stays null until SwitchHardware
        // builds one.
        takeOffButton.onClick.AddListener(() => {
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

        staticHeightButton.onClick.AddListener(() => {
            if (protocolController != null)
            {
                protocolController.OnStaticHeightClick(staticHeightButton);
            }
        });

        gravityButton.onClick.AddListener(() => {
            if (protocolController != null)
            {
                protocolController.OnGravityClick(gravityButton);
            }
        });

        // The more menu and ELESeekbar share screen space: showing one hides the other.
        moreButton.onClick.AddListener(() => {
            if (moreMenuGroup.activeSelf)
            {
                moreMenuGroup.SetActive(false);
                ELESeekbar.gameObject.SetActive(true);
            }
            else
            {
                moreMenuGroup.SetActive(true);
                ELESeekbar.gameObject.SetActive(false);
            }
                
        });

        revButton.onClick.AddListener(()=> {
            if (protocolController != null)
            {
                protocolController.OnRevButtonClick(revButton);
            }
        });

        vrButton.onClick.AddListener(() => {
            if (protocolController != null)
            {
                protocolController.OnVRButtonClick(vrButton);
            }
        });

        noHeadButton.onClick.AddListener(() => {
            if (protocolController != null)
            {
                protocolController.OnNoHeadButtonClick(noHeadButton);
            }
        });

        gyroscopeButton.onClick.AddListener(() => {
            if (protocolController != null)
            {
                protocolController.OnGyroscopeButtonClick(gyroscopeButton);
            }
        });

        speedButton.onClick.AddListener(()=> {
            if (protocolController != null)
            {
                protocolController.OnSpeedButtonClick(speedButton);
            }
        });

        sizeModeButton.onClick.AddListener(()=> {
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

        voiceButton.onClick.AddListener(() => {
            if (protocolController != null)
            {
                protocolController.OnVoiceButtonClick(voiceButton);
            }  
        });

        // returnButton is optional; Unity's object bool check skips it when it is unassigned or
        // destroyed.
        if (returnButton)
        {
            returnButton.onClick.AddListener(() => {
                if (protocolController != null)
                {
                    protocolController.OnReturnBackButtonClick(returnButton);
                }
            });
        }
    }

    void OnDisable()
    {
        // Removes the "Message" observer by name and every network listener on NativeHelper, not
        // only the one OnEnable added.
        NotificationCenter.Instance.RemoveObserver("Message");
        GetComponent<NativeHelper>().onNetWorkStateChanged.RemoveAllListeners();
        // OnEnable adds the buttons' listeners again.
        foreach (Button button in new Button[] { photoButton, recordButton, takeOffButton, landButton, turnOutButton,
            stopButton, staticHeightButton, gravityButton, moreButton, revButton, vrButton, noHeadButton, gyroscopeButton,
            speedButton, sizeModeButton, drawingButton, voiceButton, returnButton })
        {
            // Keeps an unassigned optional button such as returnButton from throwing.
            if (button)
            {
                button.onClick.RemoveAllListeners();
            }
        }
    }

    /// <summary>
    /// The SSID may have changed while the app was in the background, so hardware is detected
    /// again. The return value is ignored because DetectHardware also stores it in App.hardware.
    /// </summary>
    void OnApplicationFocus(bool focus)
    {
        Debug.Log("OnApplicationFocus "+focus);
        if (focus)
        {
            DetectHardware();
            if (App.hardware != HardwardType.None)
            {
                SwitchHardware(App.hardware);
                Connect(App.hardware);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (App.showDebugView)
        {
            frames++;
            // Counts frames until at least one second of level time has passed, then shows the
            // count and starts a new window; e.g. 58 frames in 1.02 s shows "Unity FPS: 58".
            if (Time.timeSinceLevelLoad - times >= 1.0f)
            {
                unityFPSText.text = "Unity FPS: " + frames;
                frames = 0;
                times = Time.timeSinceLevelLoad;
            }
        }
    }

    bool isJLWifi(string wifiName)
    {
        return App.isJLWifi(wifiName);
    }

    /// <summary>
    /// Classifies the SSID as JieLi, Realtek or unknown, recording the name in App.preWifiName for
    /// the first two. An unknown SSID falls back to JieLi, so every path returns JieLi or Realtek.
    /// If JieLi was already current, its device is first marked disconnected, so the next Connect
    /// creates a fresh client.
    /// </summary>
    HardwardType DetectHardware()
    {
        App.currentWifiName = nativeHelper.GetWifiSSID();
        var name = nativeHelper.GetWifiSSID();
        Debug.Log("wifi name: " + name);
        if (isJLWifi(name))
        {
            Debug.Log("杰理的wifi");
            App.hardware = HardwardType.JieLi;
            App.preWifiName = nativeHelper.GetWifiSSID();
        }else if (App.isRealtekWifi(name))
        {
            Debug.Log("Realtek的wifi");
            App.hardware = HardwardType.Realtek;
            App.preWifiName = nativeHelper.GetWifiSSID();
        }
        else
        {
            Debug.Log("未知wifi ");

            if (App.hardware == HardwardType.JieLi)
            {
                remoteDevice.isConnected = false;
            }
            App.hardware = HardwardType.JieLi;
        }
            
        return App.hardware;
    }

    /// <summary>
    /// Makes the requested chip the only active one: it destroys the other chip's device singleton,
    /// instantiates this chip's device prefab when no instance exists, and replaces a controller of
    /// the other type along with its live view. A controller of the right type is kept, so repeated
    /// calls from focus or network events do not rebuild it.
    /// </summary>
    void SwitchHardware(HardwardType type)
    {
        if (type == HardwardType.JieLi)
        {
            if (RealtekRemoteDevice.GetInstance() != null)
            {
                RealtekRemoteDevice.GetInstance().Destroy();
            }

            if (JLRemoteDevice.GetInstance() == null)
            {
                Instantiate(jieLiDeviceObj);
            }

            // The other chip's controller and live view go with its device.
            if (protocolController is Realtek_SYSAREN_Controller)
            {
                Destroy(((Realtek_SYSAREN_Controller)protocolController).rtPlayControl.gameObject);
                Destroy(protocolController.gameObject);
                protocolController = null;
            }

            if (protocolController == null)
            {
                var protocolObj = Instantiate(jieLiProtocolObj);

                JL_SYSAREN_Controller controller = protocolObj.GetComponent<JL_SYSAREN_Controller>();
                controller.leftJoystick = leftJoystick;
                controller.rightJoystick = rightJoystick;
                controller.recodingGroup = recodingGroup;
                controller.controlScene = controlScene;
                controller.isDefaultVGA = isDefaultVGA;

                // isOpen1080 is only ever switched on here, so once a 1080 SSID has been seen it
                // stays set for later rebuilds by this component.
                if (App.isJL1080Wifi(nativeHelper.GetWifiSSID()))
                {
                    isOpen1080 = true;
                }
                controller.isOpen1080 = isOpen1080;
                JLBridge.Open1080(isOpen1080);

                controller.HEAD = HEAD;
                controller.END = END;

                controller.isDefaultLowSpeed = isDefaultLowSpeed;
                controller.isStaticHeight = isStaticHeight;

                controller.CloudSeekbar = CloudSeekbar;
                controller.CLoudButton = CloduButton;
                protocolController = controller;

                // The live view is stretched to fill background: zero offsets fit the parent's
                // anchors. Scale is reset because SetParent keeps world scale by default.
                var rtObj = Instantiate(jieLiRTViewObj);
                rtObj.transform.SetParent(background);
                var rect = rtObj.GetComponent<RectTransform>();
                rect.offsetMin = new Vector2(0, 0);
                rect.offsetMax = new Vector2(0, 0);
                rect.localScale = new Vector3(1, 1, 1);

                Debug.Log("iphonex111 scale");
                // Only when isIphoneX is set is the view stretched vertically by 1.33125.
                if (isIphoneX)
                {
                    rect.localScale = new Vector3(1, 1.33125f, 1);
                }
                    
                controller.rtPlayControl = rtObj.GetComponent<JLRTPlayControl>();
                controller.rtPlayControl.fpsText = fpsText;

                // JieLi uses neither the recording-time nor the delay label; the Realtek branch
                // hands both to its objects instead.
                usedTimeText.gameObject.SetActive(false);
                delayText.gameObject.SetActive(false);

                // The pause flag mirrors the saved hide state: hidden controls mean a paused JieLi
                // controller.
                var hide = PlayerPrefs.GetInt("hide_control");
                if (hide == 1)
                {
                    controller.pause = true;
                }
                else
                {
                    controller.pause = false;
                }
            }
        }
        else if (type == HardwardType.Realtek)
        {
            // Mirror of the JieLi branch: the JieLi device singleton is destroyed first, so only
            // one chip's device exists.
            if (JLRemoteDevice.GetInstance() != null)
            {
                JLRemoteDevice.GetInstance().Destroy();
            }

            if (RealtekRemoteDevice.GetInstance() == null)
            {
                Instantiate(realtekDeviceObj);
            }

            if (protocolController is JL_SYSAREN_Controller)
            {
                Destroy(((JL_SYSAREN_Controller)protocolController).rtPlayControl.gameObject);
                Destroy(protocolController.gameObject);
                protocolController = null;
            }

            if (protocolController == null)
            {
                // The Realtek controller gets usedTimeText but none of the JieLi-only settings
                // (HEAD, END, 1080, speed, height, cloud controls).
                var protocolObj = Instantiate(realtekprotocolObj);
                Realtek_SYSAREN_Controller controller = protocolObj.GetComponent<Realtek_SYSAREN_Controller>();
                controller.leftJoystick = leftJoystick;
                controller.rightJoystick = rightJoystick;
                controller.recodingGroup = recodingGroup;
                controller.controlScene = controlScene;
                controller.isDefaultVGA = isDefaultVGA;

                controller.usedTimeText = usedTimeText;

                protocolController = controller;

                var rtObj = Instantiate(realtekRTViewObj);
                rtObj.transform.SetParent(background);
                var rect = rtObj.GetComponent<RectTransform>();
                rect.offsetMin = new Vector2(0, 0);
                rect.offsetMax = new Vector2(0, 0);
                rect.localScale = new Vector3(1, 1, 1);

                controller.rtPlayControl = rtObj.GetComponent<RealtekRTPlayControl>();
                controller.rtPlayControl.fpsText = fpsText;
                controller.rtPlayControl.delayText = delayText;
            }
        }

        // Shared references are reassigned on every call, including when the existing controller
        // was kept.
        if (protocolController != null)
        {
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
    /// For JieLi a client is created only while the device reports no connection, so repeated calls
    /// do not open a second one. For Realtek no client is created here; SetTime is sent and its
    /// result logged, with a non-empty error string meaning failure.
    /// </summary>
    void Connect(HardwardType type)
    {
       
        if (type == HardwardType.JieLi)
        {
            if (!remoteDevice.isConnected)
            {
                remoteDevice.CreateClient();
                if (wifiDialogShown)
                {
                    HideWifiWarnningDialog();
                }
            }
        }
        else if (type == HardwardType.Realtek)
        {
            if (wifiDialogShown)
            {
                HideWifiWarnningDialog();
            }

            if (RealtekRemoteDevice.GetInstance() != null)
            {
                RealtekRemoteDevice.GetInstance().SetTime((error, msg) =>
                {
                    if (!String.IsNullOrEmpty(error))
                    {
                        Debug.LogError(error);
                    }
                    else
                    {
                        Debug.Log("设置时间:"+msg);
                    }
                });
            }
        }
    }

    public void ShowWifiWarnningDialog()
    {
    }

    public void HideWifiWarnningDialog()
    {
    }

    /// <summary>
    /// Shows a toast, waits 15 s and asks the Realtek controller to reconnect. It must run while
    /// protocolController is a Realtek controller; OnNetworkStateChanged starts it right after
    /// SwitchHardware(Realtek), which ensures that.
    /// </summary>
    public IEnumerator ReConnectRealteck()
    {
        Realtek_SYSAREN_Controller controller = protocolController as Realtek_SYSAREN_Controller;
        controller.ShowToast("链接上WiFi！");
        yield return new WaitForSeconds(15);
        controller.ReConnectRealteck();
    }

    /// <summary>
    /// A network change reruns detection. JieLi connects at once, while Realtek goes through the
    /// delayed ReConnectRealteck instead of Connect, so SetTime is not sent on this path.
    /// </summary>
    public void OnNetworkStateChanged()
    {
        var ssid = GetComponent<NativeHelper>().GetWifiSSID();
        Debug.Log("当前SSID " + ssid);
        HardwardType type = DetectHardware();
        if (type == HardwardType.None)
        {
            return;
        }
        else if (type == HardwardType.JieLi)
        {
            SwitchHardware(type);
            Connect(type);
        }
        else if (type == HardwardType.Realtek)
        {
            SwitchHardware(type);
            StartCoroutine(ReConnectRealteck());
        }
    }

    public void OpenMediaBrowserScene()
    {
        LoadManager.Instance.LoadSceneSync(mediaScene);
    }

    public void OnBack()
    {
        LoadManager.Instance.Back(false);
    }

    public void OpenSimulatorScene()
    {
        LoadManager.Instance.LoadScene("Simulator");
    }

    /// <summary>
    /// Realtek has its own settings scene; JieLi and any other value open Settings.
    /// </summary>
    public void OpenSetting()
    {
        if (App.hardware == HardwardType.JieLi)
        {
            Application.LoadLevel("Settings");
        }
        else if (App.hardware == HardwardType.Realtek)
        {
            Application.LoadLevel("RealtekSettings");
        }
        else
        {
            Application.LoadLevel("Settings");
        }
    }

    /// <summary>
    /// Flips the saved hide state. Showing makes the panel opaque and active at once; hiding
    /// deactivates it and schedules the bars to fade after 5 s. The JieLi controller is paused
    /// while hidden, the Realtek controller's pause is false in both states, and the controller is
    /// then told the new state read back from PlayerPrefs.
    /// </summary>
    public void OnHideControlButtonClick()
    {
        var hide = PlayerPrefs.GetInt("hide_control");
        if (hide == 1)
        {
            PlayerPrefs.SetInt("hide_control",0);

            controlWrapper.alpha = 1;
            controlWrapper.gameObject.SetActive(true);
            showHideButton.GetComponentInChildren<Text>().text = "On";

            if (protocolController is JL_SYSAREN_Controller)
            {
                protocolController.pause = false;
            }
            else if (protocolController is Realtek_SYSAREN_Controller)
            {
                protocolController.pause = false;
            }
        }
        else
        {
            PlayerPrefs.SetInt("hide_control", 1);
            controlWrapper.gameObject.SetActive(false);
            hideCoroutine = StartCoroutine(ScheduleHideViews());
            showHideButton.GetComponentInChildren<Text>().text = "Off";

            if (protocolController is JL_SYSAREN_Controller)
            {
                protocolController.pause = true;
            }
            else if (protocolController is Realtek_SYSAREN_Controller)
            {
                protocolController.pause = false;
            }
        }

        if (protocolController != null)
        {
            protocolController.OnControlWrapperHide(PlayerPrefs.GetInt("hide_control") == 1);
        }
    }

    /// <summary>
    /// Acts only while the control panel is hidden. It fades the top and border bars and disables
    /// the active top-bar buttons, so taps on invisible buttons do nothing.
    /// </summary>
    public void HideViews()
    {

        if (!controlWrapper.gameObject.activeSelf)
        {
           
            topBarGroup.alpha = 0;
            borderGroup.alpha = 0;
            var buttons = topBarGroup.GetComponentsInChildren<Button>();
            foreach (var btn in buttons)
            {
                btn.interactable = false;
            }
        }

    }

    /// <summary>
    /// Counterpart of HideViews, also only in hidden mode: it re-enables the top-bar buttons,
    /// except the show/hide button while the controller reports VR mode.
    /// </summary>
    public void ShowViews()
    {
        if (!controlWrapper.gameObject.activeSelf)
        {
            topBarGroup.alpha = 1;
            borderGroup.alpha = 1;
            var buttons = topBarGroup.GetComponentsInChildren<Button>();
            
            foreach (var btn in buttons)
            {

                //vr模式下，忽视绿色按钮
                if (btn == showHideButton && protocolController != null && protocolController.vrMode)
                {
                    btn.interactable = false;
                }
                else
                {
                    btn.interactable = true;
                }
                
            }

        }
    }

    /// <summary>
    /// Started whenever hidden mode begins; OnTouchedMain stops it so a tap is not overridden 5 s
    /// later.
    /// </summary>
    public IEnumerator ScheduleHideViews()
    {
        yield return new WaitForSeconds(5f);
        HideViews();
    }

    /// <summary>
    /// Invoked 0.05 s after a Realtek photo tap to bring back the overlays made transparent there.
    /// </summary>
    public void TakePhotoSuc()
    {
        controlWrapper.alpha = 1;
        topBarGroup.alpha = 1;
    }

    /// <summary>
    /// A tap on the main area cancels the pending auto-hide, then toggles by the top bar's alpha:
    /// exactly 0 shows, anything else hides. Both calls do nothing unless the control panel is
    /// hidden.
    /// </summary>
    public void OnTouchedMain()
    {
        Debug.Log("OnTouchedMain");
        if (hideCoroutine != null)
        {
            StopCoroutine(hideCoroutine);
        }
        if (topBarGroup.alpha == 0)
        {
            ShowViews();
        }
        else
        {
            HideViews();
        }

    }

    /// <summary>
    /// CenterGroup and CloudSeekbar swap places, so exactly one is active after each tap, whatever
    /// the starting state.
    /// </summary>
    public void OnCloudButtonTouch()
    {
        if (CenterGroup.gameObject.activeSelf)
        {
            CenterGroup.gameObject.SetActive(false);
            CloudSeekbar.gameObject.SetActive(true);
        }
        else
        {
            CenterGroup.gameObject.SetActive(true);
            CloudSeekbar.gameObject.SetActive(false);
        }
    }

}
