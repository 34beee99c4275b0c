using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The JieLi live view: asks the drone for its stream and shows the newest frame.
/// </summary>
public class JLRTPlayControl : MonoBehaviour
{
    public Text fpsText;
    public UnityEvent onRTStreamOpened = new UnityEvent();

    public string SizeMode { get; set; }
    public bool reverse { get; set; }
    public bool VRMode { get; set; }

    public bool IsRTStreamOpened
    {
        get { return false; }
    }

    public bool IsSupportHD
    {
        get { return false; }
    }

    public void StartRTPlay()
    {
    }

    public void StopRTPlay()
    {
    }

    public void UpdateChanged()
    {
    }
}
