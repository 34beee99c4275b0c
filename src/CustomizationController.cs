/*
 * For builds flagged App.isFYDNoControlDevice, hides the flight control panel and the speed,
 * height, gravity, show/hide, more and simulator buttons. It runs in Start and reads them from the
 * ControlController on the same GameObject, which must be present.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomizationController : MonoBehaviour
{
    ControlController mainController;

    // Use this for initialization
    void Start()
    {
        mainController = GetComponent<ControlController>();

        if (App.isFYDNoControlDevice)
        {
            NoControlLayout();
        }
    }

    void NoControlLayout()
    {
        mainController.controlWrapper.gameObject.SetActive(false);
        mainController.speedButton.gameObject.SetActive(false);
        mainController.staticHeightButton.gameObject.SetActive(false);
        mainController.gravityButton.gameObject.SetActive(false);
        mainController.showHideButton.gameObject.SetActive(false);
        mainController.moreButton.gameObject.SetActive(false);
        mainController.simulatorButton.gameObject.SetActive(false);
    }
}
