using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// An on/off switch: a touch flips it and raises onValueChanged; UpdatePosition moves the knob to
/// the side that isOn says and shows the matching sprite.
/// </summary>
public class Switch : MonoBehaviour, IPointerClickHandler
{
    public bool isOn;
    public RectTransform knob;
    public float knobOffset = 30;
    public Sprite onSprite;
    public Sprite offSprite;
    public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

    public void UpdatePosition()
    {
        knob.anchoredPosition = new Vector2(isOn ? knobOffset : -knobOffset, knob.anchoredPosition.y);
        GetComponent<Image>().sprite = isOn ? onSprite : offSprite;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        isOn = !isOn;
        UpdatePosition();
        onValueChanged.Invoke(isOn);
    }
}
