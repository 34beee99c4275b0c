// The start: does the engine host's part. It registers the scene builders, loads the first scene,
// runs the loop in real time and reads typed commands (see README).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using Phone;
using UnityEngine;
using UnityEngine.EventSystems;

public static class Program
{
    public static int Main(string[] args)
    {
        string firstScene = args.Length > 0 ? args[0] : "VALLATROMainScene";
        // ControlScreen must be set before any scene loads, because Control reads it while
        // building the control scenes.
        Scenes.ControlScreen = args.Length > 1 ? args[1] : "ControlController";
        // The builders are registered first, so the LoadScene below can find the first scene.
        Scenes.Register();
        EngineHost.LoadScene(firstScene);

        var commands = new BlockingCollection<string>();
        // The reader thread is a background thread, so it does not keep the process alive; at end
        // of input it queues "quit".
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                commands.Add(line);
            }
            commands.Add("quit");
        }) { IsBackground = true }.Start();

        var clock = Stopwatch.StartNew();
        double last = 0, resumeAt = 0;
        while (!EngineHost.QuitRequested)
        {
            double now = clock.Elapsed.TotalSeconds;
            // Frame time is capped at 0.1 s: after a 0.5 s stall the frame still gets 0.1.
            EngineHost.Frame((float)Math.Min(now - last, 0.1));
            last = now;
            string command;
            // Each pass takes at most one command, and none until resumeAt has passed, while
            // frames keep running in between.
            if (now >= resumeAt && commands.TryTake(out command))
            {
                // After "wait 2", the next command runs no earlier than 2 seconds after this one
                // finishes.
                resumeAt = clock.Elapsed.TotalSeconds + Run(command);
            }
            Thread.Sleep(15);
        }
        return 0;
    }

    // Runs one typed command; returns how long to wait before the next one.
    public static double Run(string line)
    {
        // Runs of spaces are collapsed, so "click   X" splits into two words.
        string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0)
        {
            return 0;
        }
        // A missing argument, a bad number or an unknown object throws; the error is printed and
        // the loop goes on.
        try
        {
            switch (w[0])
            {
                case "scene": EngineHost.LoadScene(w[1]); break;
                case "click": EngineHost.Click(Find(w[1])); break;
                // call also reaches inactive objects, such as buttons a scene has hidden.
                case "call": Call(Find(w[1], true), w[2], w.Length > 3 ? w[3] : null); break;
                case "stick": Stick(Find(w[1]), Number(w[2]), Number(w[3])); break;
                case "release": Release(Find(w[1])); break;
                case "ssid": PhoneNative.JoinWifi(w.Length > 1 ? w[1] : ""); break;
                case "dialog": if (!PhoneNative.AnswerDialog(int.Parse(w[1]))) Console.WriteLine("no dialog is open"); break;
                case "focus": EngineHost.Focus(w[1] == "on"); break;
                // Any key command presses Escape; its arguments are ignored.
                case "key": EngineHost.PressKey(KeyCode.Escape); break;
                case "tilt": EngineHost.Acceleration = new Vector3(Number(w[1]), Number(w[2]), Number(w[3])); break;
                case "mic": PhoneNative.HearFile(w[1]); break;
                // wait is the only command that returns a delay; all the others return 0.
                case "wait": return Number(w[1]);
                case "screen": Console.WriteLine(EngineHost.Dump()); break;
                case "quit": Application.Quit(); break;
                default: Console.WriteLine("unknown command: " + w[0]); break;
            }
        }
        catch (Exception e)
        {
            Console.WriteLine("command failed: " + line + ": " + e.Message);
        }
        return 0;
    }

    static float Number(string text)
    {
        // The invariant culture makes "0.5" parse the same under any locale.
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    static GameObject Find(string name, bool includeInactive = false)
    {
        GameObject go = EngineHost.Find(name, includeInactive);
        if (go == null)
        {
            throw new ArgumentException("no object " + name + " on the screen");
        }
        return go;
    }

    // A public method of a component on the object, as a scene's UI event calls it.
    public static void Call(GameObject go, string method, string arg)
    {
        // The first component with a public method of that name runs it; GetMethod(string) throws
        // AmbiguousMatchException when the name is overloaded.
        foreach (MonoBehaviour c in go.GetComponents<MonoBehaviour>())
        {
            var m = c.GetType().GetMethod(method);
            if (m == null)
            {
                continue;
            }
            var ps = m.GetParameters();
            // Only the first parameter is filled, by converting the text argument to that
            // parameter's type.
            object[] values = ps.Length == 0 ? new object[0]
                : new[] { Convert.ChangeType(arg, ps[0].ParameterType, CultureInfo.InvariantCulture) };
            m.Invoke(c, values);
            return;
        }
        throw new ArgumentException(go.name + " has no method " + method);
    }

    /// <summary>
    /// Holds the sticks currently pressed, so that later Stick calls drag instead of pressing
    /// again.
    /// </summary>
    static readonly ConcurrentDictionary<GameObject, bool> touching = new ConcurrentDictionary<GameObject, bool>();

    // A touch at X, Y (-1 to 1) of the joystick's pad.
    public static void Stick(GameObject go, float x, float y)
    {
        var rect = go.GetComponent<RectTransform>();
        Vector2 centre = rect.position;
        // For a 200 by 200 pad centred at (640, 360), x 1 and y -0.5 give the point (740, 310).
        var point = centre + new Vector2(x * rect.sizeDelta.x / 2f, y * rect.sizeDelta.y / 2f);
        // TryAdd succeeds only for a stick not yet held, so the first call presses and each later
        // call drags until Release.
        if (touching.TryAdd(go, true))
        {
            EngineHost.PointerDown(go, point);
        }
        else
        {
            EngineHost.Drag(go, point);
        }
    }

    public static void Release(GameObject go)
    {
        // The release happens at the pad's centre, wherever the last drag ended.
        touching.TryRemove(go, out _);
        EngineHost.PointerUp(go, go.GetComponent<RectTransform>().position);
    }
}
