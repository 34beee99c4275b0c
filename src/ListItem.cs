/*
 * One list row with two labels, a top canvas group and a checkbox, whose sprite is kept in step
 * with isSelected by toggle.
 */
using UnityEngine;
using UnityEngine.UI;
public class ListItem : MonoBehaviour {
    public Text topMsgText;
    public Text nameText;
    public CanvasGroup topGroup;
    public Image checkbox;
    public Sprite checkedImage;
    public Sprite uncheckedImage;
    public bool selectionMode = false;
    public bool isSelected = false;
    public void toggle() {
        // Flipping the flag and the sprite together keeps the checkbox showing the current state.
        isSelected = !isSelected;
        if (isSelected) {
            checkbox.sprite = checkedImage;
        } else {
            checkbox.sprite = uncheckedImage;
        }
    }

}
