// Stand-in for the Unity engine's scene management (UnityEngine.SceneManagement), written from the
// callers, not Unity's code. Scenes are built by the builders registered with EngineHost.
using System;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get { return Array.IndexOf(EngineHost.BuildScenes, name); } }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { EngineHost.LoadScene(sceneName); }
        public static void LoadScene(int sceneBuildIndex) { EngineHost.LoadScene(EngineHost.BuildScenes[sceneBuildIndex]); }
        public static Scene GetActiveScene() { return new Scene { name = EngineHost.ActiveScene }; }
    }
}
