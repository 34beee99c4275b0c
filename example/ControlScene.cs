// The control scenes (Control and VALLATROControl): one of the five control screens, chosen by
// Scenes.ControlScreen, with its fields filled and its JieLi and Realtek prefabs.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

public static partial class Scenes
{
    static readonly string[][] ScreenButtons =
    {
        new[] { "BackButton", "OnBack" },
        new[] { "MediaButton", "OpenMediaBrowserScene" },
        new[] { "SettingButton", "OpenSetting" },
        new[] { "SimulatorButton", "OpenSimulatorScene" },
        new[] { "SetButton", "OnSetButtonTouch" },
        new[] { "HideLeftSideButton", "OnHideLeftSideTouch" },
        new[] { "ShowLeftSideButton", "OnShowLeftSideTouch" },
        new[] { "VoiceStopButton", "OnVoiceStopTouch" },
        new[] { "VoiceStartButton", "OnVoiceStartTouch" },
        new[] { "VRCloseButton", "OnVRCloseTouch" },
    };

    static void Control()
    {
        Type screenType = Type.GetType(ControlScreen + ", Assembly-CSharp");
        Transform canvas = Canvas();
        GameObject root = UI(ControlScreen, canvas, 1280, 720);
        root.AddComponent<NativeHelper>();
        Component screen = root.AddComponent(screenType);
        Set(screen, "controlScene", EngineHost.ActiveScene);
        Set(screen, "background", UI("background", canvas, 1280, 720).transform);
        Set(screen, "realtekWifiName", "ipcam");
        Fill(screen, canvas);
        Set(screen, "jieLiDeviceObj", DevicePrefab<JLRemoteDevice>("JLRemoteDevice"));
        Set(screen, "realtekDeviceObj", DevicePrefab<RealtekRemoteDevice>("RealtekRemoteDevice"));
        Set(screen, "jieLiRTViewObj", ViewPrefab<JLRTPlayControl>("JLRTView"));
        Set(screen, "realtekRTViewObj", ViewPrefab<RealtekRTPlayControl>("RealtekRTView"));
        Type jieLiController = ControlScreen == "DortatraControlController" ? typeof(Sydelia_SYSAREN_Controller)
            : ControlScreen == "QuadeTorControlController" ? typeof(Helicopter_SYSAREN_Controller)
            : ControlScreen == "jhControlController" ? typeof(jh_SYSAREN_Controller) : typeof(JL_SYSAREN_Controller);
        Set(screen, "jieLiProtocolObj", ControllerPrefab(jieLiController));
        Set(screen, "realtekprotocolObj", ControllerPrefab(typeof(Realtek_SYSAREN_Controller)));

        Wire(screen, "showHideButton", "OnHideControlButtonClick");
        Wire(screen, "CloduButton", "OnCloudButtonTouch");
        foreach (string[] b in ScreenButtons)
        {
            if (screenType.GetMethod(b[1], Type.EmptyTypes) != null)
            {
                MethodInfo m = screenType.GetMethod(b[1], Type.EmptyTypes);
                Button(b[0], canvas, () => m.Invoke(screen, null));
            }
        }
        if (screen is jhControlController)
        {
            jhControlController jh = (jhControlController)screen;
            jh.box1.m_OnValueChanged.AddListener(jh.OnHandModelValueChange);
            jh.box2.m_OnValueChanged.AddListener(jh.OnRevValueChange);
            jh.box3.m_OnValueChanged.AddListener(jh.OnStaticHeightValueChange);
            jh.box4.m_OnValueChanged.AddListener(jh.OnOnOffValueChange);
        }
        if (screen is ControlController)
        {
            root.AddComponent<CustomizationController>();
        }
    }

    static void Set(Component c, string field, object value)
    {
        FieldInfo f = c.GetType().GetField(field);
        if (f != null)
        {
            f.SetValue(c, value);
        }
    }

    static void Wire(Component c, string buttonField, string method)
    {
        FieldInfo f = c.GetType().GetField(buttonField);
        MethodInfo m = c.GetType().GetMethod(method, Type.EmptyTypes);
        if (f != null && m != null)
        {
            ((Button)f.GetValue(c)).onClick.AddListener(() => m.Invoke(c, null));
        }
    }

    static GameObject DevicePrefab<T>(string name) where T : Component
    {
        GameObject prefab = EngineHost.CreatePrefab(name);
        prefab.AddComponent<T>();
        return prefab;
    }

    static GameObject ViewPrefab<T>(string name) where T : Component
    {
        GameObject prefab = EngineHost.CreatePrefab(name);
        prefab.AddComponent<RawImage>();
        Fill(prefab.AddComponent<T>(), prefab.transform, true);
        return prefab;
    }

    static GameObject ControllerPrefab(Type type)
    {
        GameObject prefab = EngineHost.CreatePrefab(type.Name);
        prefab.AddComponent<NativeHelper>();
        Component controller = prefab.AddComponent(type);
        Fill(controller, prefab.transform, true);
        Set(controller, "toastPrefab", ToastPrefab());
        return prefab;
    }
}
