/*
 * A two-button toggle that marks either the left or the right button as selected by swapping
 * sprites and text colors. Assigning selectLeft repaints both buttons; the touch handlers also
 * raise m_OnValueChanged with true for left and false for right.
 */
using UnityEngine;
using System;
using UnityEngine.Events;
using UnityEngine.UI;
public class checkBox : MonoBehaviour {
	public Button leftBtn;
	public Button rightBtn;
	public Text leftText;
	public Text rightText;
	public Sprite selectedSp;
	public Sprite normalSp;
	public Color selectedColor;
	public Color normalColor;
	public OnValueChangedEvent m_OnValueChanged;
	[System.Serializable]
	public class OnValueChangedEvent:UnityEvent<bool>{
		
	}
	private bool isSelectLeft;
	public bool selectLeft{
		get {
			return this.isSelectLeft;
		}
		set {
			isSelectLeft = value;
			updateState ();
		}
	}

	// Use this for initialization
	void Start () {
		// Selects left at startup without raising m_OnValueChanged, so listeners only hear user
		// touches.
		selectLeft = true;
	}
	
	void updateState () {
		if (isSelectLeft) {
			leftBtn.GetComponent<Image> ().sprite = selectedSp;
			leftText.color = selectedColor;

			rightBtn.GetComponent<Image> ().sprite = normalSp;
			rightText.color = normalColor;
		} else {
			rightBtn.GetComponent<Image> ().sprite = selectedSp;
			rightText.color = selectedColor;

			leftBtn.GetComponent<Image> ().sprite = normalSp;
			leftText.color = normalColor;
		}
	}



	public void OnLeftTouch(){
		selectLeft = true;
		if (m_OnValueChanged != null) {
			m_OnValueChanged.Invoke(selectLeft);
		}
	}

	public void OnRightTouch(){
		selectLeft = false;
		if (m_OnValueChanged != null) {
			m_OnValueChanged.Invoke(selectLeft);
		}
	}

	void Update () {
		
	}
}
