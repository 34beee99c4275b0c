using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene navigation: loads a scene and remembers the scenes it left, so Back returns to them.
/// </summary>
public class LoadManager
{
    private static LoadManager instance;
    private Stack<string> history = new Stack<string>();

    public static LoadManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new LoadManager();
            }
            return instance;
        }
    }

    public void LoadSceneSync(string sceneName)
    {
        history.Push(SceneManager.GetActiveScene().name);
        Application.LoadLevel(sceneName);
    }

    public void LoadScene(string sceneName)
    {
        LoadSceneSync(sceneName);
    }

    // Back to the scene left last; both ways of loading are the same here.
    public void Back(bool async)
    {
        if (history.Count > 0)
        {
            Application.LoadLevel(history.Pop());
        }
    }
}
