using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Realtek live view: shows the drone's frames, the frames per second and the delay.
/// </summary>
public class RealtekRTPlayControl : MonoBehaviour
{
    public Text fpsText;
    public Text delayText;
}
