/*
 * Drives a remote-controlled flying device from a Unity control screen. Joystick, trim seekbar,
 * gravity, drawing-path and voice input are turned each frame into stick bytes and flag bits on
 * the shared SYSAREN_Protocol singleton, and FixedUpdate sends that packet as space-separated hex
 * text through dataClient at a fixed interval. Start wires listeners onto the long-lived
 * JLRemoteDevice, onto rtPlayControl and onto the data socket, then restores saved UI state from
 * FYDUIState before any mode setter runs. Mode properties store into uiState and update button
 * sprites. Timed actions such as take-off or calibration are coroutines that raise a flag bit and
 * clear it later, and incoming socket packets can trigger photo, recording and cloud seekbar
 * changes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using JL;
using UnityEngine.Events;

public class Sydelia_SYSAREN_Controller : ProtocolController
{
    /// <summary>
    /// Replaced in Start by JLRemoteDevice.GetInstance(), so any value set in the inspector is
    /// overwritten.
    /// </summary>
    public JLRemoteDevice remoteDevice;
    public JLRTPlayControl rtPlayControl;

    public Joystick leftJoystick;
    public Joystick rightJoystick;
    public GameObject toastPrefab;
    /// <summary>
    /// Anchored positions for the two joystick groups; Start swaps which group gets which in
    /// right-hand mode. When the Vector3 is assigned to an anchoredPosition only its x and y are
    /// kept.
    /// </summary>
    public Vector2 leftJoystickPostion;
    public Vector3 rightJoystickPostion;

    /// <summary>
    /// PlayerPrefs key read in Start for the initial speed index, defaulting to 2, the 100% entry.
    /// </summary>
    public static string PREF_SPEED_INDEX = "jl_pref_speed_index";

    /// <summary>
    /// Seconds between packet sends in FixedUpdate; with 0.04 and a 0.02 s fixed step, a packet
    /// goes out every second physics step.
    /// </summary>
    public float duration = 0.04f;
    public string controlScene;

    /// <summary>
    /// Fraction of the half stick range that Update uses for aileron and elevator: index 0 at 0.3
    /// gives 128 - 38 = 90 to 128 + 38 = 166. The speedIndex setter has labels for exactly three
    /// entries.
    /// </summary>
    public float[] speedValues = new float[3] { 0.3f, 0.6f, 1 };
    /// <summary>
    /// Stored in the shared uiState. The setter also relabels the speed button; an index outside 0
    /// to 2 leaves the label unchanged. OnSpeedButtonClick keeps the index in range by wrapping
    /// modulo the array length, and Update indexes speedValues with it every frame.
    /// </summary>
    public int speedIndex
    {
        get
        {
            return uiState.speedIndex;
        }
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
    /// Byte steps per trim seekbar unit: a trim of 2 shifts the stick byte by 8 before Update
    /// applies its off-centre nudge and clamping.
    /// </summary>
    public int perParameters = 4;

    /// <summary>
    /// Length of the right stick vector that OnPathMoveUpdated produces from the path direction.
    /// </summary>
    public float drawModeDirectionScale = 0.4f;

    /// <summary>
    /// Copied into the protocol in Start, so they must be set before the scene starts.
    /// </summary>
    public byte HEAD = 102;
    public byte END = 153;


    public bool isDefaultVGA;
    /// <summary>
    /// When set, Start forces speed index 0 after reading the saved index.
    /// </summary>
    public bool isDefaultLowSpeed;
    /// <summary>
    /// When set, Start requests the VGA stream size, and the stream-opened listener then labels the
    /// size button 1080.
    /// </summary>
    public bool isOpen1080;


    /// <summary>
    /// Forces static height mode on in Start, whatever the saved state.
    /// </summary>
    public bool isStaticHeight;

    /// <summary>
    /// Its value feeds protocol.CLOUDROT every frame, and socket commands 3 and 4 can step it.
    /// </summary>
    public Seekbar CloudSeekbar;
    /// <summary>
    /// Hidden until an incoming packet sets bit 0 of its second byte.
    /// </summary>
    public Button CLoudButton;

    /// <summary>
    /// Recording indicator; its RecordGroup holds the displayed recording time.
    /// </summary>
    public GameObject recodingGroup;



    /// <summary>
    /// Makes sure the device-taken dialog and its quit listener are added only once.
    /// </summary>
    private bool dialogShown = false;

    /// <summary>
    /// Time accumulated in FixedUpdate since the last packet send.
    /// </summary>
    private float cost;
    /// <summary>
    /// Time accumulated in FixedUpdate since the last no-head beep.
    /// </summary>
    private float costAudio;
    /// <summary>
    /// Set by TurnOut; while true, Update watches the right stick for a turn-out direction.
    /// </summary>
    private bool readyToTurnOut;
    /// <summary>
    /// True during the 0.3 s turn-out window, when Update stops recomputing AIL and ELE.
    /// </summary>
    private bool beingTurnOut;
    private bool recording;
    private SYSAREN_Protocol protocol;
    /// <summary>
    /// Last path point seen in drawing mode; Vector2.zero means there is no previous point.
    /// </summary>
    private Vector2 prePoint;
    private PocketSphinx pocketSphinx;
    /// <summary>
    /// Last partial recognition text, in lower case; a final result must match it before it is
    /// acted on.
    /// </summary>
    private string sphinxResult;
    /// <summary>
    /// Sequence byte of the last socket packet whose command was executed.
    /// </summary>
    private int preRecvNum;


    /// <summary>
    /// Single-bit masks OR-ed into protocol.FLAG, running from 1 for TAKE_OFF to 128 for
    /// CORRECTION, so all eight fit in the byte.
    /// </summary>
    private static int TAKE_OFF = 1;
    private static int LAND = TAKE_OFF << 1;
    private static int STOP = TAKE_OFF << 2;
    private static int TURN_OUT = TAKE_OFF << 3;
    private static int NO_HEAD = TAKE_OFF << 4;
    private static int RETURN_BACK = TAKE_OFF << 5;
    private static int TURN_OUT2 = TAKE_OFF << 6;
    private static int CORRECTION = TAKE_OFF << 7;

    private static float g_curLoadTime = 0.0f;
    /// <summary>
    /// Static, so once a packet reports the cloud bit, the button stays visible across reloads of
    /// this scene; this class only ever sets it true.
    /// </summary>
    private static bool g_ISCLOUD = false;

    /// <summary>
    /// Shared saved UI state. It is assigned in Start before the mode properties are used, because
    /// every getter and setter below and Update read it.
    /// </summary>
    private FYDUIState uiState;

    /// <summary>
    /// Reads the hide_control preference. With no stored value GetInt returns 0, so the controls
    /// count as shown. While hidden, the mode setters leave the joysticks untouched.
    /// </summary>
    private bool isControlHide
    {
        get
        {
            return (PlayerPrefs.GetInt("hide_control") == 1);
        }
    }

    /// <summary>
    /// Update mirrors this into the NO_HEAD flag bit every frame, and FixedUpdate beeps once a
    /// second while it is on.
    /// </summary>
    private bool noHeadMode
    {
        get
        {
            return uiState.noHeadMode;
        }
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

    /// <summary>
    /// Set when a calibration pulse starts and cleared by AddFlag when the CORRECTION bit drops a
    /// second later; the setter only swaps the button sprite.
    /// </summary>
    private bool EnableGyroscope
    {
        get
        {
            return uiState.enableGyroscope;
        }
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

    /// <summary>
    /// Drives the RETURN_BACK bit in Update. The value is stored even when returnButton is missing;
    /// only the sprite update is skipped.
    /// </summary>
    private bool oneKeyReturn
    {
        get
        {
            return uiState.oneKeyReturn;
        }
        set
        {
            uiState.oneKeyReturn = value;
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
    /// The take-off, land and stop buttons are shown only in this mode. Turning it on gives the
    /// left stick vertical spring-back and centres it. Turning it off puts the throttle at (0,-1),
    /// the bottom. The final Update call recomputes the packet at once instead of waiting for the
    /// next frame.
    /// </summary>
    public bool StaticHeightMode
        {
        get
        {
            return uiState.staticHeightMode;
        }
        set
        {
            uiState.staticHeightMode = value;
            landButton.gameObject.SetActive(uiState.staticHeightMode);
            takeOffButton.gameObject.SetActive(uiState.staticHeightMode);
            stopButton.gameObject.SetActive(uiState.staticHeightMode);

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
                    leftJoystick.InputVector = new Vector2(0, -1);
                }
                // Turning the mode off while recognition is running switches recognition off
                // through the voice button handler, which also swaps that button's sprite.
                if (pocketSphinx != null && pocketSphinx.isRecognizing)
                {
                    OnVoiceButtonClick(voiceButton);
                }
            }
            this.Update();
        }
    }

    /// <summary>
    /// While on, Update writes accelerometer x and y into the right stick every frame, so touch on
    /// that stick is disabled. Turning it off restores touch and centres the stick.
    /// </summary>
    public bool GravityMode
    {

        get
        {
            return uiState.gravityMode;
        }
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
            this.Update();
        }
    }




    /// <summary>
    /// Cleared by DelayConnectDevice five seconds after that coroutine starts.
    /// </summary>
    public bool isDisConnecting;

    




    /// <summary>
    /// Order matters here. The device and protocol singletons come first, then the listeners, then
    /// uiState. The mode setters run only after uiState is assigned, because they read and write it
    /// and call Update.
    /// </summary>
    private void Start()
    {

        Umeng.GA.StartLevel("VGA模式");

        JL.JLBridge.SetIsExport(false);

        remoteDevice = JLRemoteDevice.GetInstance();
        protocol = SYSAREN_Protocol.Instance;

        protocol.HEAD = this.HEAD;
        protocol.END = this.END;

        Debug.Log("persistentDataPath " + Application.persistentDataPath);

        Debug.Log(System.DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
        remoteDevice.onTakePhoto.AddListener(() =>
        {
            GameObject t = GameObject.Instantiate(toastPrefab);
            Toast to = t.GetComponent<Toast>();

            t.GetComponentInChildren<Text>().text = I18n.Instance.s("takephotoSuccess");
            to.Show(1f);
            Toast.ShowToast(I18n.Instance.s("takephotoSuccess"), 1f);
        });

        recodingGroup.SetActive(false);

        // Opens the data socket at once when the device is already connected; the onConnect
        // listener below handles later connections.
        if (remoteDevice.isConnected)
        {
            this.dataClient.InitSocket();
        }


        // On each new connection the socket is reopened and preRecvNum reset to 0, so the first
        // incoming command with a non-zero sequence byte runs.
        remoteDevice.onConnect.AddListener(() =>
        {
            remoteDevice.GetSDCardState((msg) =>
            {

            });
            this.dataClient.InitSocket();
            preRecvNum = 0;

        });

        remoteDevice.onError.AddListener((string error) =>
        {
            Debug.Log("Jie Li client onError: " + error);
        });
                


        // Reports SD card state changes and watches for another client already holding the device.
        remoteDevice.onReceive.AddListener((msg) =>
        {
            if (msg.name.Equals(JLCommon.CMD_SDCARD_STATE))
            {
                if (msg.args[0].Equals(JLCommon.ARGS_SDCARD_ONLINE))
                {
                    this.ShowToast(I18n.Instance.s("SDCardOnline"));
                }
                else if (msg.args[0].Equals(JLCommon.ARGS_SDCARD_OFFLINE))
                {
                    this.ShowToast(I18n.Instance.s("SDCardOffline"));
                }
                else
                {
                    this.ShowToast(I18n.Instance.s("SDCardError"));
                    if (this.recording)
                    {

                    }
                }
            }
            else if (msg.name.Equals(JLCommon.CMD_APP_REQUEST_CONNECTION))
            {
                // Another client holds the device: a one-time dialog is shown, and choosing any
                // button quits the application.
                if (msg.args[0].Equals(JLCommon.ARGS_DEVICE_HAS_TAKEN))
                {
                    if (!this.dialogShown)
                    {
                        this.dialogShown = true;
                        this.GetComponent<NativeHelper>().onClickIndex.AddListener((int index) =>
                        {
                            Application.Quit();
                        });
                        this.GetComponent<NativeHelper>().ShowDialog(string.Empty, "设备被其他人占用", "退出", null);
                    }

                }
            }
        });
        // A failed verification quits the application; success is only reported. FixedUpdate sends
        // packets only once JLRemoteDevice.isVerified is true.
        remoteDevice.onVerifyDevcie.AddListener((isVerified) =>
        {

            Debug.Log("验证回调");
            if (!isVerified)
            {
                NotificationCenter.Instance.Post("RtMessage", "验证失败");
                Application.Quit();
            }
            else
            {
                NotificationCenter.Instance.Post("RtMessage", "验证成功");
            }
        });

        
        
        

        if (isOpen1080)
        {
            rtPlayControl.SizeMode = JLCommon.ARGS_RT_STREAM_VGA;
            rtPlayControl.UpdateChanged();
        }
        
        

        // Runs when the video stream opens. Without HD support the size switch is hidden and the
        // frame rate set to 17. Otherwise the size button label follows the current mode, and VGA
        // is shown as 1080 when isOpen1080 is set.
        rtPlayControl.onRTStreamOpened.AddListener(() =>
        {
            if (!rtPlayControl.IsSupportHD)
            {
                sizeModeButton.gameObject.SetActive(false);
                NotificationCenter.Instance.Post("RtMessage", "不支持720");
                remoteDevice.frameRate = 17;
                return;
            }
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
        });

        // A second onError listener; both run on every error. When App.isJLWifi accepts the
        // current SSID, the client is recreated and the control scene reloaded, which runs Start
        // again.
        remoteDevice.onError.AddListener((string msg) =>
        {
            this.ShowToast("请靠近飞行器 " + msg);
            NativeHelper nativeHelper = GetComponent<NativeHelper>();
            string currentSSID = nativeHelper.GetWifiSSID();
            if (App.isJLWifi(currentSSID))
            {
                Debug.Log("Error 重新连接");
                remoteDevice.CreateClient();
                Application.LoadLevel(controlScene);
            }
        });

        // Handles packets from the data socket and expects at least four bytes. Byte 0 must be
        // 0x66, byte 1 carries the cloud bit in its lowest bit, byte 2 a command and byte 3 a
        // sequence number.
        this.dataClient.m_OnRecvEvent.AddListener((byte[] data) =>
        {
            this.ShowToast("收到数据：" + data[0] + "," + data[1] + "," + data[2] + "," + data[3]);

            if (data[0] == 0x66)
            {
                // A command runs only when the sequence byte changes: the pair 5, 5 fires once,
                // while 5, 6 fires twice. Command 1 takes a photo, 2 toggles recording, and 3 and
                // 4 step the cloud seekbar up and down.
                if (preRecvNum != data[3])
                {
                    preRecvNum = data[3];


                    if (data[2] == 1)
                    {

                        OnPhotoClick(null);
                    }
                    else if (data[2] == 2)
                    {
         
                        OnRecordClick(null);
                    }
                    else if (data[2] == 3)
                    {
     

                        CloudSeekbar.AddSeek();
                        
                    }
                    else if(data[2] == 4)
                    {


                        CloudSeekbar.ReduceSeek();
                    }
                }

                // Bit 0 of byte 1 turns the cloud control on. A cleared bit does not hide it
                // again, and it is checked even for repeated sequence numbers.
                byte cloudByte = data[1];

                byte mask = 0x01; // 00000001
                bool firstbit = System.Convert.ToBoolean(cloudByte & mask);

                if (firstbit)
                {
                    if (!g_ISCLOUD)
                    {

                        g_ISCLOUD = true;

                        CLoudButton.gameObject.SetActive(g_ISCLOUD);

                    }
                }
            }
        }) ;

        // Reapplies the static cloud flag, so a reloaded scene keeps the button visible.
        CLoudButton.gameObject.SetActive(g_ISCLOUD);

        // Clears earlier RtMessage observers before adding this one, so a reloaded scene does not
        // stack handlers.
        NotificationCenter.Instance.RemoveObserver("RtMessage");
        NotificationCenter.Instance.AddObserver("RtMessage", (name, msg) =>
        {
            this.ShowToast((string)msg);
        });

        // Must come before the property assignments below, which read and write uiState.
        uiState = FYDUIState.Instance;

        // Reassigning the saved values runs each setter, so sprites, button visibility and
        // joystick state match the stored modes.
        this.StaticHeightMode = uiState.staticHeightMode;
        this.GravityMode = uiState.gravityMode;
        this.noHeadMode = uiState.noHeadMode;
        this.oneKeyReturn = uiState.oneKeyReturn;

        this.beingTurnOut = false;
        this.readyToTurnOut = false;

        // Uses the saved index, default 2 (100%); isDefaultLowSpeed then overrides it with 0
        // (30%).
        speedIndex = PlayerPrefs.GetInt(PREF_SPEED_INDEX, 2);

        if (this.isDefaultLowSpeed)
        {
            speedIndex = 0;
        }

        if (this.isStaticHeight)
        {
            this.StaticHeightMode = true;
        }

        // Right-hand mode puts the throttle group at the right position and the direction group at
        // the left, and mirrors the ELE seekbar horizontally, e.g. x = 120 becomes -120.
        if (uiState.rightHandMode)
        {

            gasJoystickGroup.GetComponent<RectTransform>().anchoredPosition = this.rightJoystickPostion;
            dirJoystickGroup.GetComponent<RectTransform>().anchoredPosition = leftJoystickPostion;

            Vector2 p = ELESeekbar.GetComponent<RectTransform>().anchoredPosition;
            ELESeekbar.GetComponent<RectTransform>().anchoredPosition = new Vector2(-p.x, p.y);
        }
        else
        {
            gasJoystickGroup.GetComponent<RectTransform>().anchoredPosition = this.leftJoystickPostion;
            dirJoystickGroup.GetComponent<RectTransform>().anchoredPosition = this.rightJoystickPostion;

            Vector2 p = ELESeekbar.GetComponent<RectTransform>().anchoredPosition;
            ELESeekbar.GetComponent<RectTransform>().anchoredPosition = new Vector2(p.x, p.y);
        }


        // Restores trim values only when automatic saving is on; the listeners below keep uiState
        // up to date as the trims change.
        if (uiState.autoSaveParamters)
        {
            ELESeekbar.CurrentValue = uiState.ELESeekbarValue;
            AILSeekbar.CurrentValue = uiState.AILSeekbarValue;
            RUDDSeekbar.CurrentValue = uiState.RUDDSeekbarValue;

            
        }

        


        // Each seekbar listener stores its value in uiState, which Update reads. It plays the
        // middle sound at the centre or at either end, and the turn sound elsewhere.
        this.ELESeekbar.onValueChanged.AddListener((value) =>
        {
            uiState.ELESeekbarValue = ELESeekbar.CurrentValue;

            if (value == 0 || value == this.ELESeekbar.maxValue || value == -this.ELESeekbar.maxValue)
            {
                AudioManager.Instance.PlayMiddle();
            }
            else
            {
                AudioManager.Instance.PlayTurn();
            }
        });
        this.AILSeekbar.onValueChanged.AddListener((value) =>
        {
            uiState.AILSeekbarValue = AILSeekbar.CurrentValue;

            if (value == 0 || value == this.AILSeekbar.maxValue || value == -this.AILSeekbar.maxValue)
            {
                AudioManager.Instance.PlayMiddle();
            }
            else
            {
                AudioManager.Instance.PlayTurn();
            }
        });
        this.RUDDSeekbar.onValueChanged.AddListener((value) =>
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
        this.CloudSeekbar.onValueChanged.AddListener((value) =>
        {
            uiState.CLOUDSeekbarValue = CloudSeekbar.CurrentValue;

            if (value == 0 || value == CloudSeekbar.maxValue || value == -CloudSeekbar.maxValue)
            {
                AudioManager.Instance.PlayMiddle();
            }
            else
            {
                AudioManager.Instance.PlayTurn();
            }
        });
        
        // Path-following events from the drawing-mode drone drive the right stick.
        littleDrone.GetComponent<MoveOnPath>().onMoveStarted.AddListener(this.OnPathMoveStarted);
        littleDrone.GetComponent<MoveOnPath>().onMoveUpdate.AddListener(this.OnPathMoveUpdated);
        littleDrone.GetComponent<MoveOnPath>().onMoveEnded.AddListener(this.OnPathMoveEnded);


        // Chooses the drawing side from the same hand-mode flag that placed the joystick groups
        // above.
        if (uiState.rightHandMode)
        {
            uiLineRenderer.rightAreaDraw = false;
        }
        else
        {
            uiLineRenderer.rightAreaDraw = true;
        }

        // The drawing UI starts hidden unless drawing mode is already on.
        if (!drawingMode)
        {
            uiLineRenderer.gameObject.SetActive(false);
            littleDrone.gameObject.SetActive(false);
        }


        this.SetupPocketSphinx();

        GetComponent<NativeHelper>().onNetWorkStateChanged.AddListener(this.OnNetworkStateChanged);

        // Rejoins a recording that is still running on the device, starting the counter from the
        // device's elapsed time.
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
    /// Coroutine that waits 5 s, then clears isDisConnecting.
    /// </summary>
    private IEnumerator DelayConnectDevice()
    {
        yield return new WaitForSeconds(5);
        isDisConnecting = false;
        ShowToast("解除断开！");
    }


    /// <summary>
    /// Picks the recogniser model from the current locale, the Chinese model for ZH_CN and English
    /// otherwise. It then subscribes the two result handlers that OnDisable removes later.
    /// </summary>
    private void SetupPocketSphinx()
    {
        pocketSphinx = PocketSphinx.Instance;
        if (I18n.Instance.CurrentLocale.Equals(I18n.ZH_CN))
        {
            Debug.Log("使用中文语音识别");
            pocketSphinx.Setup("zh-ptm");
        }
        else
        {
            Debug.Log("使用英文语音识别");
            pocketSphinx.Setup("en");
        }

        pocketSphinx.onParticalResult.AddListener(this.OnSphinxParticalResult);
        pocketSphinx.onResult.AddListener(this.OnSphinxResult);
    }

    /// <summary>
    /// Stores the partial text in lower case, then stops and restarts listening. OnSphinxResult
    /// acts only on a final result equal to this stored text.
    /// </summary>
    public void OnSphinxParticalResult(string result)
    {
        this.sphinxResult = result.ToLower();
        pocketSphinx.Stop();
        pocketSphinx.StartListening();
    }
    /// <summary>
    /// Acts only when the final text matches the last partial, and clears the stored partial in
    /// every case. Keywords are tested in order and the first match wins. Each test is a substring
    /// check, so "take off now" still triggers TakeOff.
    /// </summary>
    public void OnSphinxResult(string result)
    {
        result = result.ToLower();
        if (result.Equals(sphinxResult))
        {
            Debug.Log("Result: " + result);
            Toast.ShowToast(result, 1f);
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
                // Pushes the throttle fully up for 0.5 s, then returns it to centre.
                RunAction(() =>
                {
                    leftJoystick.InputVector = new Vector2(0, 1);
                }, () =>
                {
                    leftJoystick.InputVector = new Vector2(0, 0);
                }, 0.5f);
            }
            else if (result.Contains("低一点") || result.Contains("lower"))
            {
                RunAction(() =>
                {
                    leftJoystick.InputVector = new Vector2(0, -1);
                }, () =>
                {
                    leftJoystick.InputVector = new Vector2(0, 0);
                }, 0.5f);
            }
            else if (result.Contains("向前") || result.Contains("forward"))
            {
                // Moves on the right stick last 2 s before the stick is centred.
                RunAction(() =>
                {
                    rightJoystick.InputVector = new Vector2(0, 1);
                }, () =>
                {
                    rightJoystick.InputVector = new Vector2(0, 0);
                }, 2);
            }
            else if (result.Contains("向左") || result.Contains("left"))
            {
                RunAction(() =>
                {
                    rightJoystick.InputVector = new Vector2(-1, 0);
                }, () =>
                {
                    rightJoystick.InputVector = new Vector2(0, 0);
                }, 2);
            }
            else if (result.Contains("向后") || result.Contains("backward"))
            {
                RunAction(() =>
                {
                    rightJoystick.InputVector = new Vector2(0, -1);
                }, () =>
                {
                    rightJoystick.InputVector = new Vector2(0, 0);
                }, 2);
            }
            else if (result.Contains("向右") || result.Contains("right"))
            {
                RunAction(() =>
                {
                    rightJoystick.InputVector = new Vector2(1, 0);
                }, () =>
                {
                    rightJoystick.InputVector = new Vector2(0, 0);
                }, 2);
            }
        }
        this.sphinxResult = string.Empty;
    }

    /// <summary>
    /// Runs the first action, waits, then runs the second. Overlapping calls are not cancelled, so
    /// an earlier command's reset can centre a later command's stick value early.
    /// </summary>
    private IEnumerator RunActionImpl(System.Action action1, System.Action action2, float waitBetween)
    {
        action1();
        yield return new WaitForSeconds(waitBetween);
        action2();
    }

    private void RunAction(System.Action action1, System.Action action2, float waitBetween)
    {
        StartCoroutine(RunActionImpl(action1, action2, waitBetween));
    }

    /// <summary>
    /// Saves uiState and detaches the recognition handlers. SetupPocketSphinx runs only from Start,
    /// so re-enabling the component does not reattach them.
    /// </summary>
    private void OnDisable()
    {
        uiState.Save();
        if (recording)
        {

        }

        pocketSphinx.onParticalResult.RemoveListener(this.OnSphinxParticalResult);
        pocketSphinx.onResult.RemoveListener(this.OnSphinxResult);
        pocketSphinx.Stop();
    }

    /// <summary>
    /// The device outlives the scene, so the listeners Start added to it go with this controller.
    /// </summary>
    private void OnDestroy()
    {
        remoteDevice.onTakePhoto.RemoveAllListeners();
        remoteDevice.onConnect.RemoveAllListeners();
        remoteDevice.onError.RemoveAllListeners();
        remoteDevice.onReceive.RemoveAllListeners();
        remoteDevice.onVerifyDevcie.RemoveAllListeners();
        this.dataClient.m_OnRecvEvent.RemoveAllListeners();
    }

    public void OnNetworkStateChanged()
    {
    }


    /// <summary>
    /// Losing focus stops the video stream and ends a no-card recording along with its indicator;
    /// regaining focus restarts only the stream.
    /// </summary>
    private void OnApplicationFocus(bool focus)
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
            if (recording)
            {
                recording = false;
                remoteDevice.StopNoCardRecord();
                recodingGroup.SetActive(false);
                recodingGroup.GetComponent<RecordGroup>().StopRecord();
            }
        }
    }

    /// <summary>
    /// Rebuilds the stick bytes and flag bits in the shared protocol every frame; FixedUpdate sends
    /// whatever the protocol holds.
    /// </summary>
    void Update()
    {

        if (GravityMode)
        {
           
            float x = Input.acceleration.x;
            float y = Input.acceleration.y;
            float z = Input.acceleration.z;
            Debug.Log("x: " + x + " y: " + y + " z: " + z);

            this.rightJoystick.InputVector = new Vector2(x, y);
        }

        // Skipped during a turn-out, so the forced extreme AIL or ELE byte lasts for the whole 0.3
        // s window.
        if (!beingTurnOut)
        {
            // Computes the stick range around 128 from the speed fraction: at index 1 (0.6), 128 *
            // 0.6 = 76.8 truncates to 76, giving 52 to 204.
            int lowValue = 128 - (int)(128 * speedValues[speedIndex]);
            int highValue = 128 + (int)(128 * speedValues[speedIndex]);
            // Voice control, and then drawing mode, override the range with fixed narrower spans;
            // drawing mode wins when both are on.
            if (pocketSphinx != null && pocketSphinx.isRecognizing)
            {
                lowValue = 77;
                highValue = 179;
            }
            if (this.drawingMode)
            {
                lowValue = 96;
                highValue = 160;
            }
            // Maps the stick's -1..1 linearly onto low..high. At speed index 2 a centred stick
            // gives 0.5 * 256 + 0 = 128, and full right gives 256 before clamping.
            int ail = (int)((rightJoystick.Horizontal() + 1) / 2 * (highValue - lowValue) + lowValue);
            int ele = (int)((rightJoystick.Vertical() + 1) / 2 * (highValue - lowValue) + lowValue);

            // Trim then shifts the value, and any result off 128 is nudged one step further from
            // centre: 128 + 8 = 136 becomes 137, and 120 becomes 119. Only an exact 128 stays
            // centred.
            ail += uiState.AILSeekbarValue * perParameters;

            if (ail < 128)
            {
                ail--;
            }
            if (ail > 128)
            {
                ail++;
            }

            // Clamps to a byte: full stick 256 + 1 = 257 ends as 255, and 0 - 1 = -1 ends as 0.
            if (ail > 255)
            {
                ail = 255;
            }
            else if (ail < 0)
            {
                ail = 0;
            }



            ele += uiState.ELESeekbarValue * perParameters;


            if (ele < 128)
            {
                ele--;
            }
            if (ele > 128)
            {
                ele++;
            }


            if (ele > 255)
            {
                ele = 255;
            }
            else if (ele < 0)
            {
                ele = 0;
            }
            protocol.AIL = (byte)ail;
            protocol.ELE = (byte)ele;
        }

        // Throttle gets no speed scaling and no trim: -1 maps to 0, centre to 128, and full up to
        // 256, which is clamped to 255.
        protocol.THR = (byte)Mathf.Clamp((int)(((leftJoystick.Vertical() + 1) / 2) * 256), 0, 255);
        // Rudder always uses the full 0..256 span regardless of speed, then gets the same trim,
        // nudge and clamp as AIL and ELE.
        int rudd = (int)(((leftJoystick.Horizontal() + 1) / 2) * 256);
        rudd += uiState.RUDDSeekbarValue * perParameters;
        if (rudd < 128)
        {
            rudd--;
        }
        if (rudd > 128)
        {
            rudd++;
        }

        if (rudd > 255)
        {
            rudd = 255;
        }
        else if (rudd < 0)
        {
            rudd = 0;
        }
        protocol.RUDD = (byte)rudd;

        // Builds the cloud byte from the seekbar: a value of 0 gives (0 + 10) * 5 = 50, and -10
        // gives 0.
        protocol.CLOUDROT = (CloudSeekbar.CurrentValue + 10) * 5;
       
        // While armed, the first stick direction past 0.75, checked right, left, up, down in that
        // order, forces its axis to the extreme and starts a turn-out.
        if (readyToTurnOut)
        {
            if (rightJoystick.Horizontal() >= 0.75f)
            {
                protocol.AIL = 0xff;
                beingTurnOut = true;
            }
            else if (rightJoystick.Horizontal() <= -0.75f)
            {
                protocol.AIL = 0x00;
                beingTurnOut = true;
            }
            else if (rightJoystick.Vertical() >= 0.75f)
            {
                protocol.ELE = 0xff;
                beingTurnOut = true;
            }
            else if (rightJoystick.Vertical() <= -0.75f)
            {
                protocol.ELE = 0x00;
                beingTurnOut = true;
            }

            // Disarms, raises both turn-out bits, and schedules StartTurnOut to clear them after
            // 0.3 s.
            if (beingTurnOut)
            {
                this.readyToTurnOut = false;
                protocol.FLAG |= (byte)TURN_OUT;
                protocol.FLAG |= (byte)TURN_OUT2;
                StartCoroutine(this.StartTurnOut());
            }
        }
        else
        {
        }
        // Continuous modes are set or cleared as bits every frame, so the flag byte follows the
        // properties without separate pulses.
        if (noHeadMode)
        {
            protocol.FLAG |= (byte)NO_HEAD;
        }
        else
        {
            protocol.FLAG &= (byte)~NO_HEAD;
        }

        if (this.oneKeyReturn)
        {
            protocol.FLAG |= (byte)RETURN_BACK;
        }
        else
        {
            protocol.FLAG &= (byte)~RETURN_BACK;
        }


        // Exits drawing mode while paused, through the same handler the drawing button uses.
        if (this.pause && drawingMode)
        {
            OnDrawingModeButtonClick(drawingButton);
        }

        if(this.dataClient != null)
        {
        }
        
    }

    /// <summary>
    /// Counts fixed-step time and sends one packet whenever the total reaches duration. The counter
    /// is reset to 0 rather than reduced, so leftover time is dropped. Packets go out only while
    /// connected and verified, encoded from protocol.data as hex pairs joined by spaces: bytes 1
    /// and 10 become "01 0A".
    /// </summary>
    private void FixedUpdate()
    {
        cost += Time.fixedDeltaTime;

        if (cost >= duration)
        {
            cost = 0;

            Debug.Log(protocol.ToString());
            
            if (remoteDevice != null && remoteDevice.isConnected)
            {
                // isON is refreshed just before encoding, so pausing takes effect in the next
                // packet.
                protocol.isON = !pause;
                string[] res = System.BitConverter.ToString(protocol.data).Split('-');

                if (JLRemoteDevice.isVerified)
                {
                    this.dataClient.Send(string.Join(" ", res));
                }

            }
           
        }

        // costAudio keeps growing while no-head mode is off, so switching the mode on beeps at the
        // next step and then once a second.
        costAudio += Time.fixedDeltaTime;

        if (noHeadMode && costAudio >= 1)
        {
            costAudio = 0;
            AudioManager.Instance.PlayBi();
        }

    }

    /// <summary>
    /// Ends a turn-out 0.3 s after it began: it clears both bits, lets Update compute AIL and ELE
    /// again, and resets the button sprite.
    /// </summary>
    private IEnumerator StartTurnOut()
    {
        yield return new WaitForSeconds(0.3f);
        protocol.FLAG &= (byte)~TURN_OUT;
        protocol.FLAG &= (byte)~TURN_OUT2;
        beingTurnOut = false;
        turnOutButton.GetComponent<Image>().sprite = closeTurnOut;

    }

    /// <summary>
    /// Raises a one-shot flag bit for one second, long enough to ride in 25 packets at the default
    /// 0.04 s interval, then clears it. When a CORRECTION pulse finishes, it also switches the
    /// gyroscope indicator off.
    /// </summary>
    private IEnumerator AddFlag(int flag)
    {
        protocol.FLAG |= (byte)flag;
        yield return new WaitForSeconds(1.0f);
        protocol.FLAG &= (byte)~flag;
        if (flag == CORRECTION)
        {
            this.EnableGyroscope = false;
        }
    }

    /// <summary>
    /// Base handling runs first; the TAKE_OFF pulse is sent only in static height mode.
    /// </summary>
    public override void TakeOff()
    {
        base.TakeOff();
        if (StaticHeightMode)
        {
            StartCoroutine(AddFlag(TAKE_OFF));
        }
    }

    /// <summary>
    /// As with TakeOff, the LAND pulse is sent only in static height mode.
    /// </summary>
    public override void Land()
    {
        Debug.Log("Land");
        base.Land();
        if (StaticHeightMode)
        {
            StartCoroutine(AddFlag(LAND));
        }
    }

    /// <summary>
    /// Ignored during an active turn-out; otherwise it toggles arming. Arming starts a 4 s timeout,
    /// and disarming clears both turn-out bits at once.
    /// </summary>
    public override void TurnOut()
    {
        base.TurnOut();
        if (beingTurnOut)
        {
            return;
        }
        this.readyToTurnOut = !this.readyToTurnOut;
        if (this.readyToTurnOut)
        {
            this.turnOutButton.GetComponent<Image>().sprite = openTurnOut;
            StartCoroutine(TurnOutReset());
        }
        else
        {
            protocol.FLAG &= (byte)~TURN_OUT;
            protocol.FLAG &= (byte)~TURN_OUT2;
            this.turnOutButton.GetComponent<Image>().sprite = closeTurnOut;
        }
    }

    /// <summary>
    /// After 4 s it disarms, unless a turn-out is running at that moment; in that case StartTurnOut
    /// handles the reset.
    /// </summary>
    IEnumerator TurnOutReset()
    {
        yield return new WaitForSeconds(4.0f);
        if (!beingTurnOut)
        {
            protocol.FLAG &= (byte)~TURN_OUT;
            protocol.FLAG &= (byte)~TURN_OUT2;
            this.beingTurnOut = false;
            turnOutButton.GetComponent<Image>().sprite = closeTurnOut;
            readyToTurnOut = false;
        }
    }

    /// <summary>
    /// In static height mode it sends the STOP pulse and leaves drawing mode, so the path no longer
    /// steers the right stick.
    /// </summary>
    public override void Stop()
    {
        base.Stop();
        Debug.Log("Stop");
        if (StaticHeightMode)
        {
            StartCoroutine(AddFlag(STOP));
            if (this.drawingMode)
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
    /// Plays the shutter sound. With an SD card online it also asks the device for a card photo and
    /// reports success, or the error text in msg.args[1]. remoteDevice.TakePhoto runs in every
    /// case, and the onTakePhoto listener from Start reports its success.
    /// </summary>
    public override void OnPhotoClick(Button button)
    {
        ShowToast("录像出错");
        base.OnPhotoClick(button);
        AudioManager.Instance.PlayerShutter();
        if (remoteDevice.sdCardState.Equals(JLCommon.ARGS_SDCARD_ONLINE))
        {
            remoteDevice.SDCardTakePhoto((msg) =>
            {
                if (msg.args[0].Equals(JLCommon.ARGS_TAKE_PHOTO_SUCCESS))
                {
                    this.ShowToast(I18n.Instance.s("SDCSuc"));
                    GameObject t = GameObject.Instantiate(toastPrefab);
                    Toast to = t.GetComponent<Toast>();

                    t.GetComponentInChildren<Text>().text = I18n.Instance.s("SDCSuc");
                    to.Show(1f);
                }
                else
                {
                    this.ShowToast("error：" + msg.args[1]);
                    GameObject t = GameObject.Instantiate(toastPrefab);
                    Toast to = t.GetComponent<Toast>();

                    t.GetComponentInChildren<Text>().text = "错误：" + msg.args[1];
                    to.Show(1f);
                }
            });
        }
        this.remoteDevice.TakePhoto();
    }

    /// <summary>
    /// Updates the displayed recording time every 0.5 s while recording is true. Card recordings
    /// count locally in 0.5 s steps, and other recordings read their time from the device. The loop
    /// notices recording turning false within one wait.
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
    /// When the card is online, toggles SD card recording according to the device's card recording
    /// state. Separately, it toggles no-card recording according to remoteDevice.IsRecording,
    /// opening the video stream first if it is closed. isCardRecord is set false, so
    /// RecordingCounter reads the time from the device.
    /// </summary>
    public void VALLATRODeviceRecord(Button button)
    {
        if (remoteDevice.sdCardState.Equals(JLCommon.ARGS_SDCARD_ONLINE))
        {
            if (!remoteDevice.sdCardRecordState.Equals(JLCommon.ARGS_IN_RECORDING))
            {
                remoteDevice.SDCardStartRecord((msg) =>
                {
                });
            }
            else
            {
                remoteDevice.SDCardStopRecord((msg) =>
                {
                });
            }
        }
        else
        {
        }

        recodingGroup.GetComponent<RecordGroup>().isCardRecord = false;

        if (!remoteDevice.IsRecording)
        {
            if (!rtPlayControl.IsRTStreamOpened)
            {
                rtPlayControl.StartRTPlay();
            }
            this.remoteDevice.StartNoCardRecord();
            recording = true;
            ShowToast(I18n.Instance.s("StartRecord"));
            recodingGroup.SetActive(true);
            recodingGroup.GetComponent<RecordGroup>().StartRecord();
            StartCoroutine(RecordingCounter());
        }
        else
        {
            this.remoteDevice.StopNoCardRecord();
            recording = false;
            recodingGroup.GetComponent<RecordGroup>().recordingTime = 0;
            ShowToast(I18n.Instance.s("StopRecord"));
            recodingGroup.SetActive(false);
            recodingGroup.GetComponent<RecordGroup>().StopRecord();
        }

    }

    /// <summary>
    /// Records only on devices that App.isVALLATRODevice accepts; other devices get only the base
    /// handling and the turn sound.
    /// </summary>
    public override void OnRecordClick(Button button)
    {
        base.OnRecordClick(button);
        AudioManager.Instance.PlayTurn();
        if (App.isVALLATRODevice)
        {
            this.VALLATRODeviceRecord(button);
            return;
        }
    }

    /// <summary>
    /// Toggles the live video stream and sets the preview button sprite to match the new state.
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
    /// Returns the first T found on a child, skipping any on com's own GameObject, which
    /// GetComponentsInChildren also returns; returns null when no child has one. With default
    /// arguments, inactive children are not searched.
    /// </summary>
    public T GetComponentInChild<T>(Component com) where T : Component
    {
        T[] result = com.GetComponentsInChildren<T>();
        foreach (T temp in result)
        {
            if (temp.gameObject != com.gameObject)
            {
                return temp;
            }
        }
        return null;
    }

    /// <summary>
    /// Toggling through the property keeps buttons, joystick behaviour and uiState in step.
    /// </summary>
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
    /// Entering VR hides the control overlay by clicking the show/hide button and locks that
    /// button; leaving VR clicks it back and unlocks it. The button's label text decides whether a
    /// click is needed.
    /// </summary>
    public override void OnVRButtonClick(Button button)
    {
        Debug.Log("OnVRButtonClick");
        rtPlayControl.VRMode = !rtPlayControl.VRMode;
        this.vrMode = rtPlayControl.VRMode;
        if (vrMode && showHideButton.GetComponentInChildren<Text>().text.Equals("O n"))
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
    /// Starts one calibration pulse. Presses during that one-second pulse are ignored, because
    /// EnableGyroscope is still true.
    /// </summary>
    public override void OnGyroscopeButtonClick(Button button)
    {
        if (!this.EnableGyroscope)
        {
            this.EnableGyroscope = true;
            StartCoroutine(AddFlag(CORRECTION));
        }
    }

    /// <summary>
    /// Cycles through 0, 1, 2 and back to 0; the setter relabels the button.
    /// </summary>
    public override void OnSpeedButtonClick(Button button)
    {
        speedIndex = (speedIndex + 1) % this.speedValues.Length;
    }

    /// <summary>
    /// Flips between VGA and 720P and applies the change. The button label is refreshed by the
    /// stream-opened listener, not here.
    /// </summary>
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
    /// Entering drawing mode hides the direction stick, unless the debug view is on, and stops it
    /// catching touches. Leaving restores the stick, centres the right stick, and clears the drawn
    /// line and the drone.
    /// </summary>
    public override void OnDrawingModeButtonClick(Button button)
    {
        drawingMode = !drawingMode;
        if (drawingMode)
        {
            if (!App.showDebugView)
            {
                dirJoystickGroup.GetComponent<CanvasGroup>().alpha = 0.0f;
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
                dirJoystickGroup.GetComponent<CanvasGroup>().alpha = 1.0f;
            }
            dirJoystickGroup.GetComponent<CanvasGroup>().blocksRaycasts = true;
            this.rightJoystick.InputVector = new Vector2(0, 0);
            uiLineRenderer.Reset();
            littleDrone.GetComponent<MoveOnPath>().Hide();
            uiLineRenderer.gameObject.SetActive(false);
            littleDrone.gameObject.SetActive(false);
            button.GetComponent<Image>().sprite = closeDrawingSprite;
        }
    }

    /// <summary>
    /// Zero marks that there is no previous path point yet.
    /// </summary>
    private void OnPathMoveStarted()
    {
        this.prePoint = Vector2.zero;
    }

    /// <summary>
    /// Steers by the direction between consecutive path points, ignoring distance. From (10,10) to
    /// (13,14), the step (3,4) normalises to (0.6,0.8) and becomes (0.24,0.32) at scale 0.4; Update
    /// then maps 0.24 over 96..160 to 135. The first update only stores its point, and a point
    /// exactly at the origin also counts as no previous point.
    /// </summary>
    private void OnPathMoveUpdated(Vector2 point)
    {
        if (prePoint == Vector2.zero)
        {
            this.prePoint = point;
            return;
        }

        Vector2 p = point - this.prePoint;
        p = p.normalized;
        this.rightJoystick.InputVector = p * drawModeDirectionScale;

        this.prePoint = point;
    }

    /// <summary>
    /// Centres the right stick so the device stops moving once the path is finished.
    /// </summary>
    private void OnPathMoveEnded()
    {
        this.rightJoystick.InputVector = new Vector2(0, 0);
    }

    /// <summary>
    /// Toggles recognition. Starting it also shows speechText for 4 s through RunAction.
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
            }, 4);
        }
    }

    /// <summary>
    /// Toggled through the property; Update turns the new value into the RETURN_BACK bit.
    /// </summary>
    public override void OnReturnBackButtonClick(Button button)
    {
        oneKeyReturn = !oneKeyReturn;
    }

    /// <summary>
    /// When the controls reappear in static height mode, re-applies the left stick's vertical
    /// spring-back and centres it, which the setter skips while isControlHide is true.
    /// </summary>
    public override void OnControlWrapperHide(bool isHide)
    {
        base.OnControlWrapperHide(isHide);
        if (!isHide)
        {
            if (this.StaticHeightMode)
            {
                leftJoystick.bounceVertical = true;
                leftJoystick.InputVector = new Vector2(0, 0);
            }
        }
    }
}
