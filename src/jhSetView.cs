/*
 * Switches a settings screen between an option panel and a control panel. The touch handlers only
 * set isOption; Update calls updateState each frame, which shows one canvas, hides the other and
 * sets the matching background sprite, so the flag alone decides the visible tab.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class jhSetView : MonoBehaviour
{
	//面板 UI 对象
	public Canvas optionCanvas;
	public Canvas controlCanvas;
	
    public Sprite optionSp;
    public Sprite cantrolSp;
	public Image setBG;

    /// <summary>
    /// True shows the option panel, which is the tab shown first.
    /// </summary>
    public bool isOption =true;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		updateState();
	}

	public void OnBackgroundTouch()
	{	Debug.Log("点击到!!!");
	}

    public void OnOptionTouch(){
        isOption = true;
    }
	
	public void OnControlTouch(){
        isOption = false;
    }

    public void updateState(){
        if (isOption){
            optionCanvas.gameObject.SetActive(true);
            controlCanvas.gameObject.SetActive(false);
            setBG.sprite = optionSp;

        } else {
            optionCanvas.gameObject.SetActive(false);
            controlCanvas.gameObject.SetActive(true);
            setBG.sprite = cantrolSp;
        }
    }
}
