using UnityEngine;

/// <summary>
/// The area where a finger draws a path for the drone to fly.
/// </summary>
public class UILineRenderer : MonoBehaviour
{
    public bool rightAreaDraw;

    public void Reset()
    {
    }
}
