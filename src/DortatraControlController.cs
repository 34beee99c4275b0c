/*
 * Runs the drone control screen: on enable it reads the current Wi-Fi SSID to pick one of two
 * hardware types, builds that type's device singleton, protocol controller and video view,
 * connects, and wires the shared buttons to the controller. The protocol controller is the hub:
 * each button lambda forwards to protocolController, and SwitchHardware hands it the shared UI
 * references. Network changes and regaining app focus rerun the same detect, switch and connect
 * sequence, so that sequence must cope with a controller already being present. The hide_control
 * player preference is shared state, read at enable, by SwitchHardware for the stream pause flag,
 * and by the show/hide toggle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using JL;
using UnityEngine.SceneManagement;
using System;

public class DortatraControlController : MonoBehaviour
{
    JLRemoteDevice _remoteDevice;
    /// <summary>
    /// Fetches the device singleton on first use and caches it; later reads return the cached
    /// reference rather than calling GetInstance again.
    /// </summary>
    JLRemoteDevice remoteDevice {
        get {
            if (_remoteDevice == null)
            {
                _remoteDevice = JLRemoteDevice.GetInstance();
            }
            return _remoteDevice;
        }
    }
    public RectTransform imgsRect;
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
    /// Handle of the pending five-second hide started by ScheduleHideViews, kept so OnTouchedMain
    /// can stop it before toggling the top bar.
    /// </summary>
    public Coroutine hideCoroutine;
    public string realtekWifiName;
    public Transform background;
    public GameObject jieLiDeviceObj;   //杰理设备对象
    public GameObject jieLiProtocolObj; //杰理指令对象
    public GameObject jieLiRTViewObj;   //杰理视频流对象
    public GameObject realtekDeviceObj; //Realtek设备对象
    public GameObject realtekprotocolObj; //Realtek指令对象
    public GameObject realtekRTViewObj; //Realtek视频流对象

    //杰理和realtek公共UI
    public Joystick leftJoystick;
    public Joystick rightJoystick;
    public Button previewButton; //预览
    public Button photoButton;  //拍照
    public Button recordButton; //录像 -结束录像
    public Text usedTimeText;   //录像用时
    public GameObject recodingGroup;    //结束录制按钮根节点
    public Text fpsText; //显示的FPS
    public Button takeOffButton; //起飞
    public Button landButton; //降落
    public Button turnOutButton; //手动飞回
    public Button stopButton; //空中悬停
    public Text delayText; //RT延时
    public Button staticHeightButton;   //定高
    public Button gravityButton;    //定点
    public Button speedButton;  //高低速
    public Button moreButton;   //更多
    public GameObject moreMenuGroup;   //更多菜单
    public Button revButton;    //反转指令
    public Button vrButton; //VR眼镜模式
    public Button noHeadButton; //无头模式
    public Button gyroscopeButton;    //陀螺仪
    public Button simulatorButton;  //遥控模拟器
    public Button sizeModeButton;   //VGA/FULL HD
    public Button voiceButton;  //语音控制
    public Button drawingButton;    //绘画模式
    public Text speechText; //语音测试
    public Button returnButton;  //返航按钮

    public Seekbar AILSeekbar;    //副翼调节 -只有杰理
    public Seekbar ELESeekbar;    //升降调节 -只有杰理
    public Seekbar RUDDSeekbar;   //方向调节 -只有杰理
    public GameObject gasJoystickGroup; //升降摇杆 -只有杰理
    public GameObject dirJoystickGroup; //左右摇杆 -只有杰理

    public UILineRenderer uiLineRenderer; //轨迹轨迹 -只有杰理
    public Image littleDrone;
    public Text unityFPSText;

    /// <summary>
    /// frames and times drive the debug FPS readout in Update: frames counts frames since times,
    /// which is the level time of the last readout.
    /// </summary>
    public int frames;
    public float times;

    public CustomDataClient dataClient; //压力测试数据

    /// <summary>
    /// Protocol controller for the current hardware type, created and replaced by SwitchHardware;
    /// each button lambda checks it for null before forwarding.
    /// </summary>
    ProtocolController protocolController;

    public Text consoleText;

    public NotificationCenter.Observer observer;

    public string controlScene = "Control";
    public bool isShowMore = false;
    public bool isDefaultVGA = true; //是默认以VGA或者1080启动（电池以VGA启动）
    public bool isDefaultHide = false;
    public bool isDefaultLowSpeed = false;
    public bool isOpen1080 = false;
    public bool isStaticHeight = false; //默认定高
    private bool isIphoneX = false;

	public Seekbar CloudSeekbar;
	public GameObject CenterGroup;
	public Button CloduButton;
    /// <summary>
    /// Bytes handed unchanged to the JieLi protocol controller in SwitchHardware.
    /// </summary>
    public byte HEAD = 0x66;
    public byte END = 0x99;

    //SD卡状态图标
    public Image TFStateImg;
    public Sprite TFOnSP;
    public Sprite TFOffSP;
    public Sprite TFOUTSP;
    void Awake()
    {
        // Both FPS readouts are hidden unless the debug view is on; Update also refreshes
        // unityFPSText only in that case.
        if (!App.showDebugView)
        {
            unityFPSText.gameObject.SetActive(false);
            fpsText.gameObject.SetActive(false);
        }
    }

    // Use this for initialization
    void Start()
    {
        // Keeps the display from sleeping while this screen runs; nothing in this class sets the
        // timeout back.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        Umeng.GA.StartLevel("控制界面");
    }

    public string mediaScene = "MediaBrowser";
    void OnEnable()
    {
        Debug.Log("iphonex111" + imgsRect.rect.size.x + "s" + imgsRect.rect.size.y);
        // Appends each "Message" payload to the console as a line; the payload is cast to string,
        // so a payload of another type throws.
        NotificationCenter.Instance.AddObserver("Message", new NotificationCenter.Observer((string evetName, object data) => 
        {
            consoleText.text += (string)data + "\n";
        }));

        // The NativeHelper on this object supplies the SSID for DetectHardware, so it must be
        // fetched before detection runs.
        nativeHelper = GetComponent<NativeHelper>();
        nativeHelper.onNetWorkStateChanged.AddListener(OnNetworkStateChanged);

        HideWifiWarnningDialog();

        // The preference is written before SwitchHardware because SwitchHardware reads
        // hide_control to set the stream pause flag, and the visibility block below reads it as
        // well.
        if (isDefaultHide)
        {
            PlayerPrefs.SetInt("hide_control", 1);
        }

        // Detect, switch, then connect: Connect uses the device singleton that SwitchHardware
        // instantiates when none exists.
        HardwardType type = DetectHardware();
        SwitchHardware(type);
        Connect(type);

        //handle views visibility
        int hide = PlayerPrefs.GetInt("hide_control");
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
            showHideButton.GetComponentInChildren<Text>().text = "O n";
        }

        // isShowMore gives the menu's starting state; moreButton toggles it afterwards.
        moreMenuGroup.SetActive(isShowMore);

        // Listeners are added on every enable; OnDisable removes them.
        photoButton.onClick.AddListener(() =>
        {
            if (protocolController != null)
            {
                // For HardwardType.Realtek the controls and top bar go transparent for 50 ms and
                // TakePhotoSuc restores them; Invoke finds that method by its name string, so
                // renaming it breaks the restore.
                if (type == HardwardType.Realtek)
                {
                    //这里是为了下载保存大图失败后，加载Realtek快照镜像只有1M，图片放大后不清晰
                    controlWrapper.alpha = 0;
                    topBarGroup.alpha = 0;

                    Invoke("TakePhotoSuc", 0.05f);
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
            // Opening the menu hides the ELE seekbar and closing it shows the seekbar again, so
            // this button never shows both at once.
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
        // returnButton may be unassigned in the scene, so its listener is added only when it
        // exists; OnDisable checks each button the same way.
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
        // Undoes OnEnable's subscriptions so a later enable does not stack duplicate handlers;
        // RemoveAllListeners also drops any listener added to these events elsewhere.
        NotificationCenter.Instance.RemoveObserver("Message");
        GetComponent<NativeHelper>().onNetWorkStateChanged.RemoveAllListeners();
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
        // Regaining focus reruns detection because the Wi-Fi may have changed while focus was
        // away; switching and connecting follow only for a known hardware type.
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

    void Update()
    {
        if (App.showDebugView)
        {
            frames++;
            // Once at least one second of level time has passed, the count is shown and reset; for
            // example 58 frames over 1.02 s shows "Unity FPS: 58".
            if ((Time.timeSinceLevelLoad - times) >= 1)
            {
                unityFPSText.text = "Unity FPS: " + frames;
                frames = 0;
                times = Time.timeSinceLevelLoad;
            }
        }
        // Polled every frame; a state matching none of the three constants leaves the previous
        // sprite in place. A Realtek drone has no JieLi device.
        if (JLRemoteDevice.GetInstance() == null)
        {
            return;
        }
        if (JLRemoteDevice.GetInstance().sdCardState.Equals(JLCommon.ARGS_SDCARD_ONLINE))
        {
            TFStateImg.sprite = TFOnSP;
        }
        else if (JLRemoteDevice.GetInstance().sdCardState.Equals(JLCommon.ARGS_SDCARD_OFFLINE))
        {
            TFStateImg.sprite = TFOffSP;
        }
        else if (JLRemoteDevice.GetInstance().sdCardState.Equals(JLCommon.ARGS_SDCARD_OUTMEMORY))
        {
            TFStateImg.sprite = TFOUTSP;
        }
    }

    bool isJLWifi(string wifiName)
    {
        return App.isJLWifi(wifiName);
    }

    /// <summary>
    /// Classifies the current SSID, stores the result in App.hardware and returns it; a recognised
    /// SSID is also saved as App.preWifiName. An unrecognised SSID falls back to
    /// HardwardType.JieLi, and if JieLi was already selected the device is marked disconnected so
    /// the next Connect creates a new client.
    /// </summary>
    HardwardType DetectHardware()
    {
        App.currentWifiName = nativeHelper.GetWifiSSID();
        string currentSSID = nativeHelper.GetWifiSSID();
        Debug.Log("wifi name: " + currentSSID);

        if (isJLWifi(currentSSID))
        {
            Debug.Log("杰理的wifi");
			App.hardware = HardwardType.JieLi;
			App.preWifiName = nativeHelper.GetWifiSSID();
        }
        else if (App.isRealtekWifi(currentSSID))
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
    /// Makes the scene match type: it destroys the other type's device singleton, creates this
    /// type's device if none exists, replaces a controller of the other type, and builds a new
    /// controller and video view only when no controller remains. Calling it again with the same
    /// type keeps the existing controller and view.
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
                GameObject.Instantiate(jieLiDeviceObj);
            }
            // The controller and video view are built once per chip: the other chip's go with its
            // device.
            if (protocolController is Realtek_SYSAREN_Controller)
            {
                // The video view is a separate object, so it is destroyed along with the
                // controller's own object before the field is cleared.
                Destroy(((Realtek_SYSAREN_Controller)protocolController).rtPlayControl.gameObject);
                Destroy(protocolController.gameObject);
                protocolController = null;
            }
            if (protocolController == null)
            {
                GameObject controlObj = GameObject.Instantiate(jieLiProtocolObj);
                Sydelia_SYSAREN_Controller prot = controlObj.GetComponent<Sydelia_SYSAREN_Controller>();
                prot.leftJoystick = leftJoystick;
                prot.rightJoystick = rightJoystick;
                prot.recodingGroup = recodingGroup;
                prot.controlScene = controlScene;
                prot.isDefaultVGA = isDefaultVGA;
                
                // isOpen1080 is only ever turned on here, so once a 1080 SSID has been seen it
                // stays on for later switches in this component; the flag goes both to the
                // controller and to JLBridge.
                if (App.isJL1080Wifi(nativeHelper.GetWifiSSID()))
                {
                    isOpen1080 = true;
                }
                
                prot.isOpen1080 = isOpen1080;
                JLBridge.Open1080(isOpen1080);
                prot.HEAD = this.HEAD;
                prot.END = this.END;
                prot.isDefaultLowSpeed = isDefaultLowSpeed;
                prot.isStaticHeight = isStaticHeight;
				prot.CloudSeekbar = CloudSeekbar;
				prot.CLoudButton = CloduButton;

                protocolController = prot;
                // The view is parented under background and zero offsets stretch it to its
                // anchors; SetParent keeps the world transform by default, so the local scale is
                // reset to 1 afterwards.
                GameObject rtplay = GameObject.Instantiate(jieLiRTViewObj);
                rtplay.transform.SetParent(background);
                RectTransform rect = rtplay.GetComponent<RectTransform>();
                rect.offsetMin = new Vector2(0, 0);
                rect.offsetMax = new Vector2(0, 0);
                rect.localScale = new Vector3(1, 1, 1);
                Debug.Log("iphonex111 scale");
				if (isIphoneX)
				{
                    rect.localScale = new Vector3(1, 1.33125f, 1);
				}

                prot.rtPlayControl = rtplay.GetComponent<JLRTPlayControl>();
                prot.rtPlayControl.fpsText = fpsText;
                //杰理屏蔽延时显示
                usedTimeText.gameObject.SetActive(false);
                delayText.gameObject.SetActive(false);
                //杰理加载流控制
                int hide = PlayerPrefs.GetInt("hide_control");
                if (hide == 1)
                {
                    prot.pause = true;
                }
                else
                {
                    prot.pause = false;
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
                GameObject.Instantiate(realtekDeviceObj);
            }
            if (protocolController is Sydelia_SYSAREN_Controller)
            {
                Destroy(((Sydelia_SYSAREN_Controller)protocolController).rtPlayControl.gameObject);
                Destroy(protocolController.gameObject);
                protocolController = null;
            }
            if (protocolController == null)
            {
                GameObject controlObj = GameObject.Instantiate(realtekprotocolObj);
                Realtek_SYSAREN_Controller prot = controlObj.GetComponent<Realtek_SYSAREN_Controller>();
                prot.leftJoystick = leftJoystick;
                prot.rightJoystick = rightJoystick;
                prot.recodingGroup = recodingGroup;
                prot.controlScene = controlScene;
                prot.isDefaultVGA = isDefaultVGA;
                prot.usedTimeText = usedTimeText;

                protocolController = prot;
                GameObject rtplay = GameObject.Instantiate(realtekRTViewObj);
                rtplay.transform.SetParent(background);
                RectTransform rect = rtplay.GetComponent<RectTransform>();
                rect.offsetMin = new Vector2(0, 0);
                rect.offsetMax = new Vector2(0, 0);
                rect.localScale = new Vector3(1, 1, 1);
                prot.rtPlayControl = rtplay.GetComponent<RealtekRTPlayControl>();
                prot.rtPlayControl.fpsText = fpsText;
                //Realtek显示延时
                prot.rtPlayControl.delayText = delayText;
            }
        }
        // Shared UI references are handed over on every call, whether the controller was just
        // built or kept from before.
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
    /// For HardwardType.JieLi a client is created only while the device reports not connected. For
    /// HardwardType.Realtek a time sync is sent if the device exists, and the callback logs an
    /// error string when there is one, otherwise the message.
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
                RealtekRemoteDevice.GetInstance().SetTime((string error, string msg) =>
                {
                    if (!String.IsNullOrEmpty(error))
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

    /// <summary>
    /// Shows a toast, waits 15 seconds, then asks the controller to reconnect; it expects
    /// protocolController to be a Realtek_SYSAREN_Controller, which OnNetworkStateChanged sets up
    /// by calling SwitchHardware first.
    /// </summary>
    public IEnumerator ReConnectRealteck()
    {
        Realtek_SYSAREN_Controller con = protocolController as Realtek_SYSAREN_Controller;
        con.ShowToast("链接上WiFi！");
        yield return new WaitForSeconds(15f);
        con.ReConnectRealteck();
    }

    /// <summary>
    /// Handles NativeHelper's network-change event by rerunning detection. HardwardType.JieLi
    /// switches and connects at once, while HardwardType.Realtek switches and leaves reconnection
    /// to ReConnectRealteck instead of calling Connect.
    /// </summary>
    public void OnNetworkStateChanged()
    {
        string currentSSID = GetComponent<NativeHelper>().GetWifiSSID();
        Debug.Log("当前SSID " + currentSSID);
        HardwardType type = DetectHardware();
        if (type == HardwardType.None)
        {
        }
        else if (type == HardwardType.JieLi)
        {
            SwitchHardware(type);
            Connect(type);
        }
        else if (type == HardwardType.Realtek)
        {
            //Realtek要主动重连一次，会导致视频闪烁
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
    /// Chooses the settings scene from App.hardware; any value other than HardwardType.Realtek
    /// opens Settings.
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
    /// Flips hide_control between 0 and 1 and applies it. Showing reactivates the control wrapper;
    /// hiding deactivates it and schedules the top bar to fade after five seconds. The controller
    /// is then told the new hidden state, read back from the preference.
    /// </summary>
    public void OnHideControlButtonClick()
    {
        int hide = PlayerPrefs.GetInt("hide_control");
        
        if (hide == 1) //hide=1 true 切换成0
        {
            PlayerPrefs.SetInt("hide_control", 0);
            controlWrapper.alpha = 1;
            controlWrapper.gameObject.SetActive(true);
            showHideButton.GetComponentInChildren<Text>().text = "O n";
            if (protocolController is Sydelia_SYSAREN_Controller)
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
            showHideButton.GetComponentInChildren<Text>().text = "Off"; //相机开
            if (protocolController is Sydelia_SYSAREN_Controller)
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
    /// Fades the top bar and border and disables the top bar's buttons, but only while the control
    /// wrapper is inactive; with controls shown the call does nothing.
    /// </summary>
    public void HideViews()
    {
        if (!controlWrapper.gameObject.activeSelf)
        {
            topBarGroup.alpha = 0;
            borderGroup.alpha = 0;
            Button[] btns = topBarGroup.GetComponentsInChildren<Button>();
            foreach (Button btn in btns)
            {

                btn.interactable = false;
            }
        }
    }

    /// <summary>
    /// Reverses HideViews under the same inactive-wrapper condition, except that showHideButton
    /// stays disabled while the controller is in VR mode.
    /// </summary>
    public void ShowViews()
    {
        if (!controlWrapper.gameObject.activeSelf)
        {
            topBarGroup.alpha = 1;
            borderGroup.alpha = 1;
            Button[] btns = topBarGroup.GetComponentsInChildren<Button>();
            foreach (Button btn in btns)
            {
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

    public IEnumerator ScheduleHideViews()
    {
        // Five seconds after a hide is scheduled the top bar fades, unless OnTouchedMain has
        // stopped the coroutine first.
        yield return new WaitForSeconds(5);
        HideViews();
    }

    /// <summary>
    /// Restores the alpha that the photo button lowered for HardwardType.Realtek; interactability
    /// is not touched.
    /// </summary>
    public void TakePhotoSuc()
    {
        controlWrapper.alpha = 1;
        topBarGroup.alpha = 1;
    }

    /// <summary>
    /// Toggles the top bar on a tap, using its alpha as the state: 0 means hidden, anything else
    /// means shown. A pending scheduled hide is stopped first so it cannot undo the toggle.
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
	/// Switches between the center group and the cloud seekbar, so exactly one of them is active
	/// after each touch.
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
