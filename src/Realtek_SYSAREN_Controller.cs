/*
 * Turns the two sticks, the speed step and the mode buttons into the shared SYSAREN packet, which
 * FixedUpdate sends over the data link while a Realtek device instance exists. Photos and
 * recordings go through RealtekRemoteDevice over HTTP, and rtPlayControl's newest live frame
 * serves as the fallback photo and as the video's thumbnail. Update rewrites AIL, ELE, THR, RUDD
 * and the held mode bits every frame. One-shot commands set a FLAG bit that a coroutine clears a
 * second later. The mode properties live in FYDUIState, so Start restores them from it and
 * OnDisable saves it, and their setters also redraw buttons and sticks and run Update at once.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The protocol controller of a Realtek drone: the sticks, speed, fly commands and modes go out as
/// SYSAREN packets over the data link as the JieLi controllers send them (no trims, stick groups
/// or path drawing: those are JieLi only); photos and recordings come from the drone over HTTP.
/// </summary>
public class Realtek_SYSAREN_Controller : ProtocolController
{
    public Joystick leftJoystick;
    public Joystick rightJoystick;
    public GameObject recodingGroup;
    public string controlScene;
    public bool isDefaultVGA;
    public Text usedTimeText;
    public RealtekRTPlayControl rtPlayControl;
    public GameObject toastPrefab;
    /// <summary>
    /// FixedUpdate resets cost to zero rather than subtracting, so the real interval is a whole
    /// number of physics steps: with a 0.02 s step a packet goes every 0.04 s, with a 0.03 s step
    /// every 0.06 s.
    /// </summary>
    public float duration = 0.04f;
    /// <summary>
    /// Fraction of the full AIL/ELE swing for each speed step; 0.3 gives an offset of 38, so the
    /// stick spans roughly 89 to 167.
    /// </summary>
    public float[] speedValues = new float[] { 0.3f, 0.6f, 1 };
    /// <summary>
    /// Single bits of FLAG, 1 to 128, so every one fits the byte; TURN_OUT and TURN_OUT2 are always
    /// set and cleared together.
    /// </summary>
    private static int TAKE_OFF = 1;
    private static int LAND = TAKE_OFF << 1;
    private static int STOP = TAKE_OFF << 2;
    private static int TURN_OUT = TAKE_OFF << 3;
    private static int NO_HEAD = TAKE_OFF << 4;
    private static int RETURN_BACK = TAKE_OFF << 5;
    private static int TURN_OUT2 = TAKE_OFF << 6;
    private static int CORRECTION = TAKE_OFF << 7;
    private SYSAREN_Protocol protocol;
    private FYDUIState uiState;
    private float cost = 0;
    /// <summary>
    /// Armed by TurnOut and waiting for a direction; beingTurnOut holds while the flip bits are
    /// out.
    /// </summary>
    private bool readyToTurnOut = false;
    private bool beingTurnOut = false;
    private bool calibrating = false;
    private bool recording = false;
    private float recordStart;

    void Start()
    {
        // protocol and uiState must be set before the mode setters below, because each setter
        // calls Update, which writes to both.
        protocol = SYSAREN_Protocol.Instance;
        uiState = FYDUIState.Instance;
        recodingGroup.SetActive(false);
        dataClient.InitSocket();
        StaticHeightMode = uiState.staticHeightMode;
        GravityMode = uiState.gravityMode;
        NoHeadMode = uiState.noHeadMode;
        OneKeyReturn = uiState.oneKeyReturn;
        speedIndex = uiState.speedIndex;
    }

    void OnDisable()
    {
        // Null when the object is disabled before Start ran.
        if (uiState != null)
        {
            uiState.Save();
        }
    }

    private int speedIndex
    {
        get { return uiState.speedIndex; }
        set
        {
            uiState.speedIndex = value;
            // The label shows the step as a percentage, so 0.6 reads "60%".
            speedButton.GetComponentInChildren<Text>().text = Mathf.RoundToInt(speedValues[value] * 100) + "%";
        }
    }

    public void ShowToast(string text)
    {
        GameObject g = Instantiate(toastPrefab);
        g.GetComponentInChildren<Text>().text = text;
        g.GetComponent<Toast>().Show(1);
    }

    /// <summary>
    /// Opens the data link and the live view again, after the phone rejoined the drone's WiFi.
    /// </summary>
    public void ReConnectRealteck()
    {
        Debug.Log("Realtek reconnect");
        dataClient.InitSocket();
        rtPlayControl.StartRTPlay();
    }

    void Update()
    {
        if (GravityMode)
        {
            // The phone's tilt drives the right stick in place of touch.
            rightJoystick.InputVector = new Vector2(Input.acceleration.x, Input.acceleration.y);
        }
        // While a flip runs, AIL and ELE keep the extreme value it set.
        if (!beingTurnOut)
        {
            // At speed 1 the offset is 128 and the stick covers the whole byte range.
            int offset = (int)(128 * speedValues[speedIndex]);
            protocol.AIL = Axis(rightJoystick.Horizontal(), offset);
            protocol.ELE = Axis(rightJoystick.Vertical(), offset);
        }
        // Maps -1..1 onto 0..256; centre gives 128, and Min caps full up at 255.
        protocol.THR = (byte)Mathf.Min(255, (int)((leftJoystick.Vertical() + 1) / 2 * 256f));
        // Yaw always uses the full swing, whatever the speed step.
        protocol.RUDD = Axis(leftJoystick.Horizontal(), 128);
        // Armed, the first right-stick push past 0.75 picks the flip's direction.
        if (readyToTurnOut)
        {
            float h = rightJoystick.Horizontal(), v = rightJoystick.Vertical();
            if (Mathf.Abs(h) >= 0.75f)
            {
                // Full deflection in the picked direction; later frames skip the stick mapping
                // while beingTurnOut holds, so this value stays.
                protocol.AIL = (byte)(h > 0 ? 255 : 0);
                beingTurnOut = true;
            }
            else if (Mathf.Abs(v) >= 0.75f)
            {
                protocol.ELE = (byte)(v > 0 ? 255 : 0);
                beingTurnOut = true;
            }
            if (beingTurnOut)
            {
                readyToTurnOut = false;
                // Set in the same frame as the direction, so the next packet carries both;
                // StartTurnOut clears them 0.3 seconds later.
                protocol.FLAG |= (byte)(TURN_OUT | TURN_OUT2);
                StartCoroutine(StartTurnOut());
            }
        }
        // These bits follow the modes every frame, so unlike the one-shot commands they stay set
        // while the mode is on.
        SetFlag(NO_HEAD, NoHeadMode);
        SetFlag(RETURN_BACK, OneKeyReturn);
        // pause comes from the base class.
        dataClient.pause = pause;
    }

    // Stick -1..1 onto 128 - offset .. 128 + offset; off centre one further from 128, clamped.
    private static byte Axis(float value, int offset)
    {
        // Example: value 0.5 with offset 38 gives 0.75 * 76 + 90 = 147, which becomes 148; value
        // -1 with offset 128 gives 0, then -1, clamped to 0; value 1 gives 256, then 257, clamped
        // to 255.
        int x = (int)((value + 1) / 2 * (2 * offset) + (128 - offset));
        if (x < 128)
        {
            x--;
        }
        if (x > 128)
        {
            x++;
        }
        return (byte)Mathf.Clamp(x, 0, 255);
    }

    private void SetFlag(int flag, bool on)
    {
        if (on)
        {
            protocol.FLAG |= (byte)flag;
        }
        else
        {
            protocol.FLAG &= (byte)~flag;
        }
    }

    void FixedUpdate()
    {
        // About 25 packets a second, as space-separated hex text.
        cost += Time.fixedDeltaTime;
        if (cost >= duration)
        {
            cost = 0;
            if (RealtekRemoteDevice.GetInstance() != null)
            {
                // The packet's isON byte follows the pause state.
                protocol.isON = !pause;
                // data is rebuilt from the current fields on each read, so the checksum always
                // matches what is sent.
                dataClient.Send(BitConverter.ToString(protocol.data).Replace('-', ' '));
            }
        }
    }

    // A command bit held for one second, so that several packets carry it.
    IEnumerator AddFlag(int flag)
    {
        protocol.FLAG |= (byte)flag;
        yield return new WaitForSeconds(1);
        protocol.FLAG &= (byte)~flag;
        // Ending calibration lets the gyroscope button start another one.
        if (flag == CORRECTION)
        {
            calibrating = false;
            gyroscopeButton.GetComponent<Image>().sprite = closeGyroscopeSprite;
        }
    }

    IEnumerator StartTurnOut()
    {
        yield return new WaitForSeconds(0.3f);
        protocol.FLAG &= (byte)~(TURN_OUT | TURN_OUT2);
        beingTurnOut = false;
        turnOutButton.GetComponent<Image>().sprite = closeTurnOut;
    }

    // Disarms the flip when no direction was picked within 4 seconds.
    IEnumerator TurnOutReset()
    {
        yield return new WaitForSeconds(4f);
        // A flip that started has already cleared readyToTurnOut, so only a still-armed, unused
        // flip is disarmed here.
        if (readyToTurnOut)
        {
            readyToTurnOut = false;
            turnOutButton.GetComponent<Image>().sprite = closeTurnOut;
        }
    }

    // Take off, land and stop are sent only in altitude hold, as on JieLi.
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

    public override void Stop()
    {
        base.Stop();
        if (StaticHeightMode)
            StartCoroutine(AddFlag(STOP));
    }

    public override void TurnOut()
    {
        base.TurnOut();
        // Presses are ignored while a flip is under way.
        if (beingTurnOut) return;
        // A second press disarms.
        readyToTurnOut = !readyToTurnOut;
        turnOutButton.GetComponent<Image>().sprite = readyToTurnOut ? openTurnOut : closeTurnOut;
        if (readyToTurnOut)
        {
            StartCoroutine(TurnOutReset());
        }
    }

    public override void OnNoHeadButtonClick(Button button)
    {
        NoHeadMode = !NoHeadMode;
    }

    public override void OnReturnBackButtonClick(Button button)
    {
        OneKeyReturn = !OneKeyReturn;
    }

    public override void OnGyroscopeButtonClick(Button button)
    {
        // Presses during the one-second calibration are ignored.
        if (!calibrating)
        {
            calibrating = true;
            gyroscopeButton.GetComponent<Image>().sprite = openGyroscopeSprite;
            StartCoroutine(AddFlag(CORRECTION));
        }
    }

    public override void OnStaticHeightClick(Button button)
    {
        StaticHeightMode = !StaticHeightMode;
    }

    public override void OnGravityClick(Button button)
    {
        GravityMode = !GravityMode;
    }

    public override void OnSpeedButtonClick(Button button)
    {
        // Wraps round: with three values, index 2 goes back to 0.
        speedIndex = (speedIndex + 1) % speedValues.Length;
    }

    /// <summary>
    /// Saves the drone's full-size picture in the media folder; when that fails, the newest live
    /// frame.
    /// </summary>
    public override void OnPhotoClick(Button button)
    {
        base.OnPhotoClick(button);
        AudioManager.Instance.PlayerShutter();
        RealtekRemoteDevice device = RealtekRemoteDevice.GetInstance();
        device.TakePhoto((error, path) =>
        {
            if (error != null)
            {
                Debug.Log("Realtek photo: " + error + "; saving the live frame");
                byte[] frame = rtPlayControl.GetNewestFrame();
                if (frame == null)
                {
                    ShowToast("error：" + error);
                    return;
                }
                // Same name pattern as the drone's photos, so the file sorts with them in the
                // media folder.
                File.WriteAllBytes(Path.Combine(device.GetMediaPath(), DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".jpg"), frame);
            }
            // The success toast shows whether the drone's picture or the live frame was saved.
            ShowToast(I18n.Instance.s("takephotoSuccess"));
        });
    }

    /// <summary>
    /// Starts or stops the drone's recording; the stopped video is saved in the media folder.
    /// usedTimeText shows the elapsed time meanwhile.
    /// </summary>
    public override void OnRecordClick(Button button)
    {
        base.OnRecordClick(button);
        AudioManager.Instance.PlayTurn();
        if (!recording)
        {
            // The recording state changes only once the drone confirms the start.
            RealtekRemoteDevice.GetInstance().StartRecord((error, msg) =>
            {
                if (error != null)
                {
                    ShowToast("错误: " + error);
                    return;
                }
                recording = true;
                recordStart = Time.time;
                recodingGroup.SetActive(true);
                ShowToast(I18n.Instance.s("StartRecord"));
                StartCoroutine(RecordingCounter());
            });
        }
        else
        {
            // The local state ends before the drone answers, so RecordingCounter's loop stops and
            // the indicator hides even if the stop request fails.
            recording = false;
            recodingGroup.SetActive(false);
            RealtekRemoteDevice.GetInstance().StopRecord((error, path) =>
            {
                ShowToast(error != null ? "错误: " + error : I18n.Instance.s("StopRecord"));
                byte[] frame = rtPlayControl.GetNewestFrame();
                if (error == null && frame != null)
                {
                    // The newest live frame is the video's thumbnail in the preview folder.
                    string preview = Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(path), "preview")).FullName;
                    // The thumbnail keeps the video's full name, so "x.avi" gets "x.avi.jpg".
                    File.WriteAllBytes(Path.Combine(preview, Path.GetFileName(path) + ".jpg"), frame);
                }
            });
        }
    }

    IEnumerator RecordingCounter()
    {
        while (recording)
        {
            int seconds = (int)(Time.time - recordStart);
            // For example, 125 seconds reads "02:05".
            usedTimeText.text = string.Format("{0:00}:{1:00}", seconds / 60, seconds % 60);
            yield return new WaitForSeconds(0.5f);
        }
    }

    public override void OnControlWrapperHide(bool isHide)
    {
        base.OnControlWrapperHide(isHide);
        if (!isHide && StaticHeightMode)
        {
            // Showing the controls again in altitude hold re-centres the throttle with
            // spring-back.
            leftJoystick.bounceVertical = true;
            leftJoystick.InputVector = new Vector2(0, 0);
        }
    }

    private bool isControlHide
    {
        // A missing key reads as 0, so the controls count as shown.
        get { return PlayerPrefs.GetInt("hide_control") == 1; }
    }

    /// <summary>
    /// Altitude hold: take off, land and stop shown, the throttle centred with spring-back; off,
    /// the throttle rests at its bottom.
    /// </summary>
    private bool StaticHeightMode
    {
        get { return uiState.staticHeightMode; }
        set
        {
            uiState.staticHeightMode = value;
            landButton.gameObject.SetActive(value);
            takeOffButton.gameObject.SetActive(value);
            stopButton.gameObject.SetActive(value);
            staticHeightButton.GetComponent<Image>().sprite = value ? openStaticHeightSprite : closeStaticHeightSprite;
            if (!isControlHide)
            {
                leftJoystick.bounceVertical = value;
                // With altitude hold off, the throttle rests at -1, which maps to THR 0.
                leftJoystick.InputVector = new Vector2(0, value ? 0 : -1);
            }
            // Runs Update at once so the protocol fields reflect the new stick state without
            // waiting a frame.
            Update();
        }
    }

    /// <summary>
    /// Gravity mode: the right stick follows the phone's tilt and takes no touch.
    /// </summary>
    private bool GravityMode
    {
        get { return uiState.gravityMode; }
        set
        {
            uiState.gravityMode = value;
            gravityButton.GetComponent<Image>().sprite = value ? openGravitySprite : closeGravitySprite;
            if (!isControlHide)
            {
                // In gravity mode touch is disabled; turning it off re-centres the stick.
                rightJoystick.touchable = !value;
                if (!value)
                {
                    rightJoystick.InputVector = new Vector2(0, 0);
                }
            }
            Update();
        }
    }

    private bool NoHeadMode
    {
        get { return uiState.noHeadMode; }
        set
        {
            uiState.noHeadMode = value;
            noHeadButton.GetComponent<Image>().sprite = value ? openNoHeadSprite : closeNoHeadSprite;
        }
    }

    private bool OneKeyReturn
    {
        get { return uiState.oneKeyReturn; }
        set
        {
            uiState.oneKeyReturn = value;
            // The mode is stored even when no return button is assigned.
            if (returnButton == null) return;
            returnButton.GetComponent<Image>().sprite = value ? openOneKeyReturnSprite : closeOneKeyReturnSprite;
        }
    }
}
