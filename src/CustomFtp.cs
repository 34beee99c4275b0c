using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using UnityEngine;

/// <summary>
/// The drone's TF card over FTP. Called on a worker thread: every call blocks until it is done,
/// and a failed call is logged, never thrown.
/// </summary>
public class CustomFtp
{
    private string address;
    private NetworkCredential credential;

    public CustomFtp(string address, string user, string password)
    {
        this.address = address;
        credential = new NetworkCredential(user, password);
    }

    private FtpWebRequest Request(string path, string method)
    {
        FtpWebRequest request = (FtpWebRequest)WebRequest.Create("ftp://" + address + "/" + path);
        request.Method = method;
        request.Credentials = credential;
        request.UseBinary = true;
        request.UsePassive = true;
        return request;
    }

    /// <summary>
    /// The files in folder (a name ending in '/'), each with its name and its path on the card.
    /// </summary>
    public FtpFile[] list(string folder)
    {
        List<FtpFile> files = new List<FtpFile>();
        try {
            using (WebResponse response = Request(folder, WebRequestMethods.Ftp.ListDirectory).GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream())) {
                string line;
                while ((line = reader.ReadLine()) != null) {
                    string name = Path.GetFileName(line.Trim());
                    if (name.Length > 0) {
                        files.Add(new FtpFile { name = name, path = folder + name });
                    }
                }
            }
        } catch (Exception e) {
            Debug.Log("ftp list " + folder + " failed: " + e.Message);
        }
        return files.ToArray();
    }

    /// <summary>
    /// Copies the card file to localPath; the file is written only once it has fully arrived.
    /// </summary>
    public void download(FtpFile file, string localPath)
    {
        try {
            using (WebResponse response = Request(file.path, WebRequestMethods.Ftp.DownloadFile).GetResponse())
            using (MemoryStream data = new MemoryStream()) {
                response.GetResponseStream().CopyTo(data);
                File.WriteAllBytes(localPath, data.ToArray());
            }
        } catch (Exception e) {
            Debug.Log("ftp download " + file.path + " failed: " + e.Message);
        }
    }

    /// <summary>
    /// A card video is MJPEG: its first frame, read from the start of the file, is saved as a JPEG
    /// at localPath and the rest is not fetched. Nothing is written when no frame is found.
    /// </summary>
    public void tryToDownloadThumbnail(FtpFile file, string localPath)
    {
        FtpWebRequest request = Request(file.path, WebRequestMethods.Ftp.DownloadFile);
        try {
            using (WebResponse response = request.GetResponse()) {
                Stream stream = response.GetResponseStream();
                MemoryStream data = new MemoryStream();
                byte[] buffer = new byte[8192];
                int read, start = -1;
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0) {
                    data.Write(buffer, 0, read);
                    byte[] bytes = data.GetBuffer();
                    int length = (int)data.Length;
                    if (start < 0) {
                        start = Find(bytes, length, 0xD8, 0);
                    }
                    int end = start < 0 ? -1 : Find(bytes, length, 0xD9, start + 2);
                    if (end >= 0) {
                        byte[] frame = new byte[end + 2 - start];
                        Array.Copy(bytes, start, frame, 0, frame.Length);
                        File.WriteAllBytes(localPath, frame);
                        break;
                    }
                }
                request.Abort();
            }
        } catch (Exception e) {
            Debug.Log("ftp thumbnail " + file.path + " failed: " + e.Message);
        }
    }

    // Index of the JPEG marker 0xFF, marker at or after from, or -1.
    private static int Find(byte[] bytes, int length, byte marker, int from)
    {
        for (int i = from; i + 1 < length; i++) {
            if (bytes[i] == 0xFF && bytes[i + 1] == marker) {
                return i;
            }
        }
        return -1;
    }
}
