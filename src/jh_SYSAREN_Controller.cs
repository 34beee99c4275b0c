using UnityEngine;

/// <summary>
/// The jh screen's controller: the gimbal-less controller plus the settings that the jh screen's
/// check boxes and voice-stop button change.
/// </summary>
public class jh_SYSAREN_Controller : Helicopter_SYSAREN_Controller
{
    /// <summary>
    /// Right-hand layout: the two stick groups swap places, the ELE trim bar is mirrored and path
    /// drawing moves to the left, as Start lays them out from the saved choice.
    /// </summary>
    public void OnHandModelValueChange(bool rightHand)
    {
        FYDUIState state = FYDUIState.Instance;
        if (state.rightHandMode == rightHand)
        {
            return;
        }
        state.rightHandMode = rightHand;
        gasJoystickGroup.GetComponent<RectTransform>().anchoredPosition = rightHand ? (Vector2)rightJoystickPostion : leftJoystickPostion;
        dirJoystickGroup.GetComponent<RectTransform>().anchoredPosition = rightHand ? leftJoystickPostion : (Vector2)rightJoystickPostion;
        RectTransform ele = ELESeekbar.GetComponent<RectTransform>();
        ele.anchoredPosition = new Vector2(-ele.anchoredPosition.x, ele.anchoredPosition.y);
        uiLineRenderer.rightAreaDraw = !rightHand;
    }

    /// <summary>
    /// Mirrored video.
    /// </summary>
    public void OnRevValueChange(bool reverse)
    {
        rtPlayControl.reverse = reverse;
    }

    /// <summary>
    /// Altitude hold on or off, as the altitude-hold button sets it.
    /// </summary>
    public void OnStaticHeightValueChange(bool staticHeight)
    {
        StaticHeightMode = staticHeight;
    }

    /// <summary>
    /// Stops voice control if it is listening, through the voice button's own handler.
    /// </summary>
    public void OnVoiceStopTouch()
    {
        if (PocketSphinx.Instance.isRecognizing)
        {
            OnVoiceButtonClick(voiceButton);
        }
    }
}
