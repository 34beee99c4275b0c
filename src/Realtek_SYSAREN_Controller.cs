using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The protocol controller of a Realtek drone.
/// </summary>
public class Realtek_SYSAREN_Controller : ProtocolController
{
    public Joystick leftJoystick;
    public Joystick rightJoystick;
    public GameObject recodingGroup;
    public string controlScene;
    public bool isDefaultVGA;
    public Text usedTimeText;
    public RealtekRTPlayControl rtPlayControl;

    public void ShowToast(string text)
    {
    }

    public void ReConnectRealteck()
    {
    }
}
