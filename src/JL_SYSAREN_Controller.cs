/*
 * Flies a remote aircraft from a Unity scene. Start attaches listeners to the shared remote
 * device, the video player, the data client, the trim seekbars, the path follower and speech
 * recognition, and restores the saved UI state. Every frame, Update turns the joystick positions,
 * trims and mode toggles into the protocol's channel bytes and flag bits. FixedUpdate sends the
 * protocol's data bytes as space-separated hex text every duration seconds while the device is
 * connected and verified. Received packets can trigger photo, recording and gimbal steps, and they
 * set the static g_ISCLOUD and g_ISREC flags, which keep the data client unpaused and let packets
 * go out while paused. Timed coroutines raise flag bits briefly and then clear them.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using System;

/// <summary>
/// 使用遥控协议的控制器
/// </summary>
public class JL_SYSAREN_Controller : ProtocolController
{
    /// <summary>
    /// PlayerPrefs key for the speed step. Start reads it with a default of 2, which is the 100%
    /// step.
    /// </summary>
    public static string PREF_SPEED_INDEX = "jl_pref_speed_index";
    public JLRemoteDevice remoteDevice;
    public JLRTPlayControl rtPlayControl;
    public Joystick leftJoystick;
    public Joystick rightJoystick;
    public GameObject toastPrefab;
    public Vector2 leftJoystickPostion;
    public Vector3 rightJoystickPostion;
    public string controlScene;
    public bool isDefaultVGA = false;
    public bool isDefaultLowSpeed = false; //是否采用低速模式
    public bool isOpen1080 = false;
    public bool isStaticHeight = false;
    /// <summary>
    /// Seconds between sent packets. FixedUpdate adds fixedDeltaTime to cost and sends once cost
    /// reaches this value, so the real interval is a whole number of physics steps.
    /// </summary>
    public float duration = 0.04f;
    /// <summary>
    /// Channel units per trim step. With 4, a seekbar trim of 3 shifts AIL, ELE or RUDD by 12
    /// before clamping.
    /// </summary>
    public int perParameters = 4;
    /// <summary>
    /// Start copies HEAD and END into the protocol singleton. OnRecvEvnet compares incoming packets
    /// with the literal 0x66, not with this field.
    /// </summary>
    public byte HEAD = 0x66;
    public byte END = 0x99;
    /// <summary>
    /// Stick scale for each speedIndex. The speedIndex setter's labels 30%, 60% and 100% assume
    /// this order and length. For 0.3, Update uses offset (int)(128*0.3)=38, so the right stick
    /// spans 90..166 before trim.
    /// </summary>
    public float[] speedValues = new float[] { 0.3f, 0.6f, 1 };
    /// <summary>
    /// Length of the right-stick vector that path following produces; drawn movement is normalised
    /// and then scaled by this.
    /// </summary>
    public float drawModeDirectionScale = 0.4f;
    public Seekbar CloudSeekbar;
    public Button CLoudButton;
    /// <summary>
    /// Single-bit flags for protocol.FLAG, 1&lt;&lt;0 through 1&lt;&lt;7, so each one fits in the
    /// byte cast that Update and AddFlag apply.
    /// </summary>
    private static int TAKE_OFF = 1;
    private static int LAND = TAKE_OFF << 1;
    private static int STOP = TAKE_OFF << 2;
    private static int TURN_OUT = TAKE_OFF << 3;
    private static int NO_HEAD = TAKE_OFF << 4;
    private static int RETURN_BACK = TAKE_OFF << 5;
    private static int TURN_OUT2 = TAKE_OFF << 6; //另一个反向控制
    private static int CORRECTION = TAKE_OFF << 7;
    private bool dialogShown = false;
    private FYDUIState uiState;
    private static float g_curLoadTime = 0;
    /// <summary>
    /// Static, so it survives scene reloads. It latches true on the first packet that reports
    /// gimbal support and is not cleared anywhere in this class.
    /// </summary>
    private static Boolean g_ISCLOUD = false;
    /// <summary>
    /// Static recording flag, overwritten by bit 1 of every received packet that starts with 0x66.
    /// </summary>
    private static bool g_ISREC = false;


    public GameObject recodingGroup;
    /// <summary>
    /// Accumulates fixed time until the next packet send; reset to 0 on each send.
    /// </summary>
    private float cost = 0;
    /// <summary>
    /// Accumulates fixed time for the no-head beep. It grows even while no-head mode is off, so
    /// switching the mode on beeps at the next step.
    /// </summary>
    private float costAudio = 0;
    /// <summary>
    /// Armed by the flip button. While armed, the first right-stick push past 0.75 chooses the flip
    /// direction.
    /// </summary>
    private bool readyToTurnOut = false;
    /// <summary>
    /// True while a flip is in progress. During that time Update leaves AIL and ELE at the forced 0
    /// or 255 values.
    /// </summary>
    private bool beingTurnOut = false;
    private bool recording = false;
    private SYSAREN_Protocol protocol;
    /// <summary>
    /// Previous path point. Vector2.zero means no point yet, so a real point at exactly the origin
    /// also counts as none.
    /// </summary>
    private Vector2 prePoint;
    private PocketSphinx pocketSphinx;
    /// <summary>
    /// Last partial speech result, lower-cased. A final result is acted on only when it matches
    /// this value.
    /// </summary>
    private String sphinxResult;
    /// <summary>
    /// Sequence byte of the last command packet. A command runs only when data[3] differs from it,
    /// and onConnect resets it to 0.
    /// </summary>
    private int preRecvNum = 0;   // 当前接收的命令包顺序
    /// <summary>
    /// Cleared five seconds after DelayConnectDevice starts.
    /// </summary>
    public bool isDisConnecting;

    /// <summary>
    /// Stored in the shared FYDUIState. The setter relabels the speed button only for 0, 1 and 2,
    /// and Update indexes speedValues with this value.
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
    /// VGA模式，高速
    /// </summary>
    void Start()
    {
        Umeng.GA.StartLevel("VGA模式");
        // The protocol takes HEAD and END from the inspector here, before Update or CloudCounter
        // builds any packet.
        this.remoteDevice = JLRemoteDevice.GetInstance();
        this.protocol = SYSAREN_Protocol.Instance;
        this.protocol.HEAD = HEAD;
        this.protocol.END = END;
        Debug.Log("persistentDataPath " + Application.persistentDataPath);
        Debug.Log(DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
        this.remoteDevice.onTakePhoto.AddListener(delegate
        {
            GameObject g = Instantiate(toastPrefab);
            Toast t = g.GetComponent<Toast>();
            g.GetComponentInChildren<Text>().text = I18n.Instance.s("takephotoSuccess");
            t.Show(1);
            Toast.ShowToast(I18n.Instance.s("takephotoSuccess"), 1);
        });
        recodingGroup.SetActive(false);
        // Opens the data socket now if the device is already connected. Later connections open it
        // in the onConnect listener below.
        if (remoteDevice.isConnected)
        {
            this.dataClient.InitSocket();
        }
        this.remoteDevice.onConnect.AddListener(delegate
        {
            // The SD card state request on connect has an empty callback. Its answer is handled by
            // the CMD_SDCARD_STATE branch of onReceive.
            this.remoteDevice.GetSDCardState(delegate (JLMessage msg)
            {
            });
            dataClient.InitSocket();
            // A new connection starts a fresh sequence, so the first command packet with sequence
            // 0 is skipped as a repeat.
            this.preRecvNum = 0;
        });
        this.remoteDevice.onError.AddListener(delegate (string error)
        {
            Debug.Log("Jie Li client onError: " + error);
        });
        this.remoteDevice.onReceive.AddListener(delegate (JLMessage msg)
        {
            // Dispatches device messages by name. For SD card state, args[0] picks an online,
            // offline or error toast.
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
            else if (msg.name.Equals(JLCommon.CMD_APP_REQUEST_CONNECTION))
            {
                if (msg.args[0].Equals(JLCommon.ARGS_DEVICE_HAS_TAKEN))
                {
                    // dialogShown makes sure the "device taken" dialog and its quit listener are
                    // added only once, however many such messages arrive.
                    if (!dialogShown)
                    {
                        dialogShown = true;
                        GetComponent<NativeHelper>().onClickIndex.AddListener(delegate (int index)
                        {
                            Application.Quit();
                        });

                        GetComponent<NativeHelper>().ShowDialog(string.Empty,
                            "设备被其他人占用", "退出", null);
                    }
                }
            }
        });
        this.remoteDevice.onVerifyDevcie.AddListener(delegate (bool isVerified)
        {
            Debug.Log("验证回调");
            // A failed verification posts a message and quits. FixedUpdate also refuses to send
            // until JLRemoteDevice.isVerified is true.
            if (isVerified == false)
            {
                NotificationCenter.Instance.Post("RtMessage", "验证失败");
                Application.Quit();
            }
            else
            {
                NotificationCenter.Instance.Post("RtMessage", "验证成功");
            }
        });
        // With isOpen1080, the stream is requested in VGA size mode, and the stream-opened handler
        // then labels that mode "1080".
        if (isOpen1080)
        {
            this.rtPlayControl.SizeMode = JLCommon.ARGS_RT_STREAM_VGA;
            this.rtPlayControl.UpdateChanged();
        }
        this.rtPlayControl.onRTStreamOpened.AddListener(delegate
        {
            // Without HD support, the size button is hidden and the device frame rate is set to
            // 17.
            if (!rtPlayControl.IsSupportHD)
            {
                this.sizeModeButton.gameObject.SetActive(false);
                NotificationCenter.Instance.Post("RtMessage", "不支持720");
                this.remoteDevice.frameRate = 17;
            }
            else if (rtPlayControl.SizeMode.Equals(JLCommon.ARGS_RT_STREAM_VGA))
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
        // A second onError listener; both run for each error. On a JL Wi-Fi network it recreates
        // the client and reloads controlScene.
        this.remoteDevice.onError.AddListener(delegate (string msg)
        {
            ShowToast("请靠近飞行器 " + msg);
            NativeHelper helper = GetComponent<NativeHelper>();
            string currSSID = helper.GetWifiSSID();
            if (App.isJLWifi(currSSID))
            {
                Debug.Log("Error 重新连接");
                this.remoteDevice.CreateClient();
                Application.LoadLevel(controlScene);
            }
        });
        //接收网络数据
        this.dataClient.m_OnRecvEvent.AddListener(OnRecvEvnet);
        // Starts the startup burst of packets before uiState is assigned, but the burst uses only
        // protocol, dataClient and pause.
        StartCoroutine(CloudCounter());
        // The gimbal button is visible from the start if an earlier scene already latched
        // g_ISCLOUD.
        CLoudButton.gameObject.SetActive(g_ISCLOUD);
        // Removing the observer first stops a scene reload from stacking a second toast handler on
        // "RtMessage".
        NotificationCenter.Instance.RemoveObserver("RtMessage");
        NotificationCenter.Instance.AddObserver("RtMessage", delegate (string name, object msg)
        {
            ShowToast((string)msg);
        });
        this.uiState = FYDUIState.Instance;
        // Loads the modes through their property setters, so button sprites, joystick bounce and
        // touchability match the saved state.
        this.StaticHeightMode = uiState.staticHeightMode;
        GravityMode = uiState.gravityMode;
        this.noHeadMode = uiState.noHeadMode;
        this.oneKeyReturn = uiState.oneKeyReturn;
        beingTurnOut = false; readyToTurnOut = false;
        // The saved speed step applies unless isDefaultLowSpeed forces step 0 (30%).
        speedIndex = PlayerPrefs.GetInt(PREF_SPEED_INDEX, 2);
        if (isDefaultLowSpeed)
        {
            speedIndex = 0;
        }
        // When isStaticHeight is set, static-height mode is switched off whatever was saved.
        if (isStaticHeight)
        {
            this.StaticHeightMode = false;
        }
        // Right-hand mode swaps the throttle and direction joystick groups and mirrors ELESeekbar
        // horizontally. The else branch writes the seekbar's own position back unchanged.
        if (uiState.rightHandMode)
        {
            gasJoystickGroup.GetComponent<RectTransform>().anchoredPosition = rightJoystickPostion;
            dirJoystickGroup.GetComponent<RectTransform>().anchoredPosition = leftJoystickPostion;
            Vector2 p = ELESeekbar.GetComponent<RectTransform>().anchoredPosition;
            ELESeekbar.GetComponent<RectTransform>().anchoredPosition = new Vector2(-p.x, p.y);
        }
        else
        {
            gasJoystickGroup.GetComponent<RectTransform>().anchoredPosition = leftJoystickPostion;
            dirJoystickGroup.GetComponent<RectTransform>().anchoredPosition = rightJoystickPostion;
            Vector2 p = ELESeekbar.GetComponent<RectTransform>().anchoredPosition;
            ELESeekbar.GetComponent<RectTransform>().anchoredPosition = new Vector2(p.x, p.y);
        }

        // Restores the three flight trims only when autoSaveParamters is on. Otherwise the
        // seekbars keep their scene values.
        if (uiState.autoSaveParamters)
        {
            ELESeekbar.CurrentValue = uiState.ELESeekbarValue;
            AILSeekbar.CurrentValue = uiState.AILSeekbarValue;
            RUDDSeekbar.CurrentValue = uiState.RUDDSeekbarValue;
        }

        // Each trim change is stored in uiState, where Update reads it. The "middle" sound plays
        // at 0 and at either end, and the "turn" sound plays for every other step.
        ELESeekbar.onValueChanged.AddListener(delegate (int value)
        {
            uiState.ELESeekbarValue = ELESeekbar.CurrentValue;
            if (value == 0 || value == ELESeekbar.maxValue || value == -ELESeekbar.maxValue)
            {
                AudioManager.Instance.PlayMiddle();
            }
            else
            {
                AudioManager.Instance.PlayTurn();
            }
        });
        AILSeekbar.onValueChanged.AddListener(delegate (int value)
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
        RUDDSeekbar.onValueChanged.AddListener(delegate (int value)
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
        // Update reads CloudSeekbar.CurrentValue directly, so the value stored here only keeps
        // uiState in step.
        CloudSeekbar.onValueChanged.AddListener(delegate (int value)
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

        // Path following steers the right stick: start clears prePoint, each update sets a
        // direction, and end recentres the stick.
        littleDrone.GetComponent<MoveOnPath>().onMoveStarted.AddListener(OnPathMoveStarted);
        littleDrone.GetComponent<MoveOnPath>().onMoveUpdate.AddListener(OnPathMoveUpdated);
        littleDrone.GetComponent<MoveOnPath>().onMoveEnded.AddListener(OnPathMoveEnded);
        // The drawing area sits on the side of the direction joystick: the left side in right-hand
        // mode, the right side otherwise.
        if (uiState.rightHandMode)
        {
            uiLineRenderer.rightAreaDraw = false;
        }
        else
        {
            uiLineRenderer.rightAreaDraw = true;
        }
        // Drawing mode starts hidden unless drawingMode is already true. OnDrawingModeButtonClick
        // shows or hides it later.
        if (!drawingMode)
        {
            uiLineRenderer.gameObject.SetActive(false);
            littleDrone.gameObject.SetActive(false);
        }
        SetupPocketSphinx();
        GetComponent<NativeHelper>().onNetWorkStateChanged.AddListener(OnNetworkStateChanged);
        // 当服务器端后台运行，还在录制的情况
        if (this.remoteDevice.IsRecording)
        {
            // Picks up a recording that is still running on the device, taking the elapsed time
            // from the device before the counter starts.
            recording = true;
            this.recodingGroup.GetComponent<RecordGroup>().recordingTime = this.remoteDevice.GetRecordingTime();
            this.recodingGroup.SetActive(true);
            this.recodingGroup.GetComponent<RecordGroup>().StartRecord();
            StartCoroutine(RecordingCounter());
        }
    }

    #region 网络接收数据处理
    /// <summary>
    /// 网络接收数据处理
    /// </summary>
    /// <param name="data"></param>
    void OnRecvEvnet(byte[] data)
    {
        // Reads bytes 0 to 3 of the packet: header, status bits, command and sequence.
        ShowToast("收到数据：" + data[0] + "," + data[1] + "," + data[2] + "," + data[3]);
        if (data[0] == 0x66)
        {
            // Repeated packets with the same sequence run their command only once. For sequences
            // 5, 5, 6, the command runs for the first 5 and for 6.
            if (this.preRecvNum != data[3])
            {
                this.preRecvNum = data[3];
                if (data[2] == 0x01)
                {
                    //拍照
                    OnPhotoClick(null);
                }
                else if (data[2] == 0x02)
                {
                    //录像
                    OnRecordClick(null);
                }
                else if (data[2] == 0x03)
                {
                    //云台加
                    CloudSeekbar.AddSeek();
                }
                else if (data[2] == 0x04)
                {
                    //云台减
                    CloudSeekbar.ReduceSeek();
                }
            }

            // Bit 0 of the status byte latches gimbal support on. Bit 1 is copied into g_ISREC on
            // every packet. For status 0x02, is_cloud_able is false but an earlier true g_ISCLOUD
            // stays true.
            byte status = data[1];
            byte mask = 0x01;
            bool is_cloud_able = Convert.ToBoolean(status & mask);
            if (is_cloud_able && !g_ISCLOUD)
            {
                g_ISCLOUD = true;
                CLoudButton.gameObject.SetActive(g_ISCLOUD);
            }
            bool is_rec = Convert.ToBoolean((status >> 1) & mask);
            g_ISREC = is_rec;
        }
    }
    /// <summary>
    /// Clears isDisConnecting after five seconds and shows a toast.
    /// </summary>
    private IEnumerator DelayConnectDevice()
    {
        yield return new WaitForSeconds(5);
        isDisConnecting = false;
        ShowToast("解除断开！");
    }
    #endregion 网络接收数据处理

    #region 语音识别
    /// <summary>
    /// 开启语音识别
    /// </summary>
    private void SetupPocketSphinx()
    {
        // Picks the Mandarin model for the ZH_CN locale and the English model for every other
        // locale.
        this.pocketSphinx = PocketSphinx.Instance;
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
    /// Keeps the partial text and restarts listening, so the matching final result arrives for
    /// comparison in OnSphinxResult.
    /// </summary>
    public void OnSphinxParticalResult(string result)
    {
        sphinxResult = result.ToLower();
        pocketSphinx.Stop();
        pocketSphinx.StartListening();
    }
    /// <summary>
    /// A final result counts only if it equals the last partial. sphinxResult is cleared at the end
    /// either way, so each command needs a fresh partial.
    /// </summary>
    public void OnSphinxResult(string result)
    {
        result = result.ToLower();
        if (result.Equals(sphinxResult))
        {
            Debug.Log("Result: " + result);
            Toast.ShowToast(result, 1);
            // The first matching branch wins. Tests use Contains on lower-cased text, so "一键起飞" is
            // already caught by "起飞", and any phrase containing "stop" stops.
            if (result.Contains("起飞") || result.Contains("一键起飞") || result.Contains("take off"))
            {
                this.TakeOff();
            }
            else if (result.Contains("降落") || result.Contains("一键降落") || result.Contains("landing"))
            {
                this.Land();
            }
            else if (result.Contains("停止") || result.Contains("紧急停止") || result.Contains("stop"))
            {
                this.Stop();
            }
            else if (result.Contains("高一点") || result.Contains("higher"))
            {
                // Height nudges hold the left stick for 0.5 s. Direction commands below hold the
                // right stick for 2 s, and then each one resets its stick to centre.
                this.RunAction(() =>
                {
                    leftJoystick.InputVector = new Vector2(0, 1);
                }, () =>
                {
                    leftJoystick.InputVector = new Vector2(0, 0);
                }, 0.5f);
            }
            else if (result.Contains("低一点") || result.Contains("lower"))
            {
                this.RunAction(() =>
                {
                    leftJoystick.InputVector = new Vector2(0, -1);
                }, () =>
                {
                    leftJoystick.InputVector = new Vector2(0, 0);
                }, 0.5f);
            }
            else if (result.Contains("向前") || result.Contains("forward"))
            {
                this.RunAction(() =>
                {
                    rightJoystick.InputVector = new Vector2(0, 1);
                }, () =>
                {
                    rightJoystick.InputVector = new Vector2(0, 0);
                }, 2.0f);
            }
            else if (result.Contains("向左") || result.Contains("left"))
            {
                this.RunAction(() =>
                {
                    rightJoystick.InputVector = new Vector2(-1, 0);
                }, () =>
                {
                    rightJoystick.InputVector = new Vector2(0, 0);
                }, 2.0f);
            }
            else if (result.Contains("向后") || result.Contains("backward"))
            {
                this.RunAction(() =>
                {
                    rightJoystick.InputVector = new Vector2(0, -1);
                }, () =>
                {
                    rightJoystick.InputVector = new Vector2(0, 0);
                }, 2.0f);
            }
            else if (result.Contains("向右") || result.Contains("right"))
            {
                this.RunAction(() =>
                {
                    rightJoystick.InputVector = new Vector2(1, 0);
                }, () =>
                {
                    rightJoystick.InputVector = new Vector2(0, 0);
                }, 2.0f);
            }
        }
        sphinxResult = string.Empty;
    }
    /// <summary>
    /// Runs action1 at once, then action2 after waitBetween seconds on the same coroutine.
    /// </summary>
    IEnumerator RunActionImpl(Action action1, Action action2, float waitBetween)
    {
        action1();
        yield return new WaitForSeconds(waitBetween);
        action2();
    }
    void RunAction(Action action1, Action action2, float waitBetween)
    {
        StartCoroutine(RunActionImpl(action1, action2, waitBetween));
    }
    #endregion

    #region 生命周期
    void OnDisable()
    {
        // Saves uiState and detaches the speech handlers, so a disabled controller no longer
        // reacts to recognition.
        uiState.Save();
        pocketSphinx.onParticalResult.RemoveListener(OnSphinxParticalResult);
        pocketSphinx.onResult.RemoveListener(OnSphinxResult);
        pocketSphinx.Stop();
    }
    /// <summary>
    /// The device outlives the scene, so the listeners Start added to it go with this controller.
    /// </summary>
    void OnDestroy()
    {
        remoteDevice.onTakePhoto.RemoveAllListeners();
        remoteDevice.onConnect.RemoveAllListeners();
        remoteDevice.onError.RemoveAllListeners();
        remoteDevice.onReceive.RemoveAllListeners();
        remoteDevice.onVerifyDevcie.RemoveAllListeners();
        // Only this controller's own handler is removed from the data client event.
        dataClient.m_OnRecvEvent.RemoveListener(OnRecvEvnet);
    }
    public void OnNetworkStateChanged()
    {

    }
    void OnApplicationFocus(bool focus)
    {

        if (focus)
        {
            //开启
            Debug.Log("后台返回，继续播放");
            // Regaining focus restarts the video stream.
            rtPlayControl.StartRTPlay();
        }
        else
        {
            //终止
            Debug.Log("退到后台停止播放");
            rtPlayControl.StopRTPlay();
            // On losing focus, a recording without an SD card is ended, while an SD-card recording
            // is left running.
            if (recording && !recodingGroup.GetComponent<RecordGroup>().isCardRecord)
            {
                recording = false;
                remoteDevice.StopNoCardRecord();
                recodingGroup.SetActive(false);
                recodingGroup.GetComponent<RecordGroup>().StopRecord();
            }
        }


    }
    #endregion

    void Update()
    {
        if (GravityMode)
        {
            // In gravity mode, accelerometer x and y drive the right stick directly each frame.
            float x_accValue = Input.acceleration.x;
            float y_accValue = Input.acceleration.y;
            float z_accValue = Input.acceleration.z;
            Debug.Log("x: " + x_accValue + " y: " + y_accValue + " z: " + z_accValue);
            rightJoystick.InputVector = new Vector2(x_accValue, y_accValue);
        }
        // While a flip runs, AIL and ELE keep the forced values set when the flip started.
        if (!beingTurnOut)
        {
            // Half-range of the right stick. Speech recognition overrides it to 51, and drawing
            // mode overrides it to 32; drawing is checked last, so it wins.
            int xOffset = (int)(128 * speedValues[speedIndex]);
            int yOffset = xOffset;
            if (pocketSphinx != null && pocketSphinx.isRecognizing)
            {
                xOffset = 51;
                yOffset = 51;
            }
            if (drawingMode)
            {
                xOffset = 32;
                yOffset = 32;
            }
            // The formula reduces to (h+1)*offset + 128 - offset. For offset 128 it gives 0 at
            // h=-1, 128 at h=0 and 256 at h=1.
            int x = (int)((rightJoystick.Horizontal() + 1) / 2 * (xOffset + 128 - (128 - xOffset)) + (128 - xOffset));
            int y = (int)((rightJoystick.Vertical() + 1) / 2 * (yOffset + 128 - (128 - yOffset)) + (128 - yOffset));
            // Adds the trim, pushes any value off 128 one further from centre, and clamps to
            // 0..255. For h=0.5 at full speed with trim 2: 192+8=200, then 201. At h=1 the value
            // goes 256, 257, 255.
            x += uiState.AILSeekbarValue * perParameters;
            if (x < 128)
            {
                x--;
            }
            if (x > 128)
            {
                x++;
            }
            if (x > 255)
            {
                x = 255;
            }
            else if (x < 0)
            {
                x = 0;
            }
            y += uiState.ELESeekbarValue * perParameters;
            if (y < 128)
            {
                y--;
            }
            if (y > 128)
            {
                y++;
            }
            if (y > 255)
            {
                y = 255;
            }
            else if (y < 0)
            {
                y = 0;
            }
            protocol.AIL = (byte)x;
            protocol.ELE = (byte)y;
        }
        // Throttle has no trim. Full up gives 256, clamped to 255 as the other axes are.
        protocol.THR = (byte)Mathf.Clamp((int)((leftJoystick.Vertical() + 1) / 2 * 256f), 0, 255);
        // Rudder uses the full 0..256 span regardless of speed, plus the same trim, centre push
        // and clamp as AIL and ELE.
        int rudd = (int)((leftJoystick.Horizontal() + 1) / 2 * 256);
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
        //云 台
        int cloudvalue = (CloudSeekbar.CurrentValue + 10) * 5;
        // Gimbal value from the seekbar: CurrentValue -10 gives 0, 0 gives 50 and 10 gives 100.
        protocol.CLOUDROT = cloudvalue;

        // The first axis past 0.75 sets the flip direction, checked right, left, up, then down. It
        // overwrites the byte computed above with 0 or 255 and raises both flip flags for the time
        // StartTurnOut waits.
        if (readyToTurnOut)
        {
            if (rightJoystick.Horizontal() >= 0.75f)
            {
                this.protocol.AIL = 255;
                this.beingTurnOut = true;
            }
            else if (rightJoystick.Horizontal() <= -0.75f)
            {
                this.protocol.AIL = 0;
                this.beingTurnOut = true;
            }
            else if (rightJoystick.Vertical() >= 0.75f)
            {
                this.protocol.ELE = 255;
                this.beingTurnOut = true;
            }
            else if (rightJoystick.Vertical() <= -0.75f)
            {
                this.protocol.ELE = 0;
                this.beingTurnOut = true;
            }
            if (beingTurnOut)
            {
                readyToTurnOut = false;
                protocol.FLAG |= (byte)TURN_OUT; //翻转
                protocol.FLAG |= (byte)TURN_OUT2; //另一种方向控制方式
                StartCoroutine(StartTurnOut());
            }
        }
        // The no-head and return flags are set or cleared every frame from the mode state, so
        // these bits always follow the toggles.
        if (noHeadMode)
        {
            protocol.FLAG |= (byte)NO_HEAD;
        }
        else
        {
            protocol.FLAG &= (byte)~NO_HEAD;
        }
        if (oneKeyReturn)
        {
            protocol.FLAG |= (byte)RETURN_BACK; //返航
        }
        else
        {
            protocol.FLAG &= (byte)~RETURN_BACK;
        }
        // Pausing leaves drawing mode through the same handler as the button.
        if (pause && drawingMode)
        {
            OnDrawingModeButtonClick(drawingButton);
        }
        if (this.dataClient != null)
        {
            // Once the gimbal or a recording has been reported, the data client is never paused,
            // so packets keep flowing even when the controller is paused.
            if (!g_ISCLOUD && !g_ISREC)
            {
                // Each frame the client's pause is copied from the controller's, so resuming the
                // controller resumes the client.
                this.dataClient.pause = this.pause;
            }
            else
            {
                this.dataClient.pause = false ;

            }
        }
    }
    void FixedUpdate()
    {
        // Sends once cost reaches duration, then starts counting again from zero.
        this.cost += Time.fixedDeltaTime;
        if (this.cost >= this.duration)
        {
            this.cost = 0;
            Debug.Log(this.protocol.ToString());
            // With gimbal or recording reported, packets keep going out while paused, and isON
            // carries !pause. Otherwise nothing is sent while paused.
            if (g_ISCLOUD || g_ISREC)
            {
                if (this.remoteDevice != null && this.remoteDevice.isConnected)
                {
                    this.protocol.isON = !pause;
                    // BitConverter gives text such as "0A-FF"; splitting on '-' and joining with
                    // spaces sends "0A FF".
                    string[] dataStrings = BitConverter.ToString(this.protocol.data).Split('-');
                    if (JLRemoteDevice.isVerified)
                    {
                        dataClient.Send(String.Join(" ", dataStrings));
                    }
                }
            }
            else
            {
                if (this.remoteDevice != null && this.remoteDevice.isConnected && !pause)
                {
                    string[] dataStrings = BitConverter.ToString(this.protocol.data).Split('-');
                    if (JLRemoteDevice.isVerified)
                    {
                        dataClient.Send(String.Join(" ", dataStrings)); //发送数据
                    }
                }
            }




        }
        // No-head mode plays the turn sound about once a second as a reminder.
        this.costAudio += Time.fixedDeltaTime;
        if (this.noHeadMode && costAudio >= 1)
        {
            this.costAudio = 0;
            AudioManager.Instance.PlayTurn();
        }
    }

    /// <summary>
    /// Holds the flip flags for 0.3 s, then clears them and beingTurnOut, so Update computes AIL
    /// and ELE from the stick again.
    /// </summary>
    IEnumerator StartTurnOut()
    {
        yield return new WaitForSeconds(0.3f);
        this.protocol.FLAG &= (byte)~TURN_OUT;
        this.protocol.FLAG &= (byte)~TURN_OUT2;
        this.beingTurnOut = false;
        turnOutButton.GetComponent<Image>().sprite = closeTurnOut;
    }

    /// <summary>
    /// Raises one flag bit for a second and then clears it. For CORRECTION, it also switches
    /// EnableGyroscope off, which allows the next correction press.
    /// </summary>
    IEnumerator AddFlag(int flag)
    {
        protocol.FLAG |= (byte)flag;
        yield return new WaitForSeconds(1);
        protocol.FLAG &= (byte)~flag;
        if (flag == CORRECTION)
        {
            EnableGyroscope = false;
        }
    }
    /// <summary>
    /// The take-off flag is pulsed only in static-height mode; otherwise only the base behaviour
    /// runs.
    /// </summary>
    public override void TakeOff()
    {
        base.TakeOff();
        if (StaticHeightMode)
            StartCoroutine(AddFlag(TAKE_OFF));
    }
    public override void Land()
    {
        base.Land();
        if (StaticHeightMode)
            StartCoroutine(AddFlag(LAND));
    }
    /// <summary>
    /// Ignored while a flip runs. Otherwise it toggles the armed state: arming starts a 4 s
    /// timeout, and disarming clears both flip flags at once.
    /// </summary>
    public override void TurnOut()
    {
        base.TurnOut();
        if (beingTurnOut) return;
        this.readyToTurnOut = !this.readyToTurnOut;
        if (readyToTurnOut)
        {
            turnOutButton.GetComponent<Image>().sprite = openTurnOut;
            StartCoroutine(TurnOutReset());
        }
        else
        {
            this.protocol.FLAG &= (byte)~TURN_OUT;
            this.protocol.FLAG &= (byte)~TURN_OUT2;
            turnOutButton.GetComponent<Image>().sprite = closeTurnOut;
        }
    }
    /// <summary>
    /// If no flip started within 4 s of arming, it disarms and restores the closed sprite.
    /// </summary>
    IEnumerator TurnOutReset()
    {
        yield return new WaitForSeconds(4f);
        if (!beingTurnOut)
        {
            this.protocol.FLAG &= (byte)~TURN_OUT;
            this.protocol.FLAG &= (byte)~TURN_OUT2;
            this.beingTurnOut = false;
            turnOutButton.GetComponent<Image>().sprite = closeTurnOut;
            this.readyToTurnOut = false;
        }
    }
    /// <summary>
    /// In static-height mode, Stop pulses the STOP flag and also leaves drawing mode if it is
    /// active.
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
    /// <summary>
    /// Creates a new toast object for every call and shows it with duration 1.
    /// </summary>
    public void ShowToast(string text)
    {
        GameObject g = Instantiate(toastPrefab);
        Toast t = g.GetComponent<Toast>();
        g.GetComponentInChildren<Text>().text = text;
        t.Show(1);
    }
    /// <summary>
    /// 录制视频出错
    /// </summary>
    /// <param name="state"></param>
    /// <param name="text"></param>
    public void OnRecordError(int state, String text)
    {
        ShowToast("录像出错");
        Debug.Log("state " + state + " text " + text);
    }
    public override void OnPhotoClick(Button button)
    {
        base.OnPhotoClick(button);
        AudioManager.Instance.PlayerShutter();
        // With the SD card online, the photo is taken on the card and the result is reported by
        // toast. Otherwise the device's TakePhoto is called.
        if (remoteDevice.sdCardState.Equals(JLCommon.ARGS_SDCARD_ONLINE))
        {
            remoteDevice.SDCardTakePhoto(delegate (JLMessage msg)
            {
                if (msg.args[0].Equals(JLCommon.ARGS_TAKE_PHOTO_SUCCESS))
                {
                    ShowToast(I18n.Instance.s("SDCSuc"));
                }
                else
                {
                    ShowToast("error：" + msg.args[1]);
                    GameObject g = Instantiate(toastPrefab);
                    Toast t = g.GetComponent<Toast>();
                    g.GetComponentInChildren<Text>().text = "错误：" + msg.args[1];
                    t.Show(1);
                }
            });
        }
        else
        {
            this.remoteDevice.TakePhoto();
        }
    }

    /// <summary>
    /// 录制时间
    /// </summary>
    /// <returns></returns>
    IEnumerator RecordingCounter()
    {
        // Card recordings count locally in 0.5 s steps; other recordings read the device's time.
        // The loop ends within 0.5 s of recording becoming false.
        while (recording)
        {
            if (this.recodingGroup.GetComponent<RecordGroup>().isCardRecord)
            {
                this.recodingGroup.GetComponent<RecordGroup>().recordingTime += 0.5f;
            }
            else
            {
                this.recodingGroup.GetComponent<RecordGroup>().recordingTime = this.remoteDevice.GetRecordingTime();
            }
            yield return new WaitForSeconds(0.5f);
        }
    }
    /// <summary>
    /// Sends ten packets 0.1 s apart right after Start, with the client unpaused. isON is set true
    /// only after the first send, so that first packet carries the earlier isON.
    /// </summary>
    IEnumerator CloudCounter()
    {
        for (int i = 0; i < 10; i++)
        {
            dataClient.pause = false;
            string[] dataStrings = BitConverter.ToString(this.protocol.data).Split('-');
            dataClient.Send(String.Join(" ", dataStrings));
            protocol.isON = true;
            yield return new WaitForSeconds(0.1f);
        }
        // Afterwards restores the paused state; isON is !pause, as FixedUpdate sends it.
        dataClient.pause = pause;
        protocol.isON = !pause;


    }
    /// <summary>
    /// Toggles recording. On an online SD card, the card's record state picks start or stop.
    /// Otherwise the device's IsRecording picks start or stop, and the video stream is opened first
    /// if needed.
    /// </summary>
    public void VALLATRODeviceRecord(Button button)
    {
        if (remoteDevice.sdCardState.Equals(JLCommon.ARGS_SDCARD_ONLINE))
        {
            recodingGroup.GetComponent<RecordGroup>().isCardRecord = true;
            if (!remoteDevice.sdCardRecordState.Equals(JLCommon.ARGS_IN_RECORDING))
            {
                remoteDevice.SDCardStartRecord(delegate (JLMessage msg)
                {
                    // On the SD-card start path, the recording flag, the UI and the counter begin
                    // only after a success reply; the return skips them on error.
                    if (msg.args[0].Equals(JLCommon.ARGS_START_RECORD_SUCCESS))
                    {
                        ShowToast(I18n.Instance.s("SDCardStartRecord"));
                        recording = true;
                    }
                    else
                    {
                        ShowToast("错误: " + msg.args[1]);
                        return;
                    }
                    this.recodingGroup.SetActive(true);
                    this.recodingGroup.GetComponent<RecordGroup>().StartRecord();
                    StartCoroutine(RecordingCounter());
                });
            }
            else
            {
                remoteDevice.SDCardStopRecord(delegate (JLMessage msg)
                {
                    if (msg.args[0].Equals(JLCommon.ARGS_STOP_RECORD_SUCCESS))
                    {
                        ShowToast(I18n.Instance.s("SDCardStopRecord"));
                    }
                    else
                    {
                        ShowToast("错误: " + msg.args[1]);
                    }
                    // A stop reply resets the recording UI whether or not the stop succeeded.
                    recording = false;
                    recodingGroup.GetComponent<RecordGroup>().recordingTime = 0;
                    this.recodingGroup.SetActive(false);
                    this.recodingGroup.GetComponent<RecordGroup>().StopRecord();
                });
            }
        }
        else
        {
            recodingGroup.GetComponent<RecordGroup>().isCardRecord = false;
            if (!remoteDevice.IsRecording)
            {
                if (!this.rtPlayControl.IsRTStreamOpened)
                {
                    rtPlayControl.StartRTPlay();
                }
                remoteDevice.StartNoCardRecord();
                recording = true;
                ShowToast(I18n.Instance.s("StartRecord"));

                this.recodingGroup.SetActive(true);
                this.recodingGroup.GetComponent<RecordGroup>().StartRecord();
                StartCoroutine(RecordingCounter());
            }
            else
            {
                remoteDevice.StopNoCardRecord();
                recording = false;
                recodingGroup.GetComponent<RecordGroup>().recordingTime = 0;
                ShowToast(I18n.Instance.s("StopRecord"));

                this.recodingGroup.SetActive(false);
                this.recodingGroup.GetComponent<RecordGroup>().StopRecord();

            }
        }
    }
    public override void OnRecordClick(Button button)
    {
        base.OnRecordClick(button);
        AudioManager.Instance.PlayTurn();
        // Recording is handled only on a VALLATRO device; elsewhere only the base handler and the
        // sound run.
        if (App.isVALLATRODevice)
        {
            VALLATRODeviceRecord(button);
        }
    }
    public override void OnPreviewClick(Button button)
    {
        base.OnPreviewClick(button);
        // Toggles the live preview and swaps the button sprite to match the new state.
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
    /// Returns the first T in com's children that is not on com's own object, or null. This skips a
    /// button's own Image and finds the icon inside it.
    /// </summary>
    public T GetComponentInChild<T>(Component com) where T : Component
    {
        T[] components = com.GetComponentsInChildren<T>();
        foreach (T item in components)
        {
            if (item.gameObject != com.gameObject)
            {
                return item;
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
    public override void OnGyroscopeButtonClick(Button button)
    {
        if (!EnableGyroscope)
        {
            EnableGyroscope = true;
            StartCoroutine(AddFlag(CORRECTION));
        }
    }
    public override void OnSpeedButtonClick(Button button)
    {
        // Cycles the speed steps: with three values, 0→1→2→0.
        speedIndex = (speedIndex + 1) % speedValues.Length;
    }
    public override void OnSizeModeButtonClick(Button button)
    {
        // Switches between VGA and 720P. UpdateChanged applies the new size to the stream.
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
    public override void OnDrawingModeButtonClick(Button button)
    {
        drawingMode = !drawingMode;
        // Drawing hides the direction joystick, unless the debug view is on, and stops it taking
        // touches. Leaving drawing recentres the stick and clears the drawn line.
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
    void OnPathMoveStarted()
    {
        prePoint = Vector2.zero;
    }

    void OnPathMoveUpdated(Vector2 point)
    {
        // The first update after a start only records the point, because there is no previous
        // point to measure direction from.
        if (prePoint == Vector2.zero)
        {
            prePoint = point;
            return;
        }
        // For a move from (10,10) to (13,14), delta (3,4) normalises to (0.6,0.8), and with scale
        // 0.4 the stick becomes (0.24,0.32).
        Vector2 delta = point - prePoint;
        delta = delta.normalized;
        rightJoystick.InputVector = delta * drawModeDirectionScale;
        prePoint = point;
    }
    void OnPathMoveEnded()
    {
        // Recentres the right stick when the drawn path ends.
        rightJoystick.InputVector = new Vector2(0, 0);
    }

    public override void OnVoiceButtonClick(Button button)
    {
        // Toggles listening. Starting also shows speechText for 4 s.
        if (pocketSphinx.isRecognizing)
        {
            pocketSphinx.Stop();
            button.GetComponent<Image>().sprite = openSpeechSprite;
        }
        else
        {
            pocketSphinx.StartListening();
            button.GetComponent<Image>().sprite = closeSpeechSprite;
            this.RunAction(() =>
            {
                this.speechText.gameObject.SetActive(true);
            }, () =>
            {
                this.speechText.gameObject.SetActive(false);
            }, 4f);
        }
    }
    public override void OnReturnBackButtonClick(Button button)
    {
        // Flips the return state; Update mirrors it into the RETURN_BACK flag each frame.
        oneKeyReturn = !oneKeyReturn;
    }
    public bool StaticHeightMode
    {
        get
        {
            return uiState.staticHeightMode;
        }

        // Take-off, land and stop buttons show only in static-height mode. The left stick then
        // springs back to centre; otherwise it rests at the bottom, which gives throttle 0.
        // Leaving the mode also stops speech. Calling Update pushes the new values at once.
        set
        {
            uiState.staticHeightMode = value;
            landButton.gameObject.SetActive(uiState.staticHeightMode);
            takeOffButton.gameObject.SetActive(uiState.staticHeightMode);
            stopButton.gameObject.SetActive(uiState.staticHeightMode);

            if (uiState.staticHeightMode)
            {
                GetComponentInChild<Image>(staticHeightButton).sprite = openStaticHeightSprite;
                if (!isControlHide)
                {
                    leftJoystick.bounceVertical = true;
                    leftJoystick.InputVector = new Vector2(0, 0);
                }
            }
            else
            {
                GetComponentInChild<Image>(staticHeightButton).sprite = closeStaticHeightSprite;
                if (!isControlHide)
                {
                    leftJoystick.bounceVertical = false;
                    leftJoystick.InputVector = new Vector2(0, -1);
                }
                if (pocketSphinx != null && pocketSphinx.isRecognizing)
                {
                    OnVoiceButtonClick(voiceButton);

                }
            }
            this.Update();
        }
    }
    public bool GravityMode
    {
        get
        {
            return uiState.gravityMode;
        }

        // While gravity drives the right stick, touch on that stick is turned off. Turning gravity
        // off recentres it. Hidden controls keep their touch state.
        set
        {
            uiState.gravityMode = value;
            if (GravityMode)
            {
                GetComponentInChild<Image>(gravityButton).sprite = openGravitySprite;
                if (!isControlHide)
                {
                    rightJoystick.touchable = false;
                }
            }
            else
            {
                GetComponentInChild<Image>(gravityButton).sprite = closeGravitySprite;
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
    /// True only when the "hide_control" preference is 1. A missing key reads as 0, so it is false.
    /// </summary>
    private bool isControlHide
    {
        get
        {
            return PlayerPrefs.GetInt("hide_control") == 1;
        }
    }
    private bool noHeadMode
    {
        get
        {
            return uiState.noHeadMode;
        }

        // Only stores the state and swaps the sprite. Update turns it into the NO_HEAD flag and
        // FixedUpdate into the reminder sound.
        set
        {
            uiState.noHeadMode = value;
            if (noHeadMode)
            {
                GetComponentInChild<Image>(noHeadButton).sprite = openNoHeadSprite;
            }
            else
            {
                GetComponentInChild<Image>(noHeadButton).sprite = closeNoHeadSprite;
            }
        }
    }
    private bool EnableGyroscope
    {
        get
        {
            return uiState.enableGyroscope;
        }

        // Also serves as the guard in OnGyroscopeButtonClick: while true, further correction
        // presses are ignored until AddFlag clears it.
        set
        {
            uiState.enableGyroscope = value;
            if (uiState.enableGyroscope)
            {
                GetComponentInChild<Image>(gyroscopeButton).sprite = openGyroscopeSprite;
            }
            else
            {
                GetComponentInChild<Image>(gyroscopeButton).sprite = closeGyroscopeSprite;
            }
        }
    }
    private bool oneKeyReturn
    {
        get
        {
            return uiState.oneKeyReturn;
        }

        set
        {
            uiState.oneKeyReturn = value;
            // The value is stored even when there is no returnButton; only the sprite update is
            // skipped.
            if (returnButton == null) return;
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
    public override void OnControlWrapperHide(bool isHide)
    {
        base.OnControlWrapperHide(isHide);
        // When the controls reappear in static-height mode, the left stick springs back to centre
        // again.
        if (!isHide && StaticHeightMode)
        {
            leftJoystick.bounceVertical = true;
            leftJoystick.InputVector = new Vector2(0, 0);
        }
    }
}
