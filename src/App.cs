using System;

/// <summary>
/// App-wide state: the drone's hardware, the WiFi rules that tell it, the product flags and the
/// drone's address and FTP login.
/// </summary>
public static class App
{
    // The drone's address; the real device answers on 192.168.1.1, DRONE_HOST points elsewhere.
    public static string DRONE_HOST = Setting("DRONE_HOST", "192.168.1.1");

    public static string JL_FTP_ADDRESS = DRONE_HOST;
    public static string JL_FTP_USER = "FTPX";
    public static string JL_FTP_PASS = "12345678";

    public static bool isVALLATRODevice = Setting("isVALLATRODevice", "1") == "1";
    public static bool isFYDNoControlDevice = Setting("isFYDNoControlDevice", "0") == "1";
    public static bool showDebugView = Setting("showDebugView", "0") == "1";

    public static HardwardType hardware = HardwardType.None;
    public static string currentWifiName;
    public static string preWifiName;

    static string Setting(string name, string fallback)
    {
        string value = Environment.GetEnvironmentVariable(name);
        return string.IsNullOrEmpty(value) ? fallback : value;
    }

    //杰理 wifi: YD-xxxx
    public static bool isJLWifi(string ssid)
    {
        return ssid != null && ssid.ToUpper().StartsWith("YD-");
    }

    public static bool isJL1080Wifi(string ssid)
    {
        return isJLWifi(ssid) && ssid.ToUpper().Contains("YD-1080");
    }

    //realtek wifi: ipcam-xxxx
    public static bool isRealtekWifi(string ssid)
    {
        return ssid != null && ssid.ToLower().StartsWith("ipcam");
    }
}
