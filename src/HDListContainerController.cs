using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The media browser's list screen.
/// </summary>
public class HDListContainerController : MonoBehaviour
{
    public ListView listView;
    public bool editedMode;
    public Button exportButton;
    public FtpFile[] ftpFiles;

    public void SetPaths(List<string> paths)
    {
    }

    public void ToggleActionButton()
    {
    }
}
