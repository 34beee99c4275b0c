// Stand-in for the phone's native side (the Android plug-in that NativeHelper asks): the current
// WiFi name, the storage folder, a two-button dialog, the WiFi settings page and the media scanner.
// Nothing here is a real phone: the WiFi name comes from WIFI_SSID and is changed by the host, the
// storage folder from PHONE_STORAGE, and dialogs, pages and scans are printed.
using System;
using System.IO;

namespace Phone
{
    public static class PhoneNative
    {
        static string ssid = Environment.GetEnvironmentVariable("WIFI_SSID") ?? "";
        static Action<int> dialogAnswer;

        // Raised when the phone joins another WiFi.
        public static event Action WifiChanged;

        public static string GetWifiSSID()
        {
            return ssid;
        }

        // Host side: the phone joins another WiFi.
        public static void JoinWifi(string name)
        {
            ssid = name ?? "";
            Console.WriteLine("phone: joined WiFi " + ssid);
            if (WifiChanged != null)
            {
                WifiChanged();
            }
        }

        public static string GetStorageDirectory()
        {
            string dir = Environment.GetEnvironmentVariable("PHONE_STORAGE");
            if (string.IsNullOrEmpty(dir))
            {
                dir = Path.Combine(Environment.CurrentDirectory, "phone-storage");
            }
            Directory.CreateDirectory(dir);
            return Path.GetFullPath(dir);
        }

        public static void OpenWifiSetting()
        {
            Console.WriteLine("phone: WiFi settings page opened");
        }

        public static void ScanMediaFile(string path)
        {
            Console.WriteLine("phone: media scanner scanned " + path);
        }

        public static void ShowDialog(string title, string message, string button0, string button1, Action<int> onClick)
        {
            dialogAnswer = onClick;
            string buttons = "[0] " + button0 + (button1 == null ? "" : "  [1] " + button1);
            Console.WriteLine("phone: dialog \"" + title + "\" \"" + message + "\" " + buttons);
        }

        // Host side: a button of the open dialog is pressed; false when no dialog is open.
        public static bool AnswerDialog(int index)
        {
            Action<int> answer = dialogAnswer;
            dialogAnswer = null;
            if (answer == null)
            {
                return false;
            }
            Console.WriteLine("phone: dialog answered " + index);
            answer(index);
            return true;
        }
    }
}
