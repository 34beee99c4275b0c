/*
 * Runs the flight control screen. On enable it reads the Wi-Fi SSID to pick JieLi or Realtek
 * hardware, builds that vendor's device, protocol controller and live view, connects, and wires
 * the on-screen buttons. The protocolController field is the shared hub: most button handlers
 * forward to it and do nothing while it is null. A network change or regaining app focus repeats
 * the detect, switch and connect sequence, with SwitchHardware always running before the connect
 * step, and OnDisable removes the listeners OnEnable adds. The remaining methods show or hide the
 * control overlay, top bar, settings and VR views through CanvasGroup alpha and active flags.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using JL;

public class jhControlController : MonoBehaviour
{
    #region Attrs
    public string controlScene = "Control";
    public RectTransform imgsRect;

    /// <summary>
    /// Copied to whichever protocol controller SwitchHardware creates; it has no effect on a
    /// controller that already exists.
    /// </summary>
    public bool isDefaultVGA = true;

    /// <summary>
    /// Backing field for the lazily filled remoteDevice property.
    /// </summary>
    private JLRemoteDevice _remoteDevice;

    private NativeHelper nativeHelper;

    public CanvasGroup controlWrapper;
    public GameObject wifiWarnnigDialog;
    private bool wifiDialogShown = false;
    public Button showHideButton;
    public Sprite showSprite;
    public Sprite hideSprite;
    public CanvasGroup topBarGroup;
    public CanvasGroup borderGroup;

    /// <summary>
    /// Holds the handle of the 5-second ScheduleHideViews coroutine started when the controls are
    /// hidden.
    /// </summary>
    public Coroutine hideCoroutine;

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
    public GameObject recodingGroup;
    public Text fpsText;
    public Button takeOffButton;
    public Button landButton;
    public Button turnOutButton;
    public Button stopButton;

    //Realtek
    public Text delayText;

    public Button staticHeightButton;
    public Button gravityButton;
    public Button speedButton;
    public Button moreButton;
    public GameObject moreMenuGroup;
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
    /// Frame count since the second that started at times (seconds since level load); Update resets
    /// both once a second has passed.
    /// </summary>
    public int frames = 0;
    public float times = 0;

    public CustomDataClient dataClient;

    private ProtocolController protocolController;

    public Text consoleText;
    public NotificationCenter.Observer observer;

    /// <summary>
    /// Initial visibility of the more menu, applied on each enable.
    /// </summary>
    public bool isShowMore = false;
    public bool isDefaultHide = false;
    public bool isDefaultLowSpeed = false;
    /// <summary>
    /// Once set to true, by the inspector or by a 1080 SSID in SwitchHardware, it stays true for
    /// this component and is passed to each new JieLi controller.
    /// </summary>
    public bool isOpen1080 = false;
    public bool isStaticHeight = false;
    private bool isIphoneX = false;

    public Button leftBtn;
    public Button rightBtn;

    public checkBox box1;
    public checkBox box2;
    public checkBox box3;
    public checkBox box4;

    private bool showSetView = false;
    public Button setBtn;
    public Sprite setOnSp;
    public Sprite setOffSp;

    public Canvas setView;

    /// <summary>
    /// Frame marker bytes handed only to the JieLi controller; the Realtek path does not use them.
    /// </summary>
    public byte HEAD = 0x66;
    public byte END = 0x99;
    public Button voiceStopButton;
    public CanvasGroup photoCanvas;
    public Button VRCloseButton;

    #endregion

    #region props

    /// <summary>
    /// Fetches the JieLi singleton on first use and caches it. While GetInstance returns null,
    /// nothing is cached and the next access asks again.
    /// </summary>
    private JLRemoteDevice remoteDevice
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
    #endregion

    private void Awake()
    {
        // With the debug view off, both FPS labels are hidden and Update skips its counting.
        if (!App.showDebugView)
        {
            unityFPSText.gameObject.SetActive(false);
            fpsText.gameObject.SetActive(false);
        }
    }

    // Use this for initialization
    void Start()
    {
        // Keeps the screen awake for the whole control session, then starts an analytics level for
        // this screen.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        Umeng.GA.StartLevel("控制界面");
    }

    void OnEnable()
    {
        // These listeners are added on every enable, and OnDisable removes them, as it does the
        // buttons' listeners below.
        box1.m_OnValueChanged.AddListener((bool value) => { OnHandModelValueChange(value); });
        box2.m_OnValueChanged.AddListener((bool value) => { OnRevValueChange(value); });
        box3.m_OnValueChanged.AddListener((bool value) => { OnStaticHeightValueChange(value); });
        box4.m_OnValueChanged.AddListener((bool value) => { OnOnOffValueChange(value); });

        Debug.Log("iphonex111"+imgsRect.rect.size.x+"s"+ imgsRect.rect.size.y);

        // Appends each "Message" payload as a new console line. The payload is cast to string, so
        // a non-string payload throws inside the callback.
        NotificationCenter.Instance.AddObserver("Message", (string evetName, System.Object data) =>
        {
            consoleText.text += (string)data + "\n";
        });

        // NativeHelper must sit on this GameObject and be assigned here, before DetectHardware,
        // which reads the SSID through it.
        nativeHelper = GetComponent<NativeHelper>();
        nativeHelper.onNetWorkStateChanged.AddListener(OnNetworkStateChanged);

        HideWifiWarnningDialog();

        // The type detected here is captured by the photo button closure below. A later switch
        // from a network change does not update it until the next disable and enable.
        HardwardType type = DetectHardware();

        SwitchHardware(type);

        Connect(type);

        moreMenuGroup.SetActive(isShowMore);

        photoButton.onClick.AddListener(() =>
        {
            if (protocolController != null)
            {
                // On Realtek the overlay is faded before OnPhotoClick runs, and TakePhotoSuc
                // restores it 0.05 s later. Invoke finds that method by its string name, so
                // renaming it silently breaks the restore.
                if (type == HardwardType.Realtek)
                {
                    controlWrapper.alpha = 0;
                    topBarGroup.alpha = 0;
                    //先隐藏，避免截图截进去
                    this.Invoke("TakePhotoSuc", 0.05f);

                }
                protocolController.OnPhotoClick(photoButton);
            }
        });

        recordButton.onClick.AddListener(() =>
        {
            if (protocolController != null)
            {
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

        staticHeightButton.onClick.AddListener(() =>
        {
            if (protocolController != null)
            {
                protocolController.OnStaticHeightClick(staticHeightButton);
            }
        });

        gravityButton.onClick.AddListener(() =>
        {
            if (protocolController != null)
            {
                protocolController.OnGravityClick(gravityButton);
            }
        });

        moreButton.onClick.AddListener(() =>
        {
            // The more menu and the ELE seekbar are shown alternately: opening the menu hides the
            // seekbar, and closing it shows the seekbar again.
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

        // returnButton may be unassigned, so its listener is only added when present; OnDisable
        // guards it the same way.
        if (returnButton)
        {
            returnButton.onClick.AddListener(() =>
            {
                if (protocolController != null)
                {
                    protocolController.OnReturnBackButtonClick(returnButton);
                }
            });
        }

    }

    void OnDisable()
    {
        // Removing observers and listeners here keeps a re-enable from stacking a second copy of
        // each handler.
        NotificationCenter.Instance.RemoveObserver("Message");

        // RemoveAllListeners also drops any listener on this event that other code added.
        GetComponent<NativeHelper>().onNetWorkStateChanged.RemoveAllListeners();

        foreach (checkBox box in new checkBox[] { box1, box2, box3, box4 })
        {
            box.m_OnValueChanged.RemoveAllListeners();
        }
        foreach (Button button in new Button[] { photoButton, recordButton, takeOffButton, landButton, turnOutButton,
            stopButton, staticHeightButton, gravityButton, moreButton, revButton, vrButton, noHeadButton, gyroscopeButton,
            speedButton, sizeModeButton, drawingButton, voiceButton, returnButton })
        {
            if (button)
            {
                button.onClick.RemoveAllListeners();
            }
        }
    }

    void OnApplicationFocus(bool focus)
    {
        Debug.Log("OnApplicationFocus " + focus);
        // On regaining focus the hardware is detected again. Because DetectHardware never yields
        // None, the switch and connect below run on every focus gain.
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
        // Example: with times at 3.0 and 58 frames counted, the first frame at 4.02 s shows "Unity
        // FPS: 58" and starts the next one-second window at 4.02.
        if (App.showDebugView)
        {
            frames++;
            if (Time.timeSinceLevelLoad - times >= 1.0f)
            {
                unityFPSText.text = "Unity FPS: " + frames;
                frames = 0;
                times = Time.timeSinceLevelLoad;
            }
        }

    }

    #region Utils

    bool isJLWifi(string wifiName)
    {
        return App.isJLWifi(wifiName);
    }

    /// <summary>
    /// Maps the SSID to a hardware type. An SSID that is not recognised falls back to JieLi, so
    /// None is never returned from here. If the previous hardware was JieLi, that device is
    /// marked disconnected, which forces Connect to create a new client.
    /// </summary>
    HardwardType DetectHardware()
    {
        // The current SSID is recorded for every call. preWifiName is updated only when the SSID
        // matches one of the two vendors.
        App.currentWifiName = nativeHelper.GetWifiSSID();
        string wifiName = nativeHelper.GetWifiSSID();
        Debug.Log("wifi name: " + wifiName);

        if (isJLWifi(wifiName))
        {

            Debug.Log("杰理的wifi");

            App.hardware = HardwardType.JieLi;
            App.preWifiName = nativeHelper.GetWifiSSID();
        }
        else if (App.isRealtekWifi(wifiName))
        {
            Debug.Log("Realtek的wifi");

            App.hardware = HardwardType.Realtek;
            App.preWifiName = nativeHelper.GetWifiSSID();

        }
        else
        {
            Debug.Log("未知wifi ");

            // Marking the JieLi device disconnected makes the next Connect call create a new
            // client, so returning to a JieLi network reconnects.
            if (App.hardware == HardwardType.JieLi)
            {
                remoteDevice.isConnected = false;
            }

            App.hardware = HardwardType.JieLi;

        }

        return App.hardware;
    }

    /// <summary>
    /// Tears down the other vendor's device singleton, then builds this vendor's device, controller
    /// and live view. The controller is created once per vendor: a later call with the other type
    /// destroys the old controller and its live view first.
    /// </summary>
    void SwitchHardware(HardwardType type)
    {
        // For each vendor the other vendor's device singleton is destroyed first, and the device
        // object is instantiated only if none exists, so repeated calls do not duplicate it.
        if (type == HardwardType.JieLi)
        {
            if (RealtekRemoteDevice.GetInstance() != null)
            {
                RealtekRemoteDevice.GetInstance().Destroy();
            }

            if (JLRemoteDevice.GetInstance() == null)
            {
                Object.Instantiate(jieLiDeviceObj);
            }

            // A controller left over from the other vendor is destroyed together with its live
            // view. A controller of the same vendor is kept, and the creation block below is
            // skipped.
            if (protocolController is Realtek_SYSAREN_Controller)
            {
                Destroy(((Realtek_SYSAREN_Controller)protocolController).rtPlayControl.gameObject);
                Destroy(protocolController.gameObject);
                protocolController = null;
            }

            if (protocolController == null)
            {
                GameObject protocolObj = Object.Instantiate(jieLiProtocolObj);
                jh_SYSAREN_Controller controller = protocolObj.GetComponent<jh_SYSAREN_Controller>();

                controller.leftJoystick = leftJoystick;
                controller.rightJoystick = rightJoystick;
                controller.recodingGroup = recodingGroup;
                controller.controlScene = controlScene;
                controller.isDefaultVGA = isDefaultVGA;
                // A "YD-1080" SSID turns on the 1080 mode, which is sent to the controller and to
                // JLBridge before streaming starts.
                if (nativeHelper.GetWifiSSID().Contains("YD-1080"))
                {
                    isOpen1080 = true;
                }
                controller.isOpen1080 = isOpen1080;

                JLBridge.Open1080(isOpen1080);

                controller.HEAD = HEAD;
                controller.END = END;

                controller.isDefaultLowSpeed = isDefaultLowSpeed;

                controller.isStaticHeight = isStaticHeight;

                protocolController = controller;

                // SetParent keeps the world transform by default, so the offsets and scale are
                // reset below. Zero offsets put the view's edges on its anchors inside background.
                GameObject RTViewObj = GameObject.Instantiate(jieLiRTViewObj);
                RTViewObj.transform.SetParent(background);

                RectTransform rt = RTViewObj.GetComponent<RectTransform>();
                rt.offsetMin = new Vector2(0, 0);
                rt.offsetMax = new Vector2(0, 0);

                rt.localScale = new Vector3(1, 1, 1);
                Debug.Log("iphonex111 scale");
                // When the isIphoneX flag is set, the JieLi view is stretched vertically by
                // 1.33125; the Realtek view is not stretched.
                if (isIphoneX)
                {
                    rt.localScale = new Vector3(1f, 1.33125f, 1);
                }


                controller.rtPlayControl = RTViewObj.GetComponent<JLRTPlayControl>();
                controller.rtPlayControl.fpsText = fpsText;

                usedTimeText.gameObject.SetActive(false);
                delayText.gameObject.SetActive(false);

                // A stored hide flag of 1 starts the new controller paused. Any other value,
                // including the 0 that GetInt returns for a missing key, leaves it running.
                int intHideShow = PlayerPrefs.GetInt("hide_control");

                if (intHideShow == 1)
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

            if (JLRemoteDevice.GetInstance() != null)
            {
                JLRemoteDevice.GetInstance().Destroy();
            }

            if (RealtekRemoteDevice.GetInstance() == null)
            {
                Object.Instantiate(realtekDeviceObj);
            }

            if (protocolController is jh_SYSAREN_Controller)
            {
                Destroy(((jh_SYSAREN_Controller)protocolController).rtPlayControl.gameObject);
                Destroy(protocolController.gameObject);
                protocolController = null;
            }

            if (protocolController == null)
            {
                GameObject protocolObj = Object.Instantiate(realtekprotocolObj);
                Realtek_SYSAREN_Controller controller = protocolObj.GetComponent<Realtek_SYSAREN_Controller>();
                controller.leftJoystick = leftJoystick;
                controller.rightJoystick = rightJoystick;
                controller.recodingGroup = recodingGroup;
                controller.controlScene = controlScene;
                controller.isDefaultVGA = isDefaultVGA;
                controller.usedTimeText = usedTimeText;

                protocolController = controller;

                GameObject RTViewObj = GameObject.Instantiate(realtekRTViewObj);
                RTViewObj.transform.SetParent(background);

                RectTransform rt = RTViewObj.GetComponent<RectTransform>();
                rt.offsetMin = new Vector2(0, 0);
                rt.offsetMax = new Vector2(0, 0);

                rt.localScale = new Vector3(1, 1, 1);

                controller.rtPlayControl = RTViewObj.GetComponent<RealtekRTPlayControl>();
                controller.rtPlayControl.fpsText = fpsText;
                // Only the Realtek view gets the delay label; the JieLi branch hides that label
                // instead.
                controller.rtPlayControl.delayText = delayText;

            }
        }

        // The shared UI references are reassigned on every call, including when an existing
        // controller was kept.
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

    void Connect(HardwardType type)
    {
        if (type == HardwardType.JieLi)
        {

            // A client is created only while the device reports disconnected, so repeated focus or
            // network events do not open a second one.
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

            // The Realtek path creates no client here. It sets the device time and only logs the
            // result: a non-empty error goes to the error log, otherwise the returned message is
            // logged.
            if (RealtekRemoteDevice.GetInstance() != null)
            {
                RealtekRemoteDevice.GetInstance().SetTime((error, msg) =>
                {
                    if (!string.IsNullOrEmpty(error))
                    {
                        Debug.LogError(error);
                    }
                    else
                    {
                        Debug.Log("设置时间:" + msg);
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

    public IEnumerator ReConnectRealteck()
    {
        // Expects the current controller to be the Realtek one; OnNetworkStateChanged calls
        // SwitchHardware just before starting this coroutine. The reconnect runs 15 seconds after
        // the toast.
        var controller = (protocolController as Realtek_SYSAREN_Controller);
        controller.ShowToast("链接上WiFi！");
        yield return new WaitForSeconds(15f);
        controller.ReConnectRealteck();
    }

    #endregion

    #region CallBack

    /// <summary>
    /// JieLi rebuilds the stack and reconnects immediately. Realtek builds its stack and defers the
    /// reconnect to the delayed coroutine.
    /// </summary>
    public void OnNetworkStateChanged()
    {
        string wifiSSID = GetComponent<NativeHelper>().GetWifiSSID();
        Debug.Log("当前SSID " + wifiSSID);

        // DetectHardware also updates App.hardware, App.currentWifiName and, for a known SSID,
        // App.preWifiName.
        var currentHardware = DetectHardware();

        if (currentHardware == HardwardType.None)
        {
        }
        else if (currentHardware == HardwardType.JieLi)
        {
            SwitchHardware(currentHardware);
            Connect(currentHardware);
        }
        else if (currentHardware == HardwardType.Realtek)
        {
            SwitchHardware(currentHardware);
            StartCoroutine(ReConnectRealteck());
        }
    }
    #endregion

    /// <summary>
    /// 打开图片浏览器
    /// </summary>
    public void OpenMediaBrowserScene()
    {
        LoadManager.Instance.LoadSceneSync("jhMediaBrowser1");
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
    /// 打开设置界面
    /// </summary>
    public void OpenSetting()
    {
        // None falls through to the JieLi settings scene.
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

    public void OnHideControlButtonClick()
    {
        // The stored flag is the single source of truth: 1 means the controls are hidden. Each
        // click flips it and applies the matching view and pause state.
        var flag = PlayerPrefs.GetInt("hide_control");

        if (flag == 1)
        {
            PlayerPrefs.SetInt("hide_control", 0);
            controlWrapper.alpha = 1;
            controlWrapper.gameObject.SetActive(true);
            showHideButton.GetComponentInChildren<Text>().text = "On";
            if (protocolController is jh_SYSAREN_Controller)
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
            // The top bar and border fade out 5 seconds after the controls are hidden, through
            // HideViews.
            hideCoroutine = StartCoroutine(ScheduleHideViews());
            showHideButton.GetComponentInChildren<Text>().text = "Off";
            if (protocolController is jh_SYSAREN_Controller)
            {
                protocolController.pause = true;
            }
            else if (protocolController is Realtek_SYSAREN_Controller)
            {
                protocolController.pause = false;
            }
        }

        // The controller is told the new state, read back from PlayerPrefs after the flip.
        if (protocolController != null)
        {
            protocolController.OnControlWrapperHide(PlayerPrefs.GetInt("hide_control") == 1);
        }
    }

    public void HideViews()
    {

        {
            // Acts only while the control wrapper is inactive, that is, while the controls are
            // hidden.
            if (!controlWrapper.gameObject.activeSelf)
            {
                topBarGroup.alpha = 0;
                borderGroup.alpha = 0;

                // GetComponentsInChildren skips inactive children by default, so buttons on
                // inactive objects keep their interactable state.
                Button[] btns = topBarGroup.GetComponentsInChildren<Button>();

                foreach (var btn in btns)
                {
                    btn.interactable = false;
                }




            }
        }
    }

    public void ShowViews()
    {

        {
            if (!controlWrapper.gameObject.activeSelf)
            {
                topBarGroup.alpha = 1f;
                borderGroup.alpha = 1;

                Button[] btns = topBarGroup.GetComponentsInChildren<Button>();

                foreach (var btn in btns)
                {
                    // In VR mode the show/hide button stays disabled while the other top bar
                    // buttons are enabled again.
                    if (btn == showHideButton && protocolController!=null && protocolController.vrMode)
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
    }

    public IEnumerator ScheduleHideViews()
    {
        // Runs HideViews once after 5 seconds. HideViews re-checks the wrapper, so if the controls
        // were shown again in the meantime it does nothing.
        yield return new WaitForSeconds(5);
        HideViews();
    }

    public void TakePhotoSuc()
    {
        // Restores the overlay that the Realtek photo click faded out.
        controlWrapper.alpha = 1f;
        topBarGroup.alpha = 1f;
    }

    public void OnTouchedMain()
    {
        Debug.Log("OnTouchedMain");
    }

    /// <summary>
    /// 隐藏左边点击区域
    /// </summary>
    public void OnHideLeftSideTouch()
    {
        // Turns on both side buttons and fades the top bar; OnShowLeftSideTouch does the reverse.
        leftBtn.gameObject.SetActive(true);
        rightBtn.gameObject.SetActive(true);
        topBarGroup.alpha = 0;
    }

    /// <summary>
    /// 显示左边点击区域
    /// </summary>
    public void OnShowLeftSideTouch()
    {
        leftBtn.gameObject.SetActive(false);
        rightBtn.gameObject.SetActive(false);
        topBarGroup.alpha = 1;

    }

    /// <summary>
    /// 设置按钮监听
    /// </summary>
    public void OnSetButtonTouch()
    {
        // Each call flips the settings view, and the button sprite is set to match.
        showSetView = !showSetView;
        if(showSetView)
        {
            setBtn.GetComponent<Image>().sprite = setOnSp;
            setView.gameObject.SetActive(true);
        }
        else
        {
            setBtn.GetComponent<Image>().sprite = setOffSp;
            setView.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 设置界面点击背景监听
    /// </summary>
    public void OnSetViewBackgroundTouch()
    {
        Debug.Log("点击到!!!");
        // Always closes the settings view, whatever its current state.
        showSetView = false;
        setBtn.GetComponent<Image>().sprite = setOffSp;
        setView.gameObject.SetActive(false);
    }

    /// <summary>
    /// 双手交叉
    /// </summary>
    /// <param name="value"></param>
    public void OnHandModelValueChange(bool value)
    {
        Debug.Log("OnHandModelValueChange"+value);
        // The checkbox callbacks reach only the JieLi controller; with a Realtek controller this
        // method does nothing beyond logging.
        if (protocolController is jh_SYSAREN_Controller)
        {
            jh_SYSAREN_Controller controller = protocolController as jh_SYSAREN_Controller;
            controller.OnHandModelValueChange(value);
        }
    }

    /// <summary>
    /// 调频开关
    /// </summary>
    /// <param name="value"></param>
    public void OnRevValueChange(bool value)
    {
        if (protocolController is jh_SYSAREN_Controller)
        {
            jh_SYSAREN_Controller controller = protocolController as jh_SYSAREN_Controller;
            controller.OnRevValueChange(value);
        }
    }

    /// <summary>
    /// 静态高度开关
    /// </summary>
    /// <param name="value"></param>
    public void OnStaticHeightValueChange(bool value)
    {
        if (protocolController is jh_SYSAREN_Controller)
        {
            jh_SYSAREN_Controller controller = protocolController as jh_SYSAREN_Controller;
            controller.OnStaticHeightValueChange(value);
        }
    }

    public void OnOnOffValueChange(bool value)
    {
        // The settings view is closed first, then both groups are faded in or out. Alpha only
        // changes visibility, so faded controls keep their active state.
        OnSetViewBackgroundTouch();
        if (value)
        {
            topBarGroup.alpha = 1;
            controlWrapper.alpha = 1;
        }
        else
        {
            topBarGroup.alpha = 0;
            controlWrapper.alpha = 0;
        }
    }
    /// <summary>
    /// 停止语音
    /// </summary>
    public void OnVoiceStopTouch()
    {
        // The stop button is hidden for either vendor, but only the JieLi controller is told to
        // stop.
        voiceStopButton.gameObject.SetActive(false);
        if(protocolController is jh_SYSAREN_Controller)
        {
            jh_SYSAREN_Controller controller = protocolController as jh_SYSAREN_Controller;
            controller.OnVoiceStopTouch();
        }
    }

    /// <summary>
    /// 开始语音
    /// </summary>
    public void OnVoiceStartTouch()
    {
        voiceStopButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// VR按钮监听
    /// </summary>
    public void OnVRButtonTouch()
    {
        // Fades the overlay and photo canvas and shows the close button; OnVRCloseTouch restores
        // all four.
        topBarGroup.alpha = 0;
        controlWrapper.alpha = 0;
        photoCanvas.alpha = 0;
        VRCloseButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// 关闭VR按钮监听
    /// </summary>
    public void OnVRCloseTouch()
    {
        topBarGroup.alpha = 1;
        controlWrapper.alpha = 1;
        photoCanvas.alpha = 1;
        VRCloseButton.gameObject.SetActive(false);
    }
}
