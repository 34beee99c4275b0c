using UnityEngine;

/// <summary>
/// Side menu that loads the media, settings, help and main scenes.
/// </summary>
public class jhLeftSide : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }
    //图片浏览
    public void openMedia()
    {
        LoadManager.Instance.LoadSceneSync("jhMediaBrowser");
    }
    //设置
    public void openSetting()
    {
        LoadManager.Instance.LoadSceneSync("jhSettings");
    }
    //帮助
    public void openHelp()
    {
        LoadManager.Instance.LoadSceneSync("jhHelp");
    }
    //back
    public void openBack()
    {
        LoadManager.Instance.LoadSceneSync("jhMainScene");
    }


    // Update is called once per frame
    void Update()
    {

    }
}
