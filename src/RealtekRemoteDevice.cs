using System;
using System.IO;
using System.Net.Http;
using Phone;
using UnityEngine;

/// <summary>
/// The Realtek drone, reached over HTTP on App.DRONE_HOST: it sets its clock, takes a full-size
/// picture and records video. One instance, made by the Realtek device prefab. Each request runs
/// on a worker thread; its callback gets (error, message) on the main thread, error null on
/// success.
/// </summary>
public class RealtekRemoteDevice : MonoBehaviour
{
    const int HTTP_PORT = 80;
    private static RealtekRemoteDevice instance;
    private static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

    public static RealtekRemoteDevice GetInstance()
    {
        return instance;
    }

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void Destroy()
    {
        instance = null;
        Destroy(gameObject);
    }

    /// <summary>
    /// The media folder the media browser reads: storage/productName/productName + "Record".
    /// </summary>
    public string GetMediaPath()
    {
        string storage = PhoneNative.GetStorageDirectory();
        string path = Path.Combine(storage, Application.productName, Application.productName + "Record");
        Directory.CreateDirectory(path);
        return path;
    }

    /// <summary>
    /// Sets the drone's clock to the phone's; the message is the time the drone then holds.
    /// </summary>
    public void SetTime(Action<string, string> callback)
    {
        Request("settime?t=" + DateTime.Now.ToString("yyyyMMddHHmmssfff"), null, callback);
    }

    /// <summary>
    /// The drone's full-size picture, saved in the media folder; the message is its path.
    /// </summary>
    public void TakePhoto(Action<string, string> callback)
    {
        Request("photo", Stamp() + ".jpg", callback);
    }

    public void StartRecord(Action<string, string> callback)
    {
        Request("record/start", null, callback);
    }

    /// <summary>
    /// Stops the drone's recording and saves the video it answers with in the media folder; the
    /// message is its path.
    /// </summary>
    public void StopRecord(Action<string, string> callback)
    {
        Request("record/stop", Stamp() + ".avi", callback);
    }

    private static string Stamp()
    {
        return DateTime.Now.ToString("yyyyMMdd_HHmmss_fff");
    }

    // GET http://DRONE_HOST/path; with a file name the answer's body is saved under it in the
    // media folder and the message is the file's path, otherwise the message is the body's text.
    private void Request(string path, string fileName, Action<string, string> callback)
    {
        string url = "http://" + App.DRONE_HOST + ":" + HTTP_PORT + "/" + path;
        string file = fileName == null ? null : Path.Combine(GetMediaPath(), fileName);
        Looper.RunInNewThread(() =>
        {
            string error = null, msg = null;
            try
            {
                HttpResponseMessage response = http.GetAsync(url).Result;
                byte[] body = response.Content.ReadAsByteArrayAsync().Result;
                if (!response.IsSuccessStatusCode)
                {
                    error = url + ": " + (int)response.StatusCode + " " + System.Text.Encoding.UTF8.GetString(body);
                }
                else if (file != null)
                {
                    File.WriteAllBytes(file, body);
                    msg = file;
                }
                else
                {
                    msg = System.Text.Encoding.UTF8.GetString(body);
                }
            }
            catch (Exception e)
            {
                error = url + ": " + (e.InnerException ?? e).Message;
            }
            Looper.RunInMainThread(() => callback(error, msg));
        });
    }
}
