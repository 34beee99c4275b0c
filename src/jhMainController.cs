/*
 * Runs the main menu: its handlers load the control, help, settings and media browser scenes
 * through LoadManager, openMore toggles an extra panel, and Quit closes an open JieLi client
 * before exiting.
 */
using UnityEngine;
using UnityEngine.UI;

public class jhMainController : MonoBehaviour
{

    /// <summary>
    /// Static, so its value is shared by all instances and outlives scene loads.
    /// </summary>
    private static bool g_isFirstInit = false;

    public string realtekWifiName = "ipcam";

    public string wifiPassword = "12345678";

    public string controlScene = "VALLATROControl";
    public string mainScene = "VALLATROMainScene";
    public string helpScene = "VALLATROHelp";
    public string settingScene = "Settings";

    public bool isShowTitle = true;

    public bool isWep = false;

    public Button playButton;
    public bool isEnglish;

    private float time;

    public bool isShowMore = false;
    public GameObject moreBG;

    public Button moreBtn;
    public Sprite moreOnSp;
    public Sprite moreOffSp;

    // Use this for initialization
    void Start()
    {

    }

    public void openMore()
    {
        // The sprite follows the new state: moreOnSp while the panel is closed and moreOffSp while
        // it is open.
        isShowMore = !isShowMore;
        moreBG.gameObject.SetActive(isShowMore);
        if(!isShowMore)
        {
            moreBtn.GetComponent<Image>().sprite = moreOnSp;
        }
        else
        {
            moreBtn.GetComponent<Image>().sprite = moreOffSp;
        }
    }

    //图片浏览
    public void openMedia()
    {

        LoadManager.Instance.LoadSceneSync("jhMediaBrowser");
    }

    /// <summary>
    /// 点击开始
    /// </summary>
    public void play()
    {
        LoadManager.Instance.LoadSceneSync(controlScene);
    }

    //帮助
    public void openHelp()
    {
        LoadManager.Instance.LoadSceneSync(helpScene);
    }

    //设置
    public void openSetting()
    {
        // The lowercase SSID is read, but settingScene is loaded whatever its value.
        string wifiSSID = GetComponent<NativeHelper>().GetWifiSSID().ToLower();

        LoadManager.Instance.LoadSceneSync(settingScene);
    }

    void OnApplicationFocus(bool focus)
    {
        Debug.Log("NotRightWifiController OnApplicationFocus " + focus);
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// 退出
    /// </summary>
    public void Quit()
    {

        // The client is closed only if a JieLi device exists and reports connected; otherwise the
        // app quits directly.
        if (JLRemoteDevice.GetInstance() != null && JLRemoteDevice.GetInstance().isConnected)
        {
            JLRemoteDevice.GetInstance().CloseClient();
        }
        Application.Quit();
    }


    public void OnNetworkStatusChanged()
    {
    }
}
