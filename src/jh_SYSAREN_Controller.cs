/// <summary>
/// The jh screen's controller: the gimbal-less controller plus the settings that the jh screen's
/// check boxes and voice-stop button change.
/// </summary>
public class jh_SYSAREN_Controller : Helicopter_SYSAREN_Controller
{
    public void OnHandModelValueChange(bool rightHand)
    {
    }

    public void OnRevValueChange(bool reverse)
    {
    }

    public void OnStaticHeightValueChange(bool staticHeight)
    {
    }

    public void OnVoiceStopTouch()
    {
    }
}
