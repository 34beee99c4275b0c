using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A busy indicator with a message, shown until its owner hides it.
/// </summary>
public class HUD : MonoBehaviour
{
    public string message;

    public void Show()
    {
        gameObject.SetActive(true);
        Text label = GetComponentInChildren<Text>();
        if (label != null)
        {
            label.text = message;
        }
    }

    public void Hide()
    {
        Destroy(gameObject);
    }
}
