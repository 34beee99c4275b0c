/*
 * Holds the scene references a drone controller works on and declares every button action as an
 * empty virtual method, so a subclass overrides what its drone supports and an action it leaves
 * alone does nothing when pressed. The class has no Awake or Update of its own; all behaviour
 * comes from subclasses.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The base of the protocol controllers: the screen's buttons, bars, groups and sprites that a
/// controller drives, the flags the screens read, and the button methods the screens route to the
/// current controller.
/// </summary>
public class ProtocolController : MonoBehaviour
{
    /// <summary>
    /// Buttons are set in the inspector; the base never reads them, so an unset one stays null
    /// until a subclass uses it.
    /// </summary>
    public Button recordButton;
    public Button showHideButton;
    public Button landButton;
    public Button takeOffButton;
    public Button turnOutButton;
    public Button stopButton;
    public Button revButton;
    public Button vrButton;
    public Button noHeadButton;
    public Button gyroscopeButton;
    public Button speedButton;
    public Button gravityButton;
    public Button staticHeightButton;
    public Button sizeModeButton;
    public Button voiceButton;
    public Button drawingButton;
    public Button returnButton;
    public Text speechText;
    /// <summary>
    /// The three bars are named after the AIL, ELE and RUDD bytes of a control packet such as
    /// SYSAREN_Protocol's.
    /// </summary>
    public Seekbar AILSeekbar;
    public Seekbar ELESeekbar;
    public Seekbar RUDDSeekbar;
    public GameObject gasJoystickGroup;
    public GameObject dirJoystickGroup;
    public UILineRenderer uiLineRenderer;
    public Image littleDrone;
    public CustomDataClient dataClient;

    /// <summary>
    /// Sprites come in open/close pairs, one per toggle, for a subclass to swap on the matching
    /// button when the toggle changes.
    /// </summary>
    public Sprite openNoHeadSprite;
    public Sprite closeNoHeadSprite;
    public Sprite openGyroscopeSprite;
    public Sprite closeGyroscopeSprite;
    public Sprite openOneKeyReturnSprite;
    public Sprite closeOneKeyReturnSprite;
    public Sprite openStaticHeightSprite;
    public Sprite closeStaticHeightSprite;
    public Sprite openGravitySprite;
    public Sprite closeGravitySprite;
    public Sprite openTurnOut;
    public Sprite closeTurnOut;
    public Sprite openPreviewSprite;
    public Sprite closePreviewSprite;
    public Sprite openDrawingSprite;
    public Sprite closeDrawingSprite;
    public Sprite openSpeechSprite;
    public Sprite closeSpeechSprite;

    /// <summary>
    /// pause and vrMode are public so screens can read them; drawingMode is protected, visible only
    /// to subclasses.
    /// </summary>
    public bool pause;
    public bool vrMode;
    protected bool drawingMode;

    // The button methods are hooks: each controller does the work and calls the base first, which
    // has nothing to add.
    public virtual void TakeOff() { }
    public virtual void Land() { }
    public virtual void TurnOut() { }
    public virtual void Stop() { }
    public virtual void OnPhotoClick(Button button) { }
    public virtual void OnRecordClick(Button button) { }
    public virtual void OnPreviewClick(Button button) { }
    public virtual void OnStaticHeightClick(Button button) { }
    public virtual void OnGravityClick(Button button) { }
    public virtual void OnRevButtonClick(Button button) { }
    public virtual void OnVRButtonClick(Button button) { }
    public virtual void OnNoHeadButtonClick(Button button) { }
    public virtual void OnGyroscopeButtonClick(Button button) { }
    public virtual void OnSpeedButtonClick(Button button) { }
    public virtual void OnSizeModeButtonClick(Button button) { }
    public virtual void OnDrawingModeButtonClick(Button button) { }
    public virtual void OnVoiceButtonClick(Button button) { }
    public virtual void OnReturnBackButtonClick(Button button) { }
    /// <summary>
    /// Unlike the others this takes the control panel's hidden state as a bool rather than the
    /// pressed Button.
    /// </summary>
    public virtual void OnControlWrapperHide(bool hide) { }
}
