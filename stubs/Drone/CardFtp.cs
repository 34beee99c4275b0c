// Part of the drone stand-in (see Program.cs): stands in for the drone's FTP server on its TF card.
// No FTP server is written here: Debian's python3-pyftpdlib serves the card folder, read-only, on
// Host:21 with the app's login. The child reads its stdin and quits when it closes, so it ends with
// this process however this process ends; on a normal exit it is also killed.
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;

public static class CardFtp
{
    public const int Port = 21;
    // The login the app's App.JL_FTP_USER / App.JL_FTP_PASS hold.
    public const string User = "FTPX";
    public const string Password = "12345678";

    const string Serve = "import os,sys,threading,runpy;"
        + "threading.Thread(target=lambda:(sys.stdin.read(),os._exit(0)),daemon=True).start();"
        + "sys.argv[0]='pyftpdlib';runpy.run_module('pyftpdlib',run_name='__main__')";

    static Process server;

    public static void Start()
    {
        Directory.CreateDirectory(Path.Combine(Drone.CardFolder, "DCIMA"));
        var start = new ProcessStartInfo("/usr/bin/python3") { RedirectStandardInput = true, UseShellExecute = false };
        foreach (string arg in new[] { "-c", Serve, "-i", Drone.Host, "-p", Port.ToString(), "-d", Drone.CardFolder, "-u", User, "-P", Password })
        {
            start.ArgumentList.Add(arg);
        }
        server = Process.Start(start);
        AppDomain.CurrentDomain.ProcessExit += (sender, e) =>
        {
            try { server.Kill(); } catch (InvalidOperationException) { }
        };
        // Ready once it takes a connection (the server starts in about a second).
        for (int i = 0; i < 100; i++)
        {
            try { using (new TcpClient(Drone.Host, Port)) return; }
            catch (SocketException) { Thread.Sleep(50); }
        }
        Console.WriteLine("drone: the FTP server did not start (is python3-pyftpdlib installed?)");
    }
}
