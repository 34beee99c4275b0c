/*
 * Plays four sound clips, loaded from Resources under "Audio/", as one-shots on a single
 * AudioSource owned by a lazily made singleton. The source's GameObject is kept across scene
 * loads, and the singleton is rebuilt whenever that source no longer exists.
 */
using UnityEngine;

/// <summary>
/// The control screens' four sounds, played on one audio source that lives across scenes.
/// </summary>
public class AudioManager
{
    private static AudioManager instance;
    private AudioSource source;

    public static AudioManager Instance
    {
        get
        {
            // The second test catches a destroyed AudioSource, which Unity's overloaded == reports
            // as null; a new manager then makes a new GameObject and source in its place.
            if (instance == null || instance.source == null)
            {
                instance = new AudioManager();
            }
            return instance;
        }
    }

    AudioManager()
    {
        GameObject go = new GameObject("AudioManager");
        Object.DontDestroyOnLoad(go);
        source = go.AddComponent<AudioSource>();
    }

    void Play(string clip)
    {
        // The clip is loaded from Resources on every call and not cached, so each sound costs one
        // lookup.
        source.PlayOneShot(Resources.Load<AudioClip>("Audio/" + clip));
    }

    public void PlayBi()
    {
        Play("bi");
    }

    public void PlayerShutter()
    {
        Play("shutter");
    }

    public void PlayMiddle()
    {
        Play("middle");
    }

    public void PlayTurn()
    {
        Play("turn");
    }
}
