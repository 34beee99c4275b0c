using UnityEngine.Events;

/// <summary>
/// Voice commands.
/// </summary>
public class PocketSphinx
{
    private static PocketSphinx instance;

    public static PocketSphinx Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new PocketSphinx();
            }
            return instance;
        }
    }

    public UnityEvent<string> onParticalResult = new UnityEvent<string>();
    public UnityEvent<string> onResult = new UnityEvent<string>();

    public bool isRecognizing { get; private set; }

    public void Setup(string model)
    {
    }

    public void StartListening()
    {
    }

    public void Stop()
    {
    }
}
