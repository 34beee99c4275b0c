// Stand-in for the drone: one console program listening on 127.0.0.1 with the drone's links (the
// JieLi command link with its card and live video, the data link, the TF card over FTP and the
// Realtek HTTP endpoints) on fixed ports of DRONE_HOST; the app's side uses ephemeral ports.
// Started before the app (see README); tests start it in their process.
using System;
using System.IO;

public static class Drone
{
    // The address it listens on: DRONE_HOST, or 127.0.0.1.
    public static string Host = Environment.GetEnvironmentVariable("DRONE_HOST") ?? "127.0.0.1";
    // The drone's TF card.
    public static string CardFolder;
    // Started as held by another phone: the JieLi link refuses the app.
    public static bool HeldByOtherPhone;

    public static void Start(string cardFolder, bool heldByOtherPhone)
    {
        CardFolder = Path.GetFullPath(cardFolder);
        Directory.CreateDirectory(CardFolder);
        HeldByOtherPhone = heldByOtherPhone;
        JieLiLink.Start();
        DataLink.Start();
        CardFtp.Start();
        RealtekHttp.Start();
        Console.WriteLine("drone: listening on " + Host + ", card folder " + CardFolder);
    }

    public static int Main(string[] args)
    {
        string card = "drone-card";
        bool held = false;
        foreach (string arg in args)
        {
            if (arg == "--held")
            {
                held = true;
            }
            else
            {
                card = arg;
            }
        }
        Start(card, held);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Command(line.Trim());
        }
        // With no more input the drone goes on serving until it is stopped.
        System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        return 0;
    }

    // A typed line: what the drone is told to do (see README).
    public static void Command(string line)
    {
        string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0)
        {
            return;
        }
        if (!JieLiLink.Command(w) && !DataLink.Command(w))
        {
            Console.WriteLine("drone: unknown command " + w[0]);
        }
    }
}
