using Phone;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The bridge to the phone's native side: the WiFi name and its changes, the storage folder, the
/// native dialog, the WiFi settings page and the media scanner.
/// </summary>
public class NativeHelper : MonoBehaviour
{
    public UnityEvent onNetWorkStateChanged = new UnityEvent();
    // The pressed button of the dialog shown last; each listener hears one answer.
    public UnityEvent<int> onClickIndex = new UnityEvent<int>();

    void OnEnable()
    {
        PhoneNative.WifiChanged += OnWifiChanged;
    }

    void OnDisable()
    {
        PhoneNative.WifiChanged -= OnWifiChanged;
    }

    void OnWifiChanged()
    {
        onNetWorkStateChanged.Invoke();
    }

    public string GetWifiSSID()
    {
        return PhoneNative.GetWifiSSID();
    }

    public void OpenWifiSetting()
    {
        PhoneNative.OpenWifiSetting();
    }

    public string GetStorageDirectory()
    {
        return PhoneNative.GetStorageDirectory();
    }

    public void ScanMediaFile(string path)
    {
        PhoneNative.ScanMediaFile(path);
    }

    public void ShowDialog(string title, string message, string button0, string button1)
    {
        PhoneNative.ShowDialog(title, message, button0, button1, index =>
        {
            UnityEvent<int> listeners = onClickIndex;
            onClickIndex = new UnityEvent<int>();
            listeners.Invoke(index);
        });
    }
}
