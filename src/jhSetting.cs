/*
 * Drives a settings page with currency and language tabs and the language choice. isCurrency is
 * static, so the selected tab survives scene reloads; updateCurShow shows the matching background
 * and button sprite. The language buttons store the choice in FYDUIState, set the I18n locale and
 * reload the jhSettings scene.
 */
using UnityEngine;

public class jhSetting : MonoBehaviour
{
	//全局变量
	public static bool isCurrency = true;

	//面板 UI 对象
	public UnityEngine.UI.Button changeButton;
	public Sprite currencySp;
	public Sprite languageSp;
	public GameObject currencyBG;
	public GameObject languageBG;
	public Color selectColor;
	public Color normalColor;
	public UnityEngine.UI.Text cnText;
	public UnityEngine.UI.Text enText;

	// Use this for initialization
	void Start () {
		// Highlights the stored language; this also runs after each reload started by a language
		// button.
		FYDUIState uiState = FYDUIState.Instance;
		if (uiState.iszh_cn){
			cnText.color = selectColor;
			enText.color = normalColor;
		} else {
			cnText.color = normalColor;
			enText.color = selectColor;
		}
		updateCurShow();
	}
	
	// Update is called once per frame
	void Update () {

	}

	public void onChangeButtonTouch(){
		// Flips between the two tabs and redraws them.
		isCurrency = !isCurrency;
		updateCurShow();
	}

	private void updateCurShow(){
		currencyBG.gameObject.SetActive(isCurrency);
		languageBG.gameObject.SetActive(!isCurrency);
		if (isCurrency){
			changeButton.GetComponent<UnityEngine.UI.Image>().sprite = currencySp;
		} else {
			changeButton.GetComponent<UnityEngine.UI.Image>().sprite = languageSp;
		}
	}

	public void onChinaButtonTouch(){
		FYDUIState uiState = FYDUIState.Instance;
		uiState.iszh_cn = true;
		if (uiState.iszh_cn){
			I18n.Instance.CurrentLocale = I18n.ZH_CN;
		} else {
			I18n.Instance.CurrentLocale = I18n.EN_US;
		}
        // Reloading the scene rebuilds its texts under the new locale and reruns Start.
        Application.LoadLevel("jhSettings");
        return;
	}

	public void onEnglishButtonTouch(){
		FYDUIState uiState = FYDUIState.Instance;
		uiState.iszh_cn = false;
		if (uiState.iszh_cn){
			I18n.Instance.CurrentLocale = I18n.ZH_CN;
		} else {
			I18n.Instance.CurrentLocale = I18n.EN_US;
		}
        Application.LoadLevel("jhSettings");
        return;
	}
}
