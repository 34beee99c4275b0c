using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The media browser's list screen: one item per path, each item's picture loaded when it comes
/// into view, a touched photo opened in an ImagePreview, and an edit mode in which the selected
/// items are deleted or exported to the phone's gallery.
/// A path is a file of the media folder, or on a TF-card list a path on the card whose local copy
/// is the photo in the media folder or the video's thumbnail in the preview folder.
/// </summary>
public class HDListContainerController : MonoBehaviour
{
    public ListView listView;
    public bool editedMode;
    public Button exportButton;
    public FtpFile[] ftpFiles;
    public HDMediaBrowserController browser;
    // The delete and export buttons, shown in edit mode.
    public GameObject actionGroup;

    private List<string> paths = new List<string>();

    public void SetPaths(List<string> paths)
    {
        exportButton.gameObject.SetActive(true);
        Fill(paths);
    }

    private void Fill(List<string> paths)
    {
        this.paths = paths;
        listView.Clear();
        listView.textureForIndex = (index, rawImage) => {
            Texture2D texture = LoadTexture(PicturePath(this.paths[index]));
            if (texture != null) {
                rawImage.texture = texture;
            }
        };
        foreach (string path in paths) {
            GameObject go = Instantiate(browser.itemPrefab);
            go.name = Path.GetFileName(path);
            ListItem item = go.GetComponent<ListItem>();
            item.nameText.text = go.name;
            go.GetComponent<Button>().onClick.AddListener(() => OnItemClick(item));
            listView.AddItem(go);
        }
    }

    public void ToggleActionButton()
    {
        editedMode = !editedMode;
        actionGroup.SetActive(editedMode);
        foreach (GameObject go in listView.itemList) {
            ListItem item = go.GetComponent<ListItem>();
            item.selectionMode = editedMode;
            if (item.isSelected) {
                item.toggle();
            }
            item.checkbox.gameObject.SetActive(editedMode);
        }
    }

    void OnItemClick(ListItem item)
    {
        if (item.selectionMode) {
            item.toggle();
            return;
        }
        string path = paths[listView.itemList.IndexOf(item.gameObject)];
        Texture2D texture = IsPhoto(path) ? LoadTexture(LocalPath(path)) : null;
        if (texture == null) {
            return;
        }
        ImagePreview preview = Instantiate(browser.imagePreviewPrefab).GetComponent<ImagePreview>();
        preview.texture = texture;
        preview.onDelete.AddListener(() => {
            Delete(new List<string> { path });
            preview.Hide();
        });
        preview.Show();
    }

    public void OnDeleteClick()
    {
        List<string> selected = Selected();
        if (selected.Count == 0) {
            return;
        }
        NativeHelper native = browser.GetComponent<NativeHelper>();
        native.onClickIndex.AddListener((index) => {
            if (index == 1) {
                ToggleActionButton();
                Delete(selected);
            }
        });
        native.ShowDialog(string.Empty, I18n.Instance.s("DeleteMsg"), I18n.Instance.s("Cancel"), I18n.Instance.s("Delete"));
    }

    /// <summary>
    /// Copies the selected files into the phone's gallery (DCIM/productName in the storage folder)
    /// and has the media scanner scan each copy.
    /// </summary>
    public void OnExportClick()
    {
        NativeHelper native = browser.GetComponent<NativeHelper>();
        string gallery = Path.Combine(native.GetStorageDirectory(), "DCIM", Application.productName);
        Directory.CreateDirectory(gallery);
        foreach (string path in Selected()) {
            string target = Path.Combine(gallery, Path.GetFileName(LocalPath(path)));
            File.Copy(LocalPath(path), target, true);
            native.ScanMediaFile(target);
        }
        ToggleActionButton();
    }

    private List<string> Selected()
    {
        List<string> selected = new List<string>();
        for (int i = 0; i < listView.itemList.Count; i++) {
            if (listView.itemList[i].GetComponent<ListItem>().isSelected) {
                selected.Add(paths[i]);
            }
        }
        return selected;
    }

    private void Delete(List<string> deleted)
    {
        foreach (string path in deleted) {
            File.Delete(LocalPath(path));
        }
        Fill(paths.FindAll(path => !deleted.Contains(path)));
        browser.OnDeleteFile();
    }

    private static bool IsPhoto(string path)
    {
        return path.ToLower().EndsWith("jpg");
    }

    // The file on the phone that the path stands for.
    private string LocalPath(string path)
    {
        if (browser.browserMode == HDMediaBrowserController.BrowserMode.Phone) {
            return path;
        }
        return PicturePath(path);
    }

    // The picture shown for the path: the photo, or the video's thumbnail.
    private string PicturePath(string path)
    {
        string name = Path.GetFileName(path);
        if (!IsPhoto(name)) {
            return browser.previewPath + "/" + name + ".jpg";
        }
        return browser.browserMode == HDMediaBrowserController.BrowserMode.Phone ? path : browser.mediaPath + "/" + name;
    }

    private static Texture2D LoadTexture(string file)
    {
        if (!File.Exists(file)) {
            return null;
        }
        Texture2D texture = new Texture2D(1, 1);
        texture.LoadImage(File.ReadAllBytes(file));
        return texture;
    }
}
