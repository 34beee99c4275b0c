// The control scenes (Control and VALLATROControl): one of the five control screens, chosen by
// Scenes.ControlScreen, with its fields filled and its JieLi and Realtek prefabs.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

public static partial class Scenes
{
    /// <summary>
    /// Each pair is a button name and the name of a public parameterless method on the screen;
    /// Control makes the button only when the screen type declares that method, so screens without,
    /// say, OpenSimulatorScene get no SimulatorButton.
    /// </summary>
    static readonly string[][] ScreenButtons =
    {
        new[] { "BackButton", "OnBack" },
        new[] { "MediaButton", "OpenMediaBrowserScene" },
        new[] { "SettingButton", "OpenSetting" },
        new[] { "SimulatorButton", "OpenSimulatorScene" },
        new[] { "HideLeftSideButton", "OnHideLeftSideTouch" },
        new[] { "ShowLeftSideButton", "OnShowLeftSideTouch" },
    };

    static void Control()
    {
        // ControlScreen holds a class name, and the ", Assembly-CSharp" suffix tells Type.GetType
        // which assembly to search for it.
        Type screenType = Type.GetType(ControlScreen + ", Assembly-CSharp");
        Transform canvas = Canvas();
        GameObject root = UI(ControlScreen, canvas, 1280, 720);
        root.AddComponent<NativeHelper>();
        // The screen is added by its runtime type, so every field below is reached by reflection,
        // through Set or GetField.
        Component screen = root.AddComponent(screenType);
        // Set skips any field the chosen screen does not declare, so each of these values reaches
        // only the screens that have that field.
        Set(screen, "controlScene", EngineHost.ActiveScene);
        Set(screen, "background", UI("background", canvas, 1280, 720).transform);
        Set(screen, "realtekWifiName", "ipcam");
        // Fill runs after the Sets, so it only makes objects for fields still empty; the fields
        // set above keep their values, and the fields read below (littleDrone, uiLineRenderer, the
        // stick groups) are the objects Fill has just made.
        Fill(screen, canvas);
        ((Image)screenType.GetField("littleDrone").GetValue(screen)).gameObject.AddComponent<MoveOnPath>();
        // The little drone flies the path drawn on the drawing area.
        ((UILineRenderer)screenType.GetField("uiLineRenderer").GetValue(screen)).moveOnPath
            = ((Image)screenType.GetField("littleDrone").GetValue(screen)).GetComponent<MoveOnPath>();
        // The stick groups hold the sticks; drawing mode hides the direction group (CanvasGroup).
        GameObject dirGroup = (GameObject)screenType.GetField("dirJoystickGroup").GetValue(screen);
        dirGroup.AddComponent<CanvasGroup>();
        ((Joystick)screenType.GetField("rightJoystick").GetValue(screen)).transform.SetParent(dirGroup.transform, false);
        ((Joystick)screenType.GetField("leftJoystick").GetValue(screen)).transform.SetParent(((GameObject)screenType.GetField("gasJoystickGroup").GetValue(screen)).transform, false);
        // recodingGroup gets a RecordGroup and a RecordTime label that starts at "00:00".
        GameObject recording = (GameObject)screenType.GetField("recodingGroup").GetValue(screen);
        recording.AddComponent<RecordGroup>();
        Label("RecordTime", recording.transform, "00:00");
        // Fields ending in Obj are skipped by Fill, so all six prefab fields are set here by hand.
        Set(screen, "jieLiDeviceObj", DevicePrefab<JLRemoteDevice>("JLRemoteDevice"));
        Set(screen, "realtekDeviceObj", DevicePrefab<RealtekRemoteDevice>("RealtekRemoteDevice"));
        Set(screen, "jieLiRTViewObj", ViewPrefab<JLRTPlayControl>("JLRTView"));
        Set(screen, "realtekRTViewObj", ViewPrefab<RealtekRTPlayControl>("RealtekRTView"));
        // The JieLi protocol controller follows the screen: DortatraControlController takes
        // Sydelia, QuadeTorControlController takes Helicopter, jhControlController takes jh, and
        // any other screen, "ControlController" for example, takes JL_SYSAREN_Controller.
        Type jieLiController = ControlScreen == "DortatraControlController" ? typeof(Sydelia_SYSAREN_Controller)
            : ControlScreen == "QuadeTorControlController" ? typeof(Helicopter_SYSAREN_Controller)
            : ControlScreen == "jhControlController" ? typeof(jh_SYSAREN_Controller) : typeof(JL_SYSAREN_Controller);
        Set(screen, "jieLiProtocolObj", ControllerPrefab(jieLiController));
        Set(screen, "realtekprotocolObj", ControllerPrefab(typeof(Realtek_SYSAREN_Controller)));

        Wire(screen, "showHideButton", "OnHideControlButtonClick");
        Wire(screen, "CloduButton", "OnCloudButtonTouch");
        foreach (string[] b in ScreenButtons)
        {
            // Type.EmptyTypes limits the lookup to an overload that takes no arguments.
            MethodInfo m = screenType.GetMethod(b[1], Type.EmptyTypes);
            if (m != null)
            {
                // m is declared inside the loop body, so each lambda invokes its own method rather
                // than the last one found.
                Button(b[0], canvas, () => m.Invoke(screen, null));
            }
        }
        if (screen is jhControlController jh)
        {
            // The screen joins the check boxes itself (OnEnable); the scene joins their buttons
            // and the screen's own buttons, and keeps the boxes in the closed settings view.
            foreach (checkBox box in new[] { jh.box1, jh.box2, jh.box3, jh.box4 })
            {
                // With worldPositionStays false, each box keeps its local layout under setView.
                box.transform.SetParent(jh.setView.transform, false);
                box.leftBtn.onClick.AddPersistentListener(box.OnLeftTouch);
                box.rightBtn.onClick.AddPersistentListener(box.OnRightTouch);
                box.leftText.text = "On";
                box.rightText.text = "Off";
            }
            Button("SetViewBackground", jh.setView.transform, jh.OnSetViewBackgroundTouch);
            // setView is hidden only after its background button is in place, so the settings view
            // starts closed.
            jh.setView.gameObject.SetActive(false);
            jh.setBtn.onClick.AddPersistentListener(jh.OnSetButtonTouch);
            jh.leftBtn.onClick.AddPersistentListener(jh.OnShowLeftSideTouch);
            jh.rightBtn.onClick.AddPersistentListener(jh.OnShowLeftSideTouch);
            jh.voiceButton.onClick.AddPersistentListener(jh.OnVoiceStartTouch);
            jh.voiceStopButton.onClick.AddPersistentListener(jh.OnVoiceStopTouch);
            jh.vrButton.onClick.AddPersistentListener(jh.OnVRButtonTouch);
            jh.VRCloseButton.onClick.AddPersistentListener(jh.OnVRCloseTouch);
            // These four buttons start hidden; only their counterparts (rightBtn stays hidden
            // beside leftBtn, voiceButton, vrButton) show at first.
            foreach (Button hidden in new[] { jh.leftBtn, jh.rightBtn, jh.voiceStopButton, jh.VRCloseButton })
            {
                hidden.gameObject.SetActive(false);
            }
            jh.showHideButton.GetComponentInChildren<Text>().text = "On";
        }
        // The is test also matches subclasses of ControlController, so those screens get a
        // CustomizationController too.
        if (screen is ControlController)
        {
            root.AddComponent<CustomizationController>();
        }
    }

    /// <summary>
    /// GetField(string) finds public fields only; a missing field is ignored, while a value of the
    /// wrong type makes SetValue throw ArgumentException.
    /// </summary>
    static void Set(Component c, string field, object value)
    {
        FieldInfo f = c.GetType().GetField(field);
        if (f != null)
        {
            f.SetValue(c, value);
        }
    }

    /// <summary>
    /// The button is joined only when the field and the parameterless method both exist; the
    /// field's value must be a Button for the cast to hold.
    /// </summary>
    static void Wire(Component c, string buttonField, string method)
    {
        FieldInfo f = c.GetType().GetField(buttonField);
        MethodInfo m = c.GetType().GetMethod(method, Type.EmptyTypes);
        if (f != null && m != null)
        {
            ((Button)f.GetValue(c)).onClick.AddPersistentListener(() => m.Invoke(c, null));
        }
    }

    /// <summary>
    /// The device prefab carries only its T component, with no fields filled.
    /// </summary>
    static GameObject DevicePrefab<T>(string name) where T : Component
    {
        GameObject prefab = EngineHost.CreatePrefab(name);
        prefab.AddComponent<T>();
        return prefab;
    }

    /// <summary>
    /// With spritesOnly true, Fill gives T's empty Sprite fields a sprite and makes no child
    /// objects.
    /// </summary>
    static GameObject ViewPrefab<T>(string name) where T : Component
    {
        GameObject prefab = EngineHost.CreatePrefab(name);
        prefab.AddComponent<RawImage>();
        Fill(prefab.AddComponent<T>(), prefab.transform, true);
        return prefab;
    }

    static GameObject ControllerPrefab(Type type)
    {
        // The prefab is named after the controller's class, for example
        // "Realtek_SYSAREN_Controller".
        GameObject prefab = EngineHost.CreatePrefab(type.Name);
        prefab.AddComponent<NativeHelper>();
        Component controller = prefab.AddComponent(type);
        Fill(controller, prefab.transform, true);
        Set(controller, "toastPrefab", ToastPrefab());
        // The control scene a lost link reloads, for the screens that do not pass theirs.
        Set(controller, "controlScene", EngineHost.ActiveScene);
        // The two stick positions mirror each other across the centre: x is -440 and 440, both at
        // y -160.
        Set(controller, "leftJoystickPostion", new Vector2(-440, -160));
        Set(controller, "rightJoystickPostion", new Vector3(440, -160, 0));
        return prefab;
    }
}
