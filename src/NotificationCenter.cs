/*
 * Holds one multicast Observer per name in a lazily made shared instance: AddObserver chains onto
 * it, RemoveObserver drops the name's whole chain, and Post calls that chain on the caller's
 * thread.
 */
using System.Collections.Generic;

/// <summary>
/// Named messages between the app's parts: observers added under a name hear every Post of it.
/// </summary>
public class NotificationCenter
{
    public delegate void Observer(string name, object data);

    private static NotificationCenter instance;
    private Dictionary<string, Observer> observers = new Dictionary<string, Observer>();

    public static NotificationCenter Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new NotificationCenter();
            }
            return instance;
        }
    }

    public void AddObserver(string name, Observer observer)
    {
        Observer current;
        observers.TryGetValue(name, out current);
        // For a new name current stays null, and null plus a delegate is that delegate; adding the
        // same observer twice makes Post call it twice.
        observers[name] = current + observer;
    }

    public void RemoveObserver(string name)
    {
        observers.Remove(name);
    }

    public void Post(string name, object data)
    {
        Observer observer;
        if (observers.TryGetValue(name, out observer) && observer != null)
        {
            observer(name, data);
        }
    }
}
