/*
 * Chooses between two drone hardware stacks by the current Wi-Fi SSID and drives the control
 * screen for the chosen one. DetectHardware records the choice in App.hardware. SwitchHardware
 * removes the other stack, creates the device object, protocol controller and live view for this
 * one, and gives them this screen's UI references. Connect then opens the link. OnEnable runs
 * these three in that order, and focus returns and network changes run them again. Every button
 * listener forwards to protocolController, and the "hide_control" preference decides whether
 * controls are shown or faded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using JL;
using UnityEngine.SceneManagement;

public class KDControlController : MonoBehaviour
{
	public string controlScene = "Control";
	public RectTransform imgsRect;

	/// <summary>
	/// Backing field for remoteDevice; filled on first access while it is null.
	/// </summary>
	private JLRemoteDevice _remoteDevice;
	private NativeHelper nativeHelper;
	public CanvasGroup controlWrapper;
	public GameObject wifiWarnnigDialog;

	/// <summary>
	/// Checked in Connect before the warning dialog is hidden.
	/// </summary>
	private bool wifiDialogShown = false;


	public Button showHideButton;
	public Sprite showSprite;
	public Sprite hideSprite;

	public CanvasGroup topBarGroup;
	public CanvasGroup borderGroup;

	/// <summary>
	/// Holds the last ScheduleHideViews run so that OnTouchedMain can cancel a pending fade.
	/// </summary>
	public Coroutine hideCoroutine;

	/// <summary>
	/// Copied into whichever protocol controller SwitchHardware creates.
	/// </summary>
	public bool isDefaultVGA = true;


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

	public Text delayText;

	/// <summary>
	/// Passed only to the JieLi controller.
	/// </summary>
	public byte HEAD = 0x66;
	public byte END = 0x99;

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

	/// <summary>
	/// Each access retries GetInstance until it returns a non-null device, then keeps that
	/// reference.
	/// </summary>
	private JLRemoteDevice remoteDevice {
		get {
			if(_remoteDevice == null){
				_remoteDevice = JLRemoteDevice.GetInstance();
			}
            return _remoteDevice;
		}
	}

	public Text unityFPSText;
	/// <summary>
	/// Frame counter and last-reset time for the Unity FPS label; Update uses them only in debug
	/// view.
	/// </summary>
	public int frames = 0;
	public float times = 0;

	public CustomDataClient dataClient;

	/// <summary>
	/// The active controller for the detected hardware; it is null until SwitchHardware runs, so
	/// every listener tests it first.
	/// </summary>
	private ProtocolController protocolController;
	public string MediaScene = "MediaBrowser";

	public Text consoleText;

	public NotificationCenter.Observer observer;

	public bool isShowMore = false;
	public bool isDefaultHide = false;
	/// <summary>
	/// When set, isOpen1080 may also be forced true by a 1080 SSID in SwitchHardware.
	/// </summary>
	public bool isDefaultLowSpeed = false;
	public bool isOpen1080 = false;
	public bool isStaticHeight = false;

	/// <summary>
	/// When true, the JieLi live view is stretched vertically by 1.33125.
	/// </summary>
	private bool isIphoneX = false;

	public Seekbar CloudSeekbar;

	public GameObject CenterGroup;

	public Button CloduButton;

	/// <summary>
	/// Hides both FPS labels outside debug view, matching Update, which counts frames only in debug
	/// view.
	/// </summary>
	void Awake () {
		if(!App.showDebugView) {
            unityFPSText.gameObject.SetActive(false);
            fpsText.gameObject.SetActive(false);
	    }
	}

    // Use this for initialization
    void Start () {
        // Keeps the screen awake while the drone is being flown.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Umeng.GA.StartLevel("控制界面");
    }

	/// <summary>
	/// The hide preference is written before SwitchHardware because SwitchHardware reads
	/// "hide_control" to set the controller's pause flag. The listeners capture the local type from
	/// this call.
	/// </summary>
	void OnEnable () {
		Debug.Log("iphonex111" + imgsRect.rect.size.x + "s" + imgsRect.rect.size.y);
		// The payload is cast to string, so only string messages can be appended; each one becomes
		// a new console line.
		NotificationCenter.Instance.AddObserver("Message", new NotificationCenter.Observer((evetName, data) => {
			consoleText.text = consoleText.text + (string)data + "\n";
		}));

		nativeHelper = GetComponent<NativeHelper>();
		nativeHelper.onNetWorkStateChanged.AddListener(OnNetworkStateChanged);

		HideWifiWarnningDialog();

		// When isDefaultHide is set, a saved "show" choice is overwritten each time the component
		// is enabled.
		if(isDefaultHide){
			PlayerPrefs.SetInt("hide_control", 1);
		}

		// SwitchHardware runs before Connect so that the device prefab and controller exist when
		// Connect uses them.
		HardwardType type = DetectHardware();
		SwitchHardware(type);
		Connect(type);

		// GetInt returns 0 for a missing key, so on first run the controls are shown.
		int hide = PlayerPrefs.GetInt("hide_control");
		Debug.Log("hide = " + hide);
		if(hide == 1){
			controlWrapper.alpha = 0;
			controlWrapper.gameObject.SetActive(false);
			showHideButton.GetComponentInChildren<Text>().text = "Off";
			// In hide mode the top bar and border fade five seconds later.
			hideCoroutine = StartCoroutine(ScheduleHideViews());
		}else{
			controlWrapper.alpha = 1;
			controlWrapper.gameObject.SetActive(true);
			showHideButton.GetComponentInChildren<Text>().text = "On";
		}

		moreMenuGroup.SetActive(isShowMore);

		// On Realtek, the controls and top bar are made transparent and restored 0.05 s later by
		// TakePhotoSuc. type is the value detected in this OnEnable, not one from later switches.
		photoButton.onClick.AddListener(() => {
			if(protocolController != null){
				if(type == HardwardType.Realtek){
					controlWrapper.alpha = 0;
					topBarGroup.alpha = 0;
					Invoke("TakePhotoSuc", 0.05f);
				}
				protocolController.OnPhotoClick(photoButton);
			}
		});

		recordButton.onClick.AddListener(() => {
			if(protocolController != null){
				protocolController.OnRecordClick(recordButton);
			}
		});

		takeOffButton.onClick.AddListener(() => {
			if(protocolController != null){
				protocolController.TakeOff();
			}
		});

		landButton.onClick.AddListener(() => {
			if(protocolController != null){
				protocolController.Land();
			}
		});

		turnOutButton.onClick.AddListener(() => {
			if(protocolController != null){
				protocolController.TurnOut();
			}
		});

		stopButton.onClick.AddListener(() => {
			if(protocolController != null){
				protocolController.Stop();
			}
		});

		staticHeightButton.onClick.AddListener(() => {
			if(protocolController != null){
				protocolController.OnStaticHeightClick(staticHeightButton);
			}
		});

		gravityButton.onClick.AddListener(() => {
			if(protocolController != null){
				protocolController.OnGravityClick(gravityButton);
			}
		});

		// The more menu and the ELE seekbar are shown in turn, never together.
		moreButton.onClick.AddListener(() => {
			if(moreMenuGroup.activeSelf){
				moreMenuGroup.SetActive(false);
				ELESeekbar.gameObject.SetActive(true);
			}else{
				moreMenuGroup.SetActive(true);
				ELESeekbar.gameObject.SetActive(false);
			}
		});

		revButton.onClick.AddListener(() => {
			if(protocolController != null){
				protocolController.OnRevButtonClick(revButton);
			}
		});

		vrButton.onClick.AddListener(() => {
			if(protocolController != null){
				protocolController.OnVRButtonClick(vrButton);
			}
		});

		noHeadButton.onClick.AddListener(() => {
			if(protocolController != null){
				protocolController.OnNoHeadButtonClick(noHeadButton);
			}
		});

		gyroscopeButton.onClick.AddListener(() => {
			if(protocolController != null){
				protocolController.OnGyroscopeButtonClick(gyroscopeButton);
			}
		});

		speedButton.onClick.AddListener(() => {
			if(protocolController != null){
				protocolController.OnSpeedButtonClick(speedButton);
			}
		});

		sizeModeButton.onClick.AddListener(() => {
			if(protocolController != null){
				protocolController.OnSizeModeButtonClick(sizeModeButton);
			}
		});

		drawingButton.onClick.AddListener(() => {
			if(protocolController != null){
				protocolController.OnDrawingModeButtonClick(drawingButton);
			}
		});

		voiceButton.onClick.AddListener(() => {
			if(protocolController != null){
				protocolController.OnVoiceButtonClick(voiceButton);
			}
		});

		// returnButton is optional, so it is wired only when assigned.
		if(returnButton){
			returnButton.onClick.AddListener(() => {
				if(protocolController != null){
					protocolController.OnReturnBackButtonClick(returnButton);
				}
			});
		}
	}

    void OnDisable()
    {
		NotificationCenter.Instance.RemoveObserver("Message");
        // Removes every listener on the helper's event, not only OnNetworkStateChanged.
        GetComponent<NativeHelper>().onNetWorkStateChanged.RemoveAllListeners();
		// OnEnable adds the buttons' listeners again.
		foreach(Button button in new Button[] { photoButton, recordButton, takeOffButton, landButton, turnOutButton,
			stopButton, staticHeightButton, gravityButton, moreButton, revButton, vrButton, noHeadButton, gyroscopeButton,
			speedButton, sizeModeButton, drawingButton, voiceButton, returnButton }){
			if(button){
				button.onClick.RemoveAllListeners();
			}
		}
    }

	/// <summary>
	/// On regaining focus, detection runs again because the Wi-Fi network may have changed in the
	/// background. App.hardware, set by DetectHardware, is what gets switched to.
	/// </summary>
	void OnApplicationFocus(bool focus) {
		Debug.Log("OnApplicationFocus " + focus);
		if(focus){
			DetectHardware();
			if(App.hardware != HardwardType.None){
				SwitchHardware(App.hardware);
                Connect(App.hardware);
			}
		}
	}

	void Update () {
		if(App.showDebugView) {
			frames++;
			// Once per second of level time the frame count is shown as FPS; for example, 58
			// frames counted by 1.02 s show "Unity FPS: 58", and counting restarts.
			if(Time.timeSinceLevelLoad - times >= 1){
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
	/// The JieLi test runs first, so an SSID matching both chips counts as JieLi. preWifiName is
	/// updated only for a recognised SSID, and App.currentWifiName for every call.
	/// </summary>
	HardwardType DetectHardware(){
		App.currentWifiName = nativeHelper.GetWifiSSID();
		string ssid = nativeHelper.GetWifiSSID();
		Debug.Log("wifi name: " + ssid);
		if(isJLWifi(ssid)) {
			Debug.Log("杰理的wifi");
			App.hardware = HardwardType.JieLi;
			App.preWifiName = nativeHelper.GetWifiSSID();
		}else if(App.isRealtekWifi(ssid)) {
			Debug.Log("Realtek的wifi");
			App.hardware = HardwardType.Realtek;
			App.preWifiName = nativeHelper.GetWifiSSID();
		}else {
            Debug.Log("未知wifi ");
			if(App.hardware == HardwardType.JieLi){
				remoteDevice.isConnected = false;
			}
			// An SSID that matches neither chip still falls back to JieLi, so this method never
			// returns None. If the previous type was already JieLi, the device is marked
			// disconnected first so that Connect builds a new client for the new network.
			App.hardware = HardwardType.JieLi;
		}

		return App.hardware;
	}

	/// <summary>
	/// Removes the other chip's device singleton, creates this chip's device if missing, and builds
	/// a controller and live view only when none of the right kind exists. The shared UI wiring at
	/// the end runs on every call.
	/// </summary>
	void SwitchHardware(HardwardType type){
		if(type == HardwardType.JieLi) {
			if(RealtekRemoteDevice.GetInstance() != null){
				RealtekRemoteDevice.GetInstance().Destroy();
			}
			if(JLRemoteDevice.GetInstance() == null){
				GameObject.Instantiate(jieLiDeviceObj);
			}

			// The controller and live view are created only while protocolController is null. A
			// later call with a different type destroys the other device with its controller and
			// live view.
			if(protocolController is Realtek_SYSAREN_Controller){
				Destroy(((Realtek_SYSAREN_Controller)protocolController).rtPlayControl.gameObject);
				Destroy(protocolController.gameObject);
				protocolController = null;
			}
			if(protocolController == null){
				GameObject controllerObj = GameObject.Instantiate(jieLiProtocolObj);
				JL_SYSAREN_Controller controller = controllerObj.GetComponent<JL_SYSAREN_Controller>();
				controller.leftJoystick = leftJoystick;
				controller.rightJoystick = rightJoystick;
				controller.recodingGroup = recodingGroup;
				controller.controlScene = controlScene;
				controller.isDefaultVGA = isDefaultVGA;

				// Once a 1080 SSID sets isOpen1080, it stays true for this component's lifetime
				// and is passed to both the controller and JLBridge.
				if(App.isJL1080Wifi(nativeHelper.GetWifiSSID())){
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

				//jielirtview
				GameObject rtViewObj = GameObject.Instantiate(jieLiRTViewObj);
				rtViewObj.transform.SetParent(background);
				RectTransform rtViewObjRect = rtViewObj.GetComponent<RectTransform>();
				// Zero offsets make the view's edges coincide with its anchors inside background.
				rtViewObjRect.offsetMin = new Vector2(0, 0);
				rtViewObjRect.offsetMax = new Vector2(0, 0);
				rtViewObjRect.localScale = new Vector3(1, 1, 1);
				Debug.Log("iphonex111 scale");
                if(isIphoneX){
					rtViewObjRect.localScale = new Vector3(1.0f, 1.33125f, 1.0f);
				}
				controller.rtPlayControl = rtViewObj.GetComponent<JLRTPlayControl>();
				controller.rtPlayControl.fpsText = fpsText;

				// The JieLi stack shows no used-time or delay readouts, while the Realtek branch
				// gives those labels to its controller.
				usedTimeText.gameObject.SetActive(false);
				delayText.gameObject.SetActive(false);

				// The controller starts paused when controls are hidden.
				int hide = PlayerPrefs.GetInt("hide_control");
				if(hide == 1){
					controller.pause = true;
				}else{
					controller.pause = false;
				}
			}

		}else if(type == HardwardType.Realtek) {
			if(JLRemoteDevice.GetInstance() != null){
				JLRemoteDevice.GetInstance().Destroy();
			}
			if(RealtekRemoteDevice.GetInstance() == null){
				GameObject.Instantiate(realtekDeviceObj);
			}
			if(protocolController is JL_SYSAREN_Controller){
				Destroy(((JL_SYSAREN_Controller)protocolController).rtPlayControl.gameObject);
				Destroy(protocolController.gameObject);
				protocolController = null;
			}

			if(protocolController == null){
				GameObject controllerObj = GameObject.Instantiate(realtekprotocolObj);
				Realtek_SYSAREN_Controller controller = controllerObj.GetComponent<Realtek_SYSAREN_Controller>();
				controller.leftJoystick = leftJoystick;
				controller.rightJoystick = rightJoystick;
				controller.recodingGroup = recodingGroup;
				controller.controlScene = controlScene;
				controller.isDefaultVGA = isDefaultVGA;
				// Only the Realtek controller gets usedTimeText and, through its live view,
				// delayText.
				controller.usedTimeText = usedTimeText;
				protocolController = controller;

				//realtekrtview
				GameObject rtViewObj = GameObject.Instantiate(realtekRTViewObj);
				rtViewObj.transform.SetParent(background);
				RectTransform rtViewObjRect = rtViewObj.GetComponent<RectTransform>();
				rtViewObjRect.offsetMin = new Vector2(0, 0);
				rtViewObjRect.offsetMax = new Vector2(0, 0);
				rtViewObjRect.localScale = new Vector3(1, 1, 1);
				controller.rtPlayControl = rtViewObj.GetComponent<RealtekRTPlayControl>();
				controller.rtPlayControl.fpsText = fpsText;
				controller.rtPlayControl.delayText = delayText;
			}
		}
		// Runs on every switch, so an existing controller is given the current UI references
		// again.
		if(protocolController != null){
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
	/// JieLi builds a client only when the device is not connected, so repeated calls add no second
	/// client. Realtek sets the device time and logs any error returned in the callback.
	/// </summary>
	void Connect(HardwardType type) {
		if(type == HardwardType.JieLi){
			if(!remoteDevice.isConnected){
				remoteDevice.CreateClient();

				if(wifiDialogShown){
					HideWifiWarnningDialog();
				}
			}

		}else if(type == HardwardType.Realtek) {
			if(wifiDialogShown){
				HideWifiWarnningDialog();
			}
			if(RealtekRemoteDevice.GetInstance() != null){
				RealtekRemoteDevice.GetInstance().SetTime((error, msg) => {
					if(!string.IsNullOrEmpty(error)){
						Debug.LogError(error);
						return;
					}
					Debug.Log("设置时间:" + msg);
				});
			}
		}
	}

	public void ShowWifiWarnningDialog() {
	}

	public void HideWifiWarnningDialog() {
	}

	/// <summary>
	/// Must run only while a Realtek controller is active; otherwise the as-cast gives null and the
	/// toast call throws. The controller is asked to reconnect 15 seconds after the toast.
	/// </summary>
	public IEnumerator ReConnectRealteck()
	{
		Realtek_SYSAREN_Controller realtekController = protocolController as Realtek_SYSAREN_Controller;
		realtekController.ShowToast("链接上WiFi！");
		yield return new WaitForSeconds(15);
		realtekController.ReConnectRealteck();
	}

	/// <summary>
	/// Called by NativeHelper when the network changes; the SSID read here is only logged, and
	/// detection reads it again.
	/// </summary>
	public void OnNetworkStateChanged () {
		string ssid = GetComponent<NativeHelper>().GetWifiSSID();
		Debug.Log("当前SSID " + ssid);

		HardwardType type = DetectHardware();
		if(type == HardwardType.None) {
		}else if (type == HardwardType.JieLi) {
			SwitchHardware(type);
			Connect(type);
		}else if(type == HardwardType.Realtek) {
			// The Realtek branch builds the Realtek stack but does not run Connect. It reconnects
			// the controller after the delay.
			SwitchHardware(type);
			StartCoroutine(ReConnectRealteck());
		}
	}

	/// <summary>
	/// Opens the media browser through LoadManager.
	/// </summary>
	public void OpenMediaBrowserScene () {
		LoadManager.Instance.LoadSceneSync(MediaScene);
	}

	public void OnBack () {
		LoadManager.Instance.Back(false);
	}

	public void OpenSimulatorScene () {
		LoadManager.Instance.LoadScene("Simulator");
	}

	/// <summary>
	/// Picks the settings scene matching the detected hardware; any other value uses the JieLi
	/// scene.
	/// </summary>
	public void OpenSetting () {
		if(App.hardware == HardwardType.JieLi){
			Application.LoadLevel("Settings");
		}else if(App.hardware == HardwardType.Realtek){
			Application.LoadLevel("RealtekSettings");
		}else{
			Application.LoadLevel("Settings");
		}
	}

	/// <summary>
	/// Flips the "hide_control" preference and applies it. Hiding deactivates the wrapper and
	/// schedules the top bar fade; showing restores the wrapper. The controller is then told the
	/// new state.
	/// </summary>
	public void OnHideControlButtonClick() {
		int hide = PlayerPrefs.GetInt("hide_control");
		if(hide == 1){
			PlayerPrefs.SetInt("hide_control", 0);
			controlWrapper.alpha = 1;
			controlWrapper.gameObject.SetActive(true);
			showHideButton.GetComponentInChildren<Text>().text = "On";

			if(protocolController is JL_SYSAREN_Controller){
				protocolController.pause = false;
			}else if(protocolController is Realtek_SYSAREN_Controller) {
				protocolController.pause = false;
			}
        }else{
			PlayerPrefs.SetInt("hide_control", 1);
			controlWrapper.gameObject.SetActive(false);
			hideCoroutine = StartCoroutine(ScheduleHideViews());
            showHideButton.GetComponentInChildren<Text>().text = "Off";


			if(protocolController is JL_SYSAREN_Controller){
				protocolController.pause = true;
			}else if(protocolController is Realtek_SYSAREN_Controller) {
				protocolController.pause = false;
			}
		}
		if(protocolController != null){
			protocolController.OnControlWrapperHide(PlayerPrefs.GetInt("hide_control") == 1);
		}
	}

	/// <summary>
	/// Acts only in hide mode, when the wrapper is inactive. Top bar buttons are disabled so that
	/// transparent buttons cannot be tapped.
	/// </summary>
	public void HideViews() {
			if(!controlWrapper.gameObject.activeSelf){
				topBarGroup.alpha = 0.0f;
				borderGroup.alpha = 0.0f;

				Button[] buttons = topBarGroup.GetComponentsInChildren<Button>();
				foreach(var btn in buttons){
					btn.interactable = false;
				}
			}
	}

	/// <summary>
	/// Also only in hide mode. Each top bar button is re-enabled except showHideButton in VR mode,
	/// which stays disabled.
	/// </summary>
	public void ShowViews() {
			if(!controlWrapper.gameObject.activeSelf){
				topBarGroup.alpha = 1.0f;
				borderGroup.alpha = 1.0f;

				Button[] buttons = topBarGroup.GetComponentsInChildren<Button>();
				foreach(var btn in buttons){
					if(btn == showHideButton && protocolController != null && protocolController.vrMode){//隐藏控制按钮VR模式下不能点击
						btn.interactable = false;
					}else{
						btn.interactable = true;
					}
				}
			}
	}

	/// <summary>
	/// Started by OnEnable and OnHideControlButtonClick; the five-second delay gives the user time
	/// before the bars fade.
	/// </summary>
	public IEnumerator ScheduleHideViews() {
		yield return new WaitForSeconds(5);
		HideViews();
	}

	/// <summary>
	/// Called by name through Invoke, so renaming this method stops the photo-time restore.
	/// </summary>
	public void TakePhotoSuc() {
		controlWrapper.alpha = 1;
		topBarGroup.alpha = 1;
	}

	/// <summary>
	/// Stops any pending fade so that it cannot hide views the user just brought back, then toggles
	/// by the top bar's current alpha.
	/// </summary>
	public void OnTouchedMain() {
		Debug.Log("OnTouchedMain");
		if(hideCoroutine != null){
			StopCoroutine(hideCoroutine);
		}
		if(topBarGroup.alpha == 0.0f){
			ShowViews();
		}else{
			HideViews();
		}
	}

	/// <summary>
	/// The centre group and the cloud seekbar are shown in turn, never together.
	/// </summary>
	public void OnCloudButtonTouch(){
   	 if(CenterGroup.gameObject.activeSelf) {
			CenterGroup.gameObject.SetActive(false);
			 CloudSeekbar.gameObject.SetActive(true);
	    }else{
         CenterGroup.gameObject.SetActive(true);
			 CloudSeekbar.gameObject.SetActive(false);
		 }
	}
}
