/*
 * Turns on-screen joystick, tilt, voice and path-drawing input into control bytes for a
 * remote-controlled aircraft, and handles its photo, recording and live-video buttons. Update
 * recomputes the channel bytes and flag bits on a shared protocol object every frame, and
 * FixedUpdate serialises that object as space-separated hex and sends it over the data client at a
 * fixed interval. UI toggles are stored in the shared FYDUIState instance through properties that
 * also swap button sprites. Start has to assign uiState before any of those properties are set,
 * and it wires device, stream and data-client callbacks that OnDestroy removes again. Timed
 * coroutines raise one-shot flag bits and clear them after a delay.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class Helicopter_SYSAREN_Controller : ProtocolController
{
    public JLRemoteDevice remoteDevice;
    public JLRTPlayControl rtPlayControl;
    public Joystick leftJoystick;
    public Joystick rightJoystick;
    public GameObject toastPrefab;

    /// <summary>
    /// Anchored positions for the two joystick groups; right-hand mode in Start swaps which group
    /// goes to which position.
    /// </summary>
    public Vector2 leftJoystickPostion;
    public Vector3 rightJoystickPostion;

    public string controlScene;

    /// <summary>
    /// Inspector switches read once in Start: isOpen1080 requests VGA at start and labels it
    /// "1080", isDefaultLowSpeed forces speed index 0, and isStaticHeight forces StaticHeightMode
    /// off.
    /// </summary>
    public bool isDefaultVGA;
    public bool isDefaultLowSpeed;
    public bool isOpen1080;
    public bool isStaticHeight;
    public static string PREF_SPEED_INDEX = "jl_pref_speed_index";
    /// <summary>
    /// Seconds between outgoing control frames, measured in FixedUpdate by summing fixed time
    /// steps.
    /// </summary>
    public float duration = 0.04f;
    /// <summary>
    /// Multiplier applied to each trim seekbar value before it is added to its channel byte; a
    /// seekbar value of 2 shifts the channel by 8.
    /// </summary>
    public int perParameters = 4;
    /// <summary>
    /// Copied into the protocol's HEAD and END in Start, so changing them in the inspector only
    /// takes effect on the next Start.
    /// </summary>
    public byte  HEAD = 0x66;
    public byte  END = 0x99;

    /// <summary>
    /// Single-bit masks ORed into protocol.FLAG; each sits at its own bit, so setting or clearing
    /// one leaves the others intact.
    /// </summary>
    static int TAKE_OFF = (1 << 0);
    static int LAND = (1 << 1);
    static int STOP = (1 << 2);
    static int TURN_OUT = (1 << 3);
    static int NO_HEAD = (1 << 4);
    static int RETURN_BACK = (1 << 5);
    static int TURN_OUT2 = (1 << 6);
    static int CORRECTION = (1 << 7);

    /// <summary>
    /// Guards the forced-disconnect dialog so repeated messages open it only once.
    /// </summary>
    private bool dialogShown;

    public GameObject recodingGroup;

    /// <summary>
    /// Fraction of the half-range around 128 that the right stick may use for AIL and ELE, indexed
    /// by speedIndex.
    /// </summary>
    public float[] speedValues = { 0.3f, 0.6f, 1.0f };
    /// <summary>
    /// Stored in uiState; the setter also relabels the speed button, but only for indexes 0 to 2,
    /// matching the three entries of speedValues.
    /// </summary>
    public int speedIndex
    {
        get { return uiState.speedIndex; }
        set
        {
            uiState.speedIndex = value;
            if (speedIndex == 0)
            {
                speedButton.GetComponentInChildren<Text>().text = "30%";
            }
            else if (speedIndex == 1)
            {
                speedButton.GetComponentInChildren<Text>().text = "60%";
            }
            else if (speedIndex == 2)
            {
                speedButton.GetComponentInChildren<Text>().text = "100%";
            }
        }
    }

    /// <summary>
    /// True when the stored "hide_control" preference is 1; the mode setters then leave joystick
    /// properties alone.
    /// </summary>
    private bool isControlHide
    {
        get { return PlayerPrefs.GetInt("hide_control") == 1; }
    }

    FYDUIState uiState;

    /// <summary>
    /// Each mode property keeps its value in uiState and swaps its button sprite, so reading the
    /// property gives the saved state.
    /// </summary>
    private bool noHeadMode
    {
        get { return uiState.noHeadMode; }
        set
        {
            uiState.noHeadMode = value;
            if (noHeadMode)
            {
                noHeadButton.GetComponent<Image>().sprite = openNoHeadSprite;
            }
            else
            {
                noHeadButton.GetComponent<Image>().sprite = closeNoHeadSprite;
            }
        }
    }

    private bool EnableGyroscope
    {
        get { return uiState.enableGyroscope; }
        set
        {
            uiState.enableGyroscope = value;
            if (uiState.enableGyroscope)
            {
                gyroscopeButton.GetComponent<Image>().sprite = openGyroscopeSprite;
            }
            else
            {
                gyroscopeButton.GetComponent<Image>().sprite = closeGyroscopeSprite;
            }
        }
    }

    private bool oneKeyReturn
    {
        get { return uiState.oneKeyReturn; }
        set
        {
            uiState.oneKeyReturn = value;
            // The return button may be unassigned, so the sprite swap is skipped instead of
            // failing.
            if (!returnButton)
            {
                return;
            }

            if (uiState.oneKeyReturn)
            {
                returnButton.GetComponent<Image>().sprite = openOneKeyReturnSprite;
            }
            else
            {
                returnButton.GetComponent<Image>().sprite = closeOneKeyReturnSprite;
            }
        }
    }

    /// <summary>
    /// Static-height mode shows the take-off, land, stop and voice buttons and makes the throttle
    /// stick spring back to centre; turning it off holds the throttle stick at the bottom and stops
    /// any running speech recognition.
    /// </summary>
    public bool StaticHeightMode
    {
        get { return uiState.staticHeightMode; }
        set
        {
            uiState.staticHeightMode = value;

            landButton.gameObject.SetActive(uiState.staticHeightMode);
            takeOffButton.gameObject.SetActive(uiState.staticHeightMode);
            stopButton.gameObject.SetActive(uiState.staticHeightMode);
            voiceButton.gameObject.SetActive(uiState.staticHeightMode);

            if (uiState.staticHeightMode)
            {
                staticHeightButton.GetComponent<Image>().sprite = openStaticHeightSprite;
                if (!isControlHide)
                {
                    leftJoystick.bounceVertical = true;
                    leftJoystick.InputVector = new Vector2(0, 0);
                }
            }
            else
            {
                staticHeightButton.GetComponent<Image>().sprite = closeStaticHeightSprite;
                if (!isControlHide)
                {
                    leftJoystick.bounceVertical = false;
                    leftJoystick.InputVector = new Vector2(0, -1.0f);
                }
                // pocketSphinx is still null when Start first sets this property, since
                // SetupPocketSphinx runs later.
                if (pocketSphinx != null && pocketSphinx.isRecognizing)
                {
                    OnVoiceButtonClick(voiceButton);
                }
            }

            // Recomputes the protocol bytes at once from the new stick state rather than waiting
            // for the next frame.
            Update();
        }
    }

    /// <summary>
    /// Gravity mode lets device tilt drive the right stick in Update, so touch input on that stick
    /// is turned off; leaving the mode re-enables touch and recentres the stick.
    /// </summary>
    public bool GravityMode
    {
        get { return uiState.gravityMode; }
        set
        {
            uiState.gravityMode = value;
            if (GravityMode)
            {
                gravityButton.GetComponent<Image>().sprite = openGravitySprite;
                if (!isControlHide)
                {
                    rightJoystick.touchable = false;
                }
            }
            else
            {
                gravityButton.GetComponent<Image>().sprite = closeGravitySprite;
                if (!isControlHide)
                {
                    rightJoystick.touchable = true;
                    rightJoystick.InputVector = new Vector2(0, 0);
                }
            }

            Update();
        }
    }

    /// <summary>
    /// Static, so a cloud state detected once stays set for the rest of the process, including
    /// across scene reloads.
    /// </summary>
    static float g_curLoadTime = 0;
    static bool g_ISCLOUD = false;

    // Use this for initialization
    void Start()
    {
        // Start registers every device, stream and data-client callback before uiState is loaded
        // and the mode properties are set from it.
        Umeng.GA.StartLevel("VGA模式");
        
        remoteDevice = JLRemoteDevice.GetInstance();
        protocol = SYSAREN_Protocol.Instance;
        protocol.HEAD = HEAD;
        protocol.END = END;
        Debug.Log("persistentDataPath " + Application.persistentDataPath);
        Debug.Log(System.DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));

        // Photo confirmation shown through an instantiated toast prefab as well as the static
        // toast helper.
        remoteDevice.onTakePhoto.AddListener(() =>
        {
            var gb = Instantiate(toastPrefab);
            var t = gb.GetComponent<Toast>();
            gb.GetComponentInChildren<Text>().text = I18n.Instance.s("takephotoSuccess");
            t.Show(1);
            Toast.ShowToast(I18n.Instance.s("takephotoSuccess"), 1);
        });
        recodingGroup.SetActive(false);

        // If the device is already connected the data socket is opened at once; otherwise the
        // onConnect listener opens it.
        if (remoteDevice.isConnected)
        {
            dataClient.InitSocket();
        }

        // On each connect the SD card state is requested, the socket is reopened and preRecvNum
        // resets, so a fresh command sequence starts at 0.
        remoteDevice.onConnect.AddListener(() =>
        {

            remoteDevice.GetSDCardState(msg =>
           {
           });

            dataClient.InitSocket();
            preRecvNum = 0;
        });

        remoteDevice.onError.AddListener((error) =>
        {
            Debug.Log("Jie Li client onError: " + error);
        });

        // SD card state replies become toasts; a connection reply saying the device is taken opens
        // a quit dialog whose any-button response quits the app.
        remoteDevice.onReceive.AddListener((msg) =>
        {
            if (msg.name.Equals(JLCommon.CMD_SDCARD_STATE))
            {
                if (msg.args[0].Equals(JLCommon.ARGS_SDCARD_ONLINE))
                {
                    ShowToast(I18n.Instance.s("SDCardOnline"));
                }
                else if (msg.args[0].Equals(JLCommon.ARGS_SDCARD_OFFLINE))
                {
                    ShowToast(I18n.Instance.s("SDCardOffline"));
                }
                else
                {
                    ShowToast(I18n.Instance.s("SDCardError"));
                }
            }
            //被迫下线！
            else if (msg.name.Equals(JLCommon.CMD_APP_REQUEST_CONNECTION) && msg.args[0].Equals(JLCommon.ARGS_DEVICE_HAS_TAKEN) && (!dialogShown))
            {
                dialogShown = true;
                GetComponent<NativeHelper>().onClickIndex.AddListener((index) =>
                {
                    Application.Quit();
                });
                GetComponent<NativeHelper>().ShowDialog(string.Empty, "设备被其他人占用", "退出", null);
            }
        });

        // A failed device verification quits the app; a success only posts a message.
        remoteDevice.onVerifyDevcie.AddListener((isVerified) => {
            Debug.Log("验证回调");
            if(isVerified == false)
            {
                NotificationCenter.Instance.Post("RtMessage", "验证失败");
                Application.Quit();
            }
            else
            {
                 NotificationCenter.Instance.Post("RtMessage", "验证成功");
            }
        });
        // Requests VGA before the stream opens; the stream-open callback below then labels the
        // size button "1080" instead of "VGA".
        if (isOpen1080)
        {
            rtPlayControl.SizeMode = JLCommon.ARGS_RT_STREAM_VGA;
            rtPlayControl.UpdateChanged();
        }
            
        // When the stream opens, a stream without HD support hides the size button and sets the
        // frame rate to 17; otherwise the button label follows the current size mode.
        rtPlayControl.onRTStreamOpened.AddListener(() =>
        {
            if (!rtPlayControl.IsSupportHD)
            {
                sizeModeButton.gameObject.SetActive(false);
                NotificationCenter.Instance.Post("RtMessage", "不支持720");
                remoteDevice.frameRate = 17;// 不支持720 切换到17fps
            }
            else
            {
                if (rtPlayControl.SizeMode.Equals(JLCommon.ARGS_RT_STREAM_VGA))
                {
                    sizeModeButton.GetComponentInChildren<Text>().text = "VGA";
                    if (isOpen1080)
                    {
                        sizeModeButton.GetComponentInChildren<Text>().text = "1080";
                    }
                    NotificationCenter.Instance.Post("RtMessage", "VGA");
                }
                else
                {
                    sizeModeButton.GetComponentInChildren<Text>().text = "720";
                    NotificationCenter.Instance.Post("RtMessage", "720");
                }
            }
        });

        // A second error listener: if the phone is still on the device's Wi-Fi, the client is
        // recreated and the control scene reloaded.
        remoteDevice.onError.AddListener((msg) =>
        {
            ShowToast("请靠近飞行器 " + msg);

            NativeHelper nativeHelper = GetComponent<NativeHelper>();
            string ssid = nativeHelper.GetWifiSSID();
            if (App.isJLWifi(ssid))
            {
                Debug.Log("Error 重新连接");
                remoteDevice.CreateClient();
                Application.LoadLevel(controlScene);
            }
        });

        // Incoming packets must hold at least four bytes, since the toast text reads data[0] to
        // data[3] before any check.
        dataClient.m_OnRecvEvent.AddListener((data) =>
        {
            ShowToast("收到数据：" + data[0] + "," + data[1] + "," + data[2] + "," + data[3]);
            // Only packets whose first byte is 0x66 are handled.
            if (data[0] == 0x66)
            {
                // data[3] acts as a change marker: a command in data[2] runs only when data[3]
                // differs from the last one seen, so repeated copies of the same packet trigger
                // one photo (0x01) or one record toggle (0x02). Right after a connect, a packet
                // with data[3] equal to 0 is treated as already seen.
                if (preRecvNum != data[3])
                {
                    preRecvNum = data[3];
                    if (data[2] == 0x01)
                    {
                        OnPhotoClick(null);
                    }
                    else if (data[2] == 0x02)
                    {
                        OnRecordClick(null);
                    }
                }

                // Bit 0 of data[1] switches the controller into cloud mode; nothing shown clears
                // it again.
                byte sw = data[1];
                byte mask = 0x01;
                bool cloud = System.Convert.ToBoolean(sw & mask);
                if (cloud && (!g_ISCLOUD))
                {
                    g_ISCLOUD = true;
                }
            }
        });

        // Removing first keeps a reloaded scene from adding a second observer for the same name.
        NotificationCenter.Instance.RemoveObserver("RtMessage");
        NotificationCenter.Instance.AddObserver("RtMessage", (name, msg) =>
        {
            ShowToast((string)msg);
        });

        // Must come before the property assignments below, since every mode setter writes into
        // uiState.
        uiState = FYDUIState.Instance;

        // Reassigning each stored value runs its setter, which brings sprites and joystick
        // behaviour in line with the saved state.
        StaticHeightMode = uiState.staticHeightMode;
        GravityMode = uiState.gravityMode;
        noHeadMode = uiState.noHeadMode;
        oneKeyReturn = uiState.oneKeyReturn;

        beingTurnOut = false;
        readyToTurnOut = false;

        // Speed Mode
        speedIndex = PlayerPrefs.GetInt(PREF_SPEED_INDEX, 2);
        if (isDefaultLowSpeed)
        {
            speedIndex = 0;
        }

        // 定高
        if (isStaticHeight)
        {
            StaticHeightMode = false;
        }

        // Right Hand Mode
        if (uiState.rightHandMode)
        {
            gasJoystickGroup.GetComponent<RectTransform>().anchoredPosition = rightJoystickPostion;
            dirJoystickGroup.GetComponent<RectTransform>().anchoredPosition = leftJoystickPostion;

            Vector2 v = ELESeekbar.GetComponent<RectTransform>().anchoredPosition;
            ELESeekbar.GetComponent<RectTransform>().anchoredPosition = new Vector2(-v.x, v.y);
        }
        else
        {
            gasJoystickGroup.GetComponent<RectTransform>().anchoredPosition = leftJoystickPostion;
            dirJoystickGroup.GetComponent<RectTransform>().anchoredPosition = rightJoystickPostion;

            Vector2 v = ELESeekbar.GetComponent<RectTransform>().anchoredPosition;
            ELESeekbar.GetComponent<RectTransform>().anchoredPosition = new Vector2(v.x, v.y);
        }

        //parameters
        if (uiState.autoSaveParamters)
        {
            ELESeekbar.CurrentValue = uiState.ELESeekbarValue;
            AILSeekbar.CurrentValue = uiState.AILSeekbarValue;
            RUDDSeekbar.CurrentValue = uiState.RUDDSeekbarValue;
        }

        ELESeekbar.onValueChanged.AddListener((value) =>
        {
            uiState.ELESeekbarValue = ELESeekbar.CurrentValue;
            // A distinct sound marks the centre and both ends of the trim range; any other value
            // plays the turn sound.
            if (value == 0 || value == ELESeekbar.maxValue || value == -ELESeekbar.maxValue)
            {
                AudioManager.Instance.PlayMiddle();
            }
            else
            {
                AudioManager.Instance.PlayTurn();
            }
        });

        AILSeekbar.onValueChanged.AddListener((value) =>
        {
            uiState.AILSeekbarValue = AILSeekbar.CurrentValue;
            if (value == 0 || value == AILSeekbar.maxValue || value == -AILSeekbar.maxValue)
            {
                AudioManager.Instance.PlayMiddle();
            }
            else
            {
                AudioManager.Instance.PlayTurn();
            }
        });

        RUDDSeekbar.onValueChanged.AddListener((value) =>
        {
            uiState.RUDDSeekbarValue = RUDDSeekbar.CurrentValue;
            if (value == 0 || value == RUDDSeekbar.maxValue || value == -RUDDSeekbar.maxValue)
            {
                AudioManager.Instance.PlayMiddle();
            }
            else
            {
                AudioManager.Instance.PlayTurn();
            }
        });

        //drawing
        littleDrone.GetComponent<MoveOnPath>().onMoveStarted.AddListener(OnPathMoveStarted);
        littleDrone.GetComponent<MoveOnPath>().onMoveUpdate.AddListener(OnPathMoveUpdated);
        littleDrone.GetComponent<MoveOnPath>().onMoveEnded.AddListener(OnPathMoveEnded);

        // The drawing area sits on the side opposite the throttle group.
        if (uiState.rightHandMode)
        {
            uiLineRenderer.rightAreaDraw = false;
        }
        else
        {
            uiLineRenderer.rightAreaDraw = true;
        }

        if (!drawingMode)
        {
            uiLineRenderer.gameObject.SetActive(false);
            littleDrone.gameObject.SetActive(false);
        }

        // recognition
        SetupPocketSphinx();

        // news
        GetComponent<NativeHelper>().onNetWorkStateChanged.AddListener(OnNetworkStateChanged);

        // record
        if (remoteDevice.IsRecording)
        {
            recording = true;
            recodingGroup.GetComponent<RecordGroup>().recordingTime = remoteDevice.GetRecordingTime();
            recodingGroup.SetActive(true);
            recodingGroup.GetComponent<RecordGroup>().StartRecord();
            StartCoroutine(RecordingCounter());
        }
    }

    /// <summary>
    /// Clears isDisConnecting five seconds after being started.
    /// </summary>
    IEnumerator DelayConnectDevice()
    {
        yield return new WaitForSeconds(5.0f);
        isDisConnecting = false;
        ShowToast("解除断开！");
    }

    /// <summary>
    /// Loads the Chinese model when the current locale is ZH_CN and the English model otherwise,
    /// then hooks partial and final results.
    /// </summary>
    void SetupPocketSphinx()
    {
        pocketSphinx = PocketSphinx.Instance;
        if (I18n.Instance.CurrentLocale == I18n.ZH_CN)
        {
            Debug.Log("使用中文语音识别");
            pocketSphinx.Setup("zh-ptm");
        }
        else
        {
            Debug.Log("使用英文语音识别");
            pocketSphinx.Setup("en");
        }
        pocketSphinx.onParticalResult.AddListener(OnSphinxParticalResult);
        pocketSphinx.onResult.AddListener(OnSphinxResult);
    }

    /// <summary>
    /// Remembers the latest partial hypothesis, lowercased, and restarts listening so a final
    /// result for it follows.
    /// </summary>
    public void OnSphinxParticalResult(string result)
    {
        sphinxResult = result.ToLower();
        pocketSphinx.Stop();
        pocketSphinx.StartListening();
    }

    /// <summary>
    /// A final result is acted on only when it matches the stored partial hypothesis; the stored
    /// value is cleared afterwards either way. The first matching branch wins, so "take off" is
    /// checked before "landing", and "left" before "right".
    /// </summary>
    public void OnSphinxResult(string result)
    {
        result = result.ToLower();
        if (result.Equals(sphinxResult))
        {
            Debug.Log("Result: " + result);
            Toast.ShowToast(result, 1);

            if (result.Contains("起飞") || result.Contains("一键起飞") || result.Contains("take off"))
            {
                TakeOff();
            }
            else if (result.Contains("降落") || result.Contains("一键降落") || result.Contains("landing"))
            {
                Land();
            }
            else if (result.Contains("停止") || result.Contains("紧急停止") || result.Contains("stop"))
            {
                Stop();
            }
            else if (result.Contains("高一点") || result.Contains("higher"))
            {
                // Height commands push the throttle stick fully for 0.5 s; the direction commands
                // below push the right stick for 2 s and then recentre it. A later command's reset
                // can cut an earlier one short, since both write the same stick.
                RunAction(() =>
                {
                    leftJoystick.InputVector = new Vector2(0, 1.0f);
                }, () =>
                {
                    leftJoystick.InputVector = new Vector2(0, 0);
                }, 0.5f);
            }
            else if (result.Contains("低一点") || result.Contains("lower"))
            {
                RunAction(() =>
                {
                    leftJoystick.InputVector = new Vector2(0, -1.0f);
                }, () =>
                {
                    leftJoystick.InputVector = new Vector2(0, 0);
                }, 0.5f);
            }
            else if (result.Contains("向前") || result.Contains("forward"))
            {
                RunAction(() =>
                {
                    rightJoystick.InputVector = new Vector2(0, 1.0f);
                }, () =>
                {
                    rightJoystick.InputVector = new Vector2(0, 0);
                }, 2.0f);
            }
            else if (result.Contains("向左") || result.Contains("left"))
            {
                RunAction(() =>
                {
                    rightJoystick.InputVector = new Vector2(-1.0f, 0);
                }, () =>
                {
                    rightJoystick.InputVector = new Vector2(0, 0);
                }, 2.0f);
            }
            else if (result.Contains("向后") || result.Contains("backward"))
            {
                RunAction(() =>
                {
                    rightJoystick.InputVector = new Vector2(0, -1.0f);
                }, () =>
                {
                    rightJoystick.InputVector = new Vector2(0, 0);
                }, 2.0f);
            }
            else if (result.Contains("向右") || result.Contains("right"))
            {
                RunAction(() =>
                {
                    rightJoystick.InputVector = new Vector2(1.0f, 0);
                }, () =>
                {
                    rightJoystick.InputVector = new Vector2(0, 0);
                }, 2.0f);
            }
        }
        sphinxResult = string.Empty;
    }

    /// <summary>
    /// Runs action1, waits waitBetween seconds, then runs action2; the wait makes this a coroutine.
    /// </summary>
    IEnumerator RunActionImpl(System.Action action1, System.Action action2, float waitBetween)
    {
        action1();
        yield return new WaitForSeconds(waitBetween);
        action2();
    }

    void RunAction(System.Action action1, System.Action action2, float waitBetween)
    {
        StartCoroutine(RunActionImpl(action1, action2, waitBetween));
    }

    /// <summary>
    /// Saves the UI state and detaches the recognizer listeners so a disabled controller no longer
    /// receives speech results.
    /// </summary>
    void OnDisable()
    {
        uiState.Save();

        pocketSphinx.onParticalResult.RemoveListener(OnSphinxParticalResult);
        pocketSphinx.onResult.RemoveListener(OnSphinxResult);

        pocketSphinx.Stop();
    }

    // The device outlives the scene, so the listeners Start added to it go with this controller.
    void OnDestroy()
    {
        remoteDevice.onTakePhoto.RemoveAllListeners();
        remoteDevice.onConnect.RemoveAllListeners();
        remoteDevice.onError.RemoveAllListeners();
        remoteDevice.onReceive.RemoveAllListeners();
        remoteDevice.onVerifyDevcie.RemoveAllListeners();
        dataClient.m_OnRecvEvent.RemoveAllListeners();
    }

    public void OnNetworkStateChanged()
    {
    }

    /// <summary>
    /// Losing focus stops the live stream and, for a recording without an SD card, stops the
    /// recording and hides its overlay; an SD card recording keeps going.
    /// </summary>
    void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            Debug.Log("后台返回，继续播放");
            rtPlayControl.StartRTPlay();
        }
        else
        {
            Debug.Log("退到后台停止播放");
            rtPlayControl.StopRTPlay();
            if (recording && !recodingGroup.GetComponent<RecordGroup>().isCardRecord)
            {
                recording = false;
                remoteDevice.StopNoCardRecord(); 
                recodingGroup.SetActive(false);
                recodingGroup.GetComponent<RecordGroup>().StopRecord();
            }
        }
    }

    /// <summary>
    /// Seconds accumulated toward the next send (cost) and the next no-head beep (costAudio).
    /// </summary>
    float cost;
    float costAudio;
    /// <summary>
    /// readyToTurnOut means the flip is armed and waiting for a stick push; beingTurnOut means flip
    /// values are being sent.
    /// </summary>
    bool readyToTurnOut;// 一键翻转状态
    bool beingTurnOut;

    bool recording;

    SYSAREN_Protocol protocol;

    // Update is called once per frame
    void Update()
    {
        // Tilt x and y drive the right stick directly each frame while gravity mode is on.
        if (GravityMode)
        {
            float x = Input.acceleration.x;
            float y = Input.acceleration.y;
            float z = Input.acceleration.z;
            Debug.Log("x: " + x + " y: " + y + " z: " + z);
            rightJoystick.InputVector = new Vector2(x, y);
        }

        // During a flip, AIL and ELE are not recomputed, so the extreme values set below are what
        // gets sent for the whole flip.
        if (!beingTurnOut)
        {
            // 在自定义区域的数值
            int boundMini = 128 - (int)(128 * speedValues[speedIndex]);
            int boundMax = 128 + (int)(128 * speedValues[speedIndex]);

            // Voice control narrows the range to 77..179, and drawing mode, checked last,
            // overrides it with 96..160.
            if (pocketSphinx != null && pocketSphinx.isRecognizing)
            {
                boundMini = 128 - (int)(128 * 0.4);
                boundMax = 128 + (int)(128 * 0.4);
            }

            if (drawingMode)
            {
                boundMini = 128 - (int)(128 * 0.25);
                boundMax = 128 + (int)(128 * 0.25);
            }

            // Maps stick -1..1 linearly onto boundMini..boundMax; at 100% speed a full push gives
            // 256, which the clamp below brings to 255.
            int AIL = (int)((rightJoystick.Horizontal() + 1) / 2 * (boundMax - boundMini) + boundMini);
            int ELE = (int)((rightJoystick.Vertical() + 1) / 2 * (boundMax - boundMini) + boundMini);

            // Trim is added, then any value off 128 moves one further step away from it. With a
            // centred stick and a seekbar value of 2, 128 + 8 = 136 becomes 137; exactly 128 is
            // left alone. Clamping to 0..255 comes last so the byte cast cannot wrap.
            AIL += uiState.AILSeekbarValue * perParameters;
            if (AIL < 128)
            {
                AIL -= 1;
            }
            if (AIL > 128)
            {
                AIL += 1;
            }

            if (AIL > 255)
            {
                AIL = 255;
            }
            else if (AIL < 0)
            {
                AIL = 0;
            }

            ELE += uiState.ELESeekbarValue * perParameters;
            if (ELE < 128)
            {
                ELE -= 1;
            }
            if (ELE > 128)
            {
                ELE += 1;
            }
            if (ELE > 255)
            {
                ELE = 255;
            }
            else if (ELE < 0)
            {
                ELE = 0;
            }

            protocol.AIL = (byte)AIL;
            protocol.ELE = (byte)ELE;
        }

        // Throttle uses the full range with no speed limit or trim: stick -1 gives 0, centre 128,
        // full up 256 clamped to 255.
        protocol.THR = (byte)Mathf.Clamp((int)((leftJoystick.Vertical() + 1) / 2f * 256), 0, 255);//最大255
        // Rudder follows the same trim, nudge and clamp steps as AIL and ELE but over the full
        // range: a centred stick with a seekbar value of -3 gives 128 - 12 = 116, then 115.
        int RUDD = (int)((leftJoystick.Horizontal() + 1) / 2 * 256);//最大255
        RUDD += uiState.RUDDSeekbarValue * perParameters;
        if (RUDD < 128)
        {
            RUDD -= 1;
        }
        if (RUDD > 128)
        {
            RUDD += 1;
        }
        if (RUDD > 255)
        {
            RUDD = 255;
        }
        else if (RUDD < 0)
        {
            RUDD = 0;
        }
        protocol.RUDD = (byte)RUDD;

        // 翻转控制
        if (readyToTurnOut)
        {
            if (rightJoystick.Horizontal() >= 0.75f)  // -> INCLINING2_RIGHT
            {
                protocol.AIL = 255;
                beingTurnOut = true;
            }
            else if (rightJoystick.Horizontal() <= -0.75f) // -> INCLINING2_LEFT
            {
                protocol.AIL = 0;
                beingTurnOut = true;
            }
            else if (rightJoystick.Vertical() >= 0.75f) // -> INCLINING2_FORWARD
            {
                protocol.ELE = 255;
                beingTurnOut = true;
            }
            else if (rightJoystick.Vertical() <= -0.75f) // -> INCLINING2_BACK
            {
                protocol.ELE = 0;
                beingTurnOut = true;
            }

            if (beingTurnOut)
            {
                readyToTurnOut = false;
                protocol.FLAG |= (byte)TURN_OUT;
                protocol.FLAG |= (byte)TURN_OUT2;
                StartCoroutine(StartTurnOut());
            }
        }

        // 无头模式
        if (noHeadMode)
        {
            protocol.FLAG |= (byte)NO_HEAD;
        }
        else
        {
            protocol.FLAG &= (byte)~NO_HEAD;
        }

        // 一键返航
        if (oneKeyReturn)
        {
            protocol.FLAG |= (byte)RETURN_BACK;
        }
        else
        {
            protocol.FLAG &= (byte)~RETURN_BACK;
        }

        // Pausing leaves drawing mode.
        if (pause && drawingMode)
        {
            OnDrawingModeButtonClick(drawingButton);
        }
        if (dataClient != null)
        {
            // In cloud mode the client's pause is left alone because FixedUpdate sends frames even
            // while paused.
            if (!g_ISCLOUD)
            {
                dataClient.pause = pause;
            }
        }
    }

    /// <summary>
    /// Sends the current frame each time at least duration seconds have accumulated; with a 0.02 s
    /// fixed step and the default 0.04, that is every second step.
    /// </summary>
    void FixedUpdate()
    {
        // 更新飞行数据
        cost += Time.fixedDeltaTime;
        if(cost >= duration)
        {
            cost = 0;
            Debug.Log(protocol);
            // In cloud mode a frame goes out while paused with isON reflecting the pause;
            // otherwise frames go out only while not paused. Either way the device must be
            // connected and verified.
            if (g_ISCLOUD)
            {
                if (remoteDevice != null && remoteDevice.isConnected)
                {
                    protocol.isON = !pause;

                    // BitConverter renders bytes as dash-separated hex pairs, so { 0x66, 0x0A }
                    // becomes "66-0A", sent as "66 0A".
                    string[] comArray = System.BitConverter.ToString(protocol.data).Split('-');
                    if (JLRemoteDevice.isVerified)
                    {
                        dataClient.Send(string.Join(" ", comArray));
                    }
                }
            }
            else
            {
                if (remoteDevice != null && remoteDevice.isConnected && !pause)
                {
                    // Send frame
                    string[] comArray = System.BitConverter.ToString(protocol.data).Split('-');
                    if (JLRemoteDevice.isVerified)
                    {
                        dataClient.Send(string.Join(" ", comArray));
                    }
                }
            }
        }

        // 提示音
        costAudio += Time.fixedDeltaTime;
        if (noHeadMode && costAudio >= 1f)
        {
            costAudio = 0;
            AudioManager.Instance.PlayTurn();
        }
    }

    // 开始一键翻转
    IEnumerator StartTurnOut()
    {
        yield return new WaitForSeconds(0.3f);
        protocol.FLAG &= (byte)~TURN_OUT;
        protocol.FLAG &= (byte)~TURN_OUT2;
        beingTurnOut = false;
        turnOutButton.GetComponent<Image>().sprite = closeTurnOut;
    }

    /// <summary>
    /// Holds one flag bit for a second, then clears it; the correction flag also turns the
    /// gyroscope indicator back off when it ends.
    /// </summary>
    IEnumerator AddFlag(int flag)
    {
        protocol.FLAG |= (byte)flag;
        yield return new WaitForSeconds(1.0f);
        protocol.FLAG &= (byte)~flag;
        if(flag == CORRECTION) {
            EnableGyroscope = false;
        }
    }

    /// <summary>
    /// TakeOff, Land and Stop raise their one-second flag only in static-height mode; otherwise
    /// only the base behaviour runs.
    /// </summary>
    public override void TakeOff()
    {
        base.TakeOff();
        if (StaticHeightMode)
        {
            StartCoroutine(AddFlag(TAKE_OFF));
        }
    }

    public override void Land()
    {
        base.Land();
        if (StaticHeightMode)
        {
            StartCoroutine(AddFlag(LAND));
        }
    }

    /// <summary>
    /// Each press toggles the armed state unless a flip is running; arming starts a 4-second
    /// timeout and disarming clears both flip bits.
    /// </summary>
    public override void TurnOut()
    {
        base.TurnOut();
        if (beingTurnOut)
        {
            return;
        }

        readyToTurnOut = !readyToTurnOut;
        if (readyToTurnOut)
        {
            turnOutButton.GetComponent<Image>().sprite = openTurnOut;
            StartCoroutine(TurnOutReset());
        }
        else
        {
            protocol.FLAG &= (byte)~TURN_OUT;
            protocol.FLAG &= (byte)~TURN_OUT2;
            turnOutButton.GetComponent<Image>().sprite = closeTurnOut;
        }
    }

    /// <summary>
    /// Disarms the flip if no stick push started one within 4 seconds.
    /// </summary>
    IEnumerator TurnOutReset()
    {
        yield return new WaitForSeconds(4f);
        if (!beingTurnOut)
        {
            protocol.FLAG &= (byte)~TURN_OUT;
            protocol.FLAG &= (byte)~TURN_OUT2;
            beingTurnOut = false;
            turnOutButton.GetComponent<Image>().sprite = closeTurnOut;
            readyToTurnOut = false;
        }
    }

    /// <summary>
    /// In static-height mode Stop also leaves drawing mode.
    /// </summary>
    public override void Stop()
    {
        base.Stop();
        Debug.Log("Stop");
        if (StaticHeightMode)
        {
            StartCoroutine(AddFlag(STOP));
            if (drawingMode)
            {
                OnDrawingModeButtonClick(drawingButton);
            }
        }
    }

    public void ShowToast(string text)
    {
    }

    public void OnRecordError(int state, string text)
    {
        ShowToast("录像出错");
        Debug.Log("state " + state + " text " + text);
    }

    /// <summary>
    /// With an SD card online the photo is taken on the card and the reply is shown as a toast;
    /// otherwise the device's plain photo command is used.
    /// </summary>
    public override void OnPhotoClick(Button button)
    {
        base.OnPhotoClick(button);
        AudioManager.Instance.PlayerShutter();

        // sd
        if (remoteDevice.sdCardState.Equals(JLCommon.ARGS_SDCARD_ONLINE))
        {
            remoteDevice.SDCardTakePhoto((msg) =>
            {
                if (msg.args[0].Equals(JLCommon.ARGS_TAKE_PHOTO_SUCCESS))
                {
                    ShowToast(I18n.Instance.s("SDCSuc"));

                    var gb = Instantiate(toastPrefab);
                    var t = gb.GetComponent<Toast>();
                    gb.GetComponentInChildren<Text>().text = I18n.Instance.s("SDCSuc");
                    t.Show(1);
                }
                else
                {
                    ShowToast("error：" + msg.args[1]);
                    var gb = Instantiate(toastPrefab);
                    var t = gb.GetComponent<Toast>();
                    gb.GetComponentInChildren<Text>().text = "错误：" + msg.args[1];
                    t.Show(1);
                }
            });
        }
        else
        {
            remoteDevice.TakePhoto();
        }
    }

    /// <summary>
    /// Refreshes the overlay timer every half second until recording turns false; card recordings
    /// count locally in 0.5 s steps, phone recordings read the device's elapsed time.
    /// </summary>
    IEnumerator RecordingCounter()
    {
        while (recording)
        {

            if (recodingGroup.GetComponent<RecordGroup>().isCardRecord)
            {
                recodingGroup.GetComponent<RecordGroup>().recordingTime += 0.5f;
            }
            else
            {
                recodingGroup.GetComponent<RecordGroup>().recordingTime = remoteDevice.GetRecordingTime();
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Toggles recording on the SD card when it is online, using the card's recording state to pick
    /// start or stop; otherwise toggles phone-side recording, opening the live stream first if it
    /// is closed.
    /// </summary>
    public void VALLATRODeviceRecord(Button button)
    {
        // SD Card
        if (remoteDevice.sdCardState.Equals(JLCommon.ARGS_SDCARD_ONLINE))
        {
            recodingGroup.GetComponent<RecordGroup>().isCardRecord = true;
            if (!remoteDevice.sdCardRecordState.Equals(JLCommon.ARGS_IN_RECORDING))
            {
                remoteDevice.SDCardStartRecord((msg) =>
                {
                    if (msg.args[0].Equals(JLCommon.ARGS_START_RECORD_SUCCESS))
                    {
                        ShowToast(I18n.Instance.s("SDCardStartRecord"));
                        recording = true;
                    }
                    else
                    {
                        // A failed start returns before the overlay is shown, so recording stays
                        // false.
                        ShowToast("错误: " + msg.args[1]);
                        return;
                    }

                    recodingGroup.SetActive(true);
                    recodingGroup.GetComponent<RecordGroup>().StartRecord();
                    StartCoroutine(RecordingCounter());
                });
            }
            else
            {
                remoteDevice.SDCardStopRecord((msg) =>
                {
                    // After a stop reply, success or not, the overlay and counter are reset.
                    if (msg.args[0].Equals(JLCommon.ARGS_STOP_RECORD_SUCCESS))
                    {
                        ShowToast(I18n.Instance.s("SDCardStopRecord"));
                    }
                    else
                    {
                        ShowToast("错误: " + msg.args[1]);
                    }

                    recording = false;
                    recodingGroup.GetComponent<RecordGroup>().recordingTime = 0;
                    recodingGroup.SetActive(false);
                    recodingGroup.GetComponent<RecordGroup>().StopRecord();
                });
            }
        }
        else
        {
            recodingGroup.GetComponent<RecordGroup>().isCardRecord = false;
            // No SD Card
            if (!remoteDevice.IsRecording)
            {
                if (!rtPlayControl.IsRTStreamOpened)
                {
                    rtPlayControl.StartRTPlay();
                }
                remoteDevice.StartNoCardRecord();
                recording = true;
                ShowToast(I18n.Instance.s("StartRecord"));
                recodingGroup.SetActive(true);
                recodingGroup.GetComponent<RecordGroup>().StartRecord();
                StartCoroutine(RecordingCounter());

            }
            else
            {
                remoteDevice.StopNoCardRecord();
                recording = false;
                recodingGroup.GetComponent<RecordGroup>().recordingTime = 0;
                ShowToast(I18n.Instance.s("StopRecord"));
                recodingGroup.SetActive(false);
                recodingGroup.GetComponent<RecordGroup>().StopRecord();
            }
        }
    }

    /// <summary>
    /// Recording runs only for devices where App.isVALLATRODevice is set; the button sound and base
    /// behaviour run for every device.
    /// </summary>
    public override void OnRecordClick(Button button)
    {
        base.OnRecordClick(button);
        AudioManager.Instance.PlayTurn();

        // VALLATRO device record
        if (App.isVALLATRODevice)
        {
            VALLATRODeviceRecord(button);
            return;
        }
    }

    /// <summary>
    /// Toggles the live stream and shows the matching preview sprite.
    /// </summary>
    public override void OnPreviewClick(Button button)
    {
        base.OnPreviewClick(button);
        if (rtPlayControl.IsRTStreamOpened)
        {
            rtPlayControl.StopRTPlay();
            button.GetComponent<Image>().sprite = closePreviewSprite;
        }
        else
        {
            rtPlayControl.StartRTPlay();
            button.GetComponent<Image>().sprite = openPreviewSprite;
        }
    }

    /// <summary>
    /// Returns the first T found in com's children that is not on com's own object, or null;
    /// GetComponentsInChildren includes the object itself, hence the check.
    /// </summary>
    public T GetComponentInChild<T>(Component com) where T : Component
    {
        T[] ts = com.GetComponentsInChildren<T>();
        foreach (var c in ts)
        {
            if (c.gameObject != com.gameObject)
            {
                return c;
            }
        }

        return null;
    }

    public override void OnStaticHeightClick(Button button)
    {
        StaticHeightMode = !StaticHeightMode;
    }

    public override void OnGravityClick(Button button)
    {
        GravityMode = !GravityMode;
    }

    public override void OnRevButtonClick(Button button)
    {
        rtPlayControl.reverse = !rtPlayControl.reverse;
    }

    /// <summary>
    /// Entering VR hides the controls by clicking the show/hide button when its label is "On" and
    /// locks it; leaving VR clicks it back when the label is "Off" and unlocks it.
    /// </summary>
    public override void OnVRButtonClick(Button button)
    {
        Debug.Log("OnVRButtonClick");
        rtPlayControl.VRMode = !rtPlayControl.VRMode;
        vrMode = rtPlayControl.VRMode;

        if (vrMode && showHideButton.GetComponentInChildren<Text>().text.Equals("On"))
        {
            showHideButton.onClick.Invoke();
            showHideButton.interactable = false;
        }

        if (!vrMode && showHideButton.GetComponentInChildren<Text>().text.Equals("Off"))
        {
            showHideButton.onClick.Invoke();
            showHideButton.interactable = true;
        }
    }

    public override void OnNoHeadButtonClick(Button button)
    {
        Debug.Log("nohead");
         noHeadMode = !noHeadMode;
    }

    /// <summary>
    /// The correction flag is raised only when the gyroscope state is off; AddFlag turns it off
    /// again after one second, so taps during that second do nothing.
    /// </summary>
    public override void OnGyroscopeButtonClick(Button button)
    {
        if (!EnableGyroscope)
        {
            EnableGyroscope = true;
            StartCoroutine(AddFlag(CORRECTION));
        }
        
    }

    /// <summary>
    /// Cycles 0, 1, 2, 0 through the speed table.
    /// </summary>
    public override void OnSpeedButtonClick(Button button)
    {
        speedIndex = (speedIndex + 1) % speedValues.Length;
    }

    public override void OnSizeModeButtonClick(Button button)
    {
        if (rtPlayControl.SizeMode.Equals(JLCommon.ARGS_RT_STREAM_VGA))
        {
            rtPlayControl.SizeMode = JLCommon.ARGS_RT_STREAM_720P;
        }
        else
        {
            rtPlayControl.SizeMode = JLCommon.ARGS_RT_STREAM_VGA;
        }

        rtPlayControl.UpdateChanged();
    }

    /// <summary>
    /// Drawing mode hides the direction joystick group unless the debug view is shown, and stops it
    /// catching touches so they reach the drawing area; leaving it recentres the right stick and
    /// clears the path.
    /// </summary>
    public override void OnDrawingModeButtonClick(Button button)
    {
        drawingMode = !drawingMode;
        if (drawingMode)
        {
            if (!App.showDebugView)
            {
                dirJoystickGroup.GetComponent<CanvasGroup>().alpha = 0;
            }
            dirJoystickGroup.GetComponent<CanvasGroup>().blocksRaycasts = false;
            uiLineRenderer.gameObject.SetActive(true);
            littleDrone.gameObject.SetActive(true);
            button.GetComponent<Image>().sprite = openDrawingSprite;
        }
        else
        {
            if (!App.showDebugView)
            {
                dirJoystickGroup.GetComponent<CanvasGroup>().alpha = 1;
            }
            dirJoystickGroup.GetComponent<CanvasGroup>().blocksRaycasts = true;
            rightJoystick.InputVector = new Vector2(0, 0);
            uiLineRenderer.Reset();
            littleDrone.GetComponent<MoveOnPath>().Hide();

            uiLineRenderer.gameObject.SetActive(false);
            littleDrone.gameObject.SetActive(false);
            button.GetComponent<Image>().sprite = closeDrawingSprite;
        }
    }

    /// <summary>
    /// Last path point seen; Vector2.zero means none yet, so a real point at (0,0) is also taken as
    /// the start of a path.
    /// </summary>
    Vector2 prePoint;
    public float drawModeDirectionScale = 0.4f;
    void OnPathMoveStarted()
    {
        prePoint = Vector2.zero;
    }

    /// <summary>
    /// Steers the right stick along the path direction at a fixed magnitude: a move from (10,10) to
    /// (13,14) gives d = (3,4), normalised to (0.6,0.8), then (0.24,0.32) at the 0.4 scale.
    /// </summary>
    void OnPathMoveUpdated(Vector2 point)
    {
        if (prePoint == Vector2.zero)
        {
            prePoint = point;
            return;
        }

        Vector2 d = point - prePoint;
        d = d.normalized;
        rightJoystick.InputVector = d * drawModeDirectionScale;
        prePoint = point;
    }

    void OnPathMoveEnded()
    {
        rightJoystick.InputVector = new Vector2(0, 0);
    }

    private PocketSphinx pocketSphinx;
    private string sphinxResult;
    /// <summary>
    /// Toggles listening; starting also shows the speech text for 4 seconds.
    /// </summary>
    public override void OnVoiceButtonClick(Button button)
    {
        if (pocketSphinx.isRecognizing)
        {
            pocketSphinx.Stop();
            button.GetComponent<Image>().sprite = openSpeechSprite;
        }
        else
        {
            pocketSphinx.StartListening();
            button.GetComponent<Image>().sprite = closeSpeechSprite;
            RunAction(() =>
            {
                speechText.gameObject.SetActive(true);
            }, () =>
            {
                speechText.gameObject.SetActive(false);
            }, 4f);
        }
    }

    public override void OnReturnBackButtonClick(Button button)
    {
        oneKeyReturn = !oneKeyReturn;
    }

    /// <summary>
    /// When the controls are shown again in static-height mode, the throttle stick's spring-back
    /// and centre position are restored.
    /// </summary>
    public override void OnControlWrapperHide(bool isHide)
    {
        base.OnControlWrapperHide(isHide);
        if (!isHide && StaticHeightMode)
        {
            leftJoystick.bounceVertical = true;
            leftJoystick.InputVector = new Vector2(0, 0);
        }
    }

    /// <summary>
    /// data[3] of the last handled data-client packet; reset to 0 on each connect.
    /// </summary>
    private int preRecvNum;

    /// <summary>
    /// 是否正在断开连接
    /// </summary>
    public bool isDisConnecting = false;
}
