// Stand-in for the phone's native side (the Android plug-in that NativeHelper asks): the current
// WiFi name, the storage folder, a two-button dialog, the WiFi settings page, the media scanner and
// the microphone. Nothing here is a real phone: the WiFi name comes from WIFI_SSID and is changed by
// the host, the storage folder from PHONE_STORAGE, dialogs, pages and scans are printed, and the
// microphone hears the WAV files (16 kHz mono 16-bit) that the host hands it.
using System;
using System.Collections.Concurrent;
using System.IO;

namespace Phone
{
    public static class PhoneNative
    {
        static string ssid = Environment.GetEnvironmentVariable("WIFI_SSID") ?? "";
        static Action<int> dialogAnswer;
        static readonly BlockingCollection<short[]> heard = new BlockingCollection<short[]>();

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

        // Host side: the microphone hears the sound of a WAV file next (its data chunk's samples).
        public static void HearFile(string path)
        {
            byte[] wav = File.ReadAllBytes(path);
            int at = 12;
            while (at + 8 <= wav.Length && System.Text.Encoding.ASCII.GetString(wav, at, 4) != "data")
            {
                at += 8 + BitConverter.ToInt32(wav, at + 4);
            }
            int size = Math.Min(BitConverter.ToInt32(wav, at + 4), wav.Length - at - 8);
            short[] samples = new short[size / 2];
            Buffer.BlockCopy(wav, at + 8, samples, 0, samples.Length * 2);
            Console.WriteLine("phone: microphone hears " + path);
            heard.Add(samples);
        }

        // What the microphone heard since the last call (16 kHz samples); null when it heard
        // nothing within the timeout.
        public static short[] RecordMicrophone(int timeoutMs)
        {
            short[] samples;
            return heard.TryTake(out samples, timeoutMs) ? samples : null;
        }
    }
}
