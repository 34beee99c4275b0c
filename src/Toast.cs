using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A short message on the screen: Show keeps it for a time, then it is gone. ShowToast builds one
/// without a prefab.
/// </summary>
public class Toast : MonoBehaviour
{
    public void Show(float duration)
    {
        gameObject.SetActive(true);
        Destroy(gameObject, duration);
    }

    public static void ShowToast(string text, float duration)
    {
        GameObject go = new GameObject("Toast");
        GameObject label = new GameObject("Text");
        label.transform.SetParent(go.transform);
        label.AddComponent<Text>().text = text;
        go.AddComponent<Toast>().Show(duration);
    }
}
