using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

/// <summary>
/// Moves work off the main thread and back: RunInNewThread starts a thread, RunInMainThread queues
/// an action for the main thread, where a hidden object runs the queue every frame.
/// </summary>
public static class Looper
{
    private static ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();
    private static Pump pump;

    class Pump : MonoBehaviour
    {
        void Update()
        {
            Action action;
            while (queue.TryDequeue(out action))
            {
                action();
            }
        }
    }

    // Makes the hidden object that runs the queue, on the main thread.
    static void Prepare()
    {
        if (pump == null)
        {
            GameObject go = new GameObject("Looper");
            UnityEngine.Object.DontDestroyOnLoad(go);
            pump = go.AddComponent<Pump>();
        }
    }

    public static void RunInNewThread(Action action)
    {
        Prepare();
        new Thread(() => action()) { IsBackground = true }.Start();
    }

    public static void RunInMainThread(Action action)
    {
        queue.Enqueue(action);
    }
}
