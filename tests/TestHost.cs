// Drives the start's scenes through the engine stand-in's host API, with the drone stand-in
// running in this process on 127.0.0.1.
using System;
using System.IO;
using Phone;
using UnityEngine;

public static class TestHost
{
    public static readonly string Root = Path.Combine(Path.GetTempPath(), "drone-tests-" + Environment.ProcessId);
    static bool started;

    // Before any test touches App or the drone: both on this machine unless DRONE_HOST says where.
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void PointAtThisMachine()
    {
        if (Environment.GetEnvironmentVariable("DRONE_HOST") == null)
        {
            Environment.SetEnvironmentVariable("DRONE_HOST", "127.0.0.1");
        }
    }

    // Loads a scene of the start on a fresh engine, the phone on the given WiFi.
    public static void Load(string scene, string ssid = "", string screen = "ControlController")
    {
        if (!started)
        {
            started = true;
            Environment.SetEnvironmentVariable("PHONE_STORAGE", Path.Combine(Root, "phone"));
            EngineHost.PersistentDataPath = Path.Combine(Root, "appdata");
            Scenes.Register();
            Drone.Start(Path.Combine(Root, "card"), false);
        }
        EngineHost.Reset();
        Scenes.ControlScreen = screen;
        PhoneNative.JoinWifi(ssid);
        EngineHost.LoadScene(scene);
        EngineHost.Step(0.1f);
    }

    public static GameObject Find(string name)
    {
        return EngineHost.Find(name, true);
    }

    public static void Click(string name)
    {
        EngineHost.Click(EngineHost.Find(name));
        EngineHost.Step(0.1f);
    }

    // What the app and the drone print while the action runs.
    public static string Capture(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        TextWriter synced = TextWriter.Synchronized(output);
        Console.SetOut(synced);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        // A thread may still be writing a line it began before the console was given back.
        lock (synced)
        {
            return output.ToString();
        }
    }
}
