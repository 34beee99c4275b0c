// The media scenes (MediaBrowser, jhMediaBrowser, jhMediaBrowser1): the media browser with its
// phone and TF-card buttons and counts, its list screen (off the screen's right edge until shown)
// and its prefabs: list item, image preview, toast and HUDs.
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

public static partial class Scenes
{
    static void MediaBrowser()
    {
        // The device is made only when GetInstance returns null, so a device left by an earlier
        // scene is reused.
        if (JLRemoteDevice.GetInstance() == null)
        {
            // The browser reads the card state from the JieLi device, kept across scenes once made.
            new GameObject("JLRemoteDevice").AddComponent<JLRemoteDevice>();
        }
        Transform canvas = Canvas();
        GameObject root = UI("HDMediaBrowser", canvas, 1280, 720);
        root.AddComponent<NativeHelper>();
        HDMediaBrowserController browser = root.AddComponent<HDMediaBrowserController>();
        // The back button sits under root, while the list's own back button hides only the list.
        Button("BackButton", root.transform, () => LoadManager.Instance.Back(false), "Back");
        GameObject images = UI("PhoneImageWrapper", root.transform);
        Button("ImageButton", images.transform, browser.ShowImageList, "Photos");
        // Each count label shares its wrapper with the button that opens that list.
        browser.imageNumberText = Label("ImageNumberText", images.transform);
        GameObject videos = UI("PhoneVideoWrapper", root.transform);
        Button("VideoButton", videos.transform, browser.ShowVideoList, "Videos");
        browser.videoNumberText = Label("VideoNumberText", videos.transform);
        // The TF-card wrappers are stored on the browser, whereas the phone wrappers are only
        // parents for their button and label.
        browser.TFCardImageWrapper = UI("TFCardImageWrapper", root.transform);
        Button("TFCardImageButton", browser.TFCardImageWrapper.transform, browser.ShowTFCardImageList, "TF card photos");
        browser.TFCardVideoWrapper = UI("TFCardVideoWrapper", root.transform);
        Button("TFCardVideoButton", browser.TFCardVideoWrapper.transform, browser.ShowTFCardVideoList, "TF card videos");

        // The list container sits under the canvas, not under root, and fills the full 1280 by 720
        // screen.
        browser.listContainer = UI("ListContainer", canvas, 1280, 720);
        RectTransform slide = browser.listContainer.GetComponent<RectTransform>();
        // Moving offsetMin and offsetMax by the same 1280 shifts the rect one screen width to the
        // right and keeps its size; setting only one of them would stretch or shrink it.
        slide.offsetMin = new Vector2(1280, 0);
        slide.offsetMax = new Vector2(1280, 0);
        HDListContainerController list = browser.listContainer.AddComponent<HDListContainerController>();
        list.browser = browser;
        GameObject view = UI("ListView", browser.listContainer.transform, 1280, 620);
        view.AddComponent<ScrollRect>();
        view.AddComponent<TableLayoutManager>();
        // The list controller and the browser share one ListView instance.
        list.listView = browser.listView = view.AddComponent<ListView>();
        list.listView.viewPort = view.transform;
        // The content starts 1280 wide and zero high; contentRect on the browser points at this
        // same rect.
        list.listView.content = browser.contentRect = UI("Content", view.transform, 1280, 0).GetComponent<RectTransform>();
        list.listView.content.anchoredPosition = new Vector2(-625, 310);
        list.listView.paddingTop = 10;
        // The ScrollRect scrolls the rect the ListView fills, so the two stay in step.
        view.GetComponent<ScrollRect>().content = list.listView.content;
        Button("ListBackButton", browser.listContainer.transform, browser.HideImageList, "Back");
        Button("EditButton", browser.listContainer.transform, list.ToggleActionButton, "Edit");
        list.actionGroup = UI("ActionGroup", browser.listContainer.transform);
        Button("DeleteButton", list.actionGroup.transform, list.OnDeleteClick, "Delete");
        list.exportButton = Button("ExportButton", list.actionGroup.transform, list.OnExportClick, "Export");
        // The Delete and Export buttons stay hidden until the Edit button toggles the group on.
        list.actionGroup.SetActive(false);

        browser.itemPrefab = ItemPrefab();
        browser.imagePreviewPrefab = PreviewPrefab();
        browser.toastPrefab = ToastPrefab();
        browser.hudPrefab = HudPrefab("HUD");
        browser.hudWithActionPrefab = HudPrefab("HUDWithAction");
        // The two HUD prefabs differ only in this ActionButton, which is added to the
        // HUDWithAction prefab alone.
        Button("ActionButton", browser.hudWithActionPrefab.transform);
    }

    static GameObject ItemPrefab()
    {
        GameObject item = EngineHost.CreatePrefab("ListItem");
        // Each list item is 400 by 250.
        item.AddComponent<RectTransform>().sizeDelta = new Vector2(400, 250);
        item.AddComponent<RawImage>();
        item.AddComponent<Button>();
        ListItem listItem = item.AddComponent<ListItem>();
        listItem.nameText = Label("Name", item.transform);
        listItem.topGroup = UI("TopGroup", item.transform).AddComponent<CanvasGroup>();
        listItem.topMsgText = Label("TopMsg", listItem.topGroup.transform);
        listItem.checkbox = UI("Checkbox", item.transform).AddComponent<Image>();
        listItem.checkedImage = Sprite("checked");
        // The chained assignment makes the unchecked sprite the checkbox's starting image, and the
        // checkbox itself starts hidden.
        listItem.uncheckedImage = listItem.checkbox.sprite = Sprite("unchecked");
        listItem.checkbox.gameObject.SetActive(false);
        return item;
    }

    static GameObject PreviewPrefab()
    {
        GameObject preview = EngineHost.CreatePrefab("ImagePreview");
        preview.AddComponent<RectTransform>();
        preview.AddComponent<NativeHelper>();
        ImagePreview imagePreview = preview.AddComponent<ImagePreview>();
        UI("Image", preview.transform).AddComponent<RawImage>();
        // With a null action, Button adds no listener, so these two buttons do nothing until
        // something else wires them.
        imagePreview.exportButton = Button("ExportButton", preview.transform, null, "Export");
        imagePreview.delButton = Button("DeleteButton", preview.transform, null, "Delete");
        return preview;
    }

    static GameObject HudPrefab(string name)
    {
        GameObject hud = EngineHost.CreatePrefab(name);
        hud.AddComponent<HUD>();
        Label("Text", hud.transform);
        return hud;
    }
}
