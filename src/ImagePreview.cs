/*
 * Shows an image as a full-screen panel and offers delete and export actions for it. Show attaches
 * the panel to the object named "Canvas", stretches it, brings it to the front and fits the child
 * RawImage to a height of 750 units while keeping the texture's aspect ratio. Delete first asks
 * for confirmation through a native dialog. Only one of the dialog's answers raises onDelete.
 * Export raises onExport directly.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
public class ImagePreview : MonoBehaviour {
    [SerializeField] public DeleteEvent onDelete;
    [SerializeField] public ExportEvent onExport;
    public Texture2D texture;
    public Button exportButton;
    public Button delButton;
    [Serializable]
    public class DeleteEvent : UnityEvent {

    }
    [Serializable]
    public class ExportEvent : UnityEvent {

    }
    // Use this for initialization
    void Start () {
        Destroy(exportButton.gameObject);
    }
    // Update is called once per frame
    void Update () {
    }
    public void Hide() {
        Debug.Log("Hide");
        gameObject.SetActive(false);
        DestroyImmediate(gameObject);
    }
    public void Show() {
        Debug.Log("ImagePreview Show");
        var canvas = GameObject.Find("Canvas").GetComponent<Transform>();
        gameObject.transform.SetParent(canvas);
        var rect = gameObject.GetComponent<RectTransform>();
        // Zeroing both offsets makes the rect match its anchor area, so with stretched anchors the
        // panel covers the whole canvas.
        rect.offsetMax = new Vector2(0f, 0f);
        rect.offsetMin = new Vector2(0f, 0f);
        rect.localScale = new Vector3(1f, 1f, 1f);
        // As the last child it is drawn on top of every other canvas child.
        transform.SetAsLastSibling();

        var img = gameObject.GetComponentInChildren<RawImage>();
        img.texture = texture;
        // Dividing by the height needs texture set beforehand; a 1000x1500 texture gives r = 0.5
        // and a 500x750 image.
        var r = 750.0f / texture.height;
        img.GetComponent<RectTransform>().sizeDelta = new Vector2(texture.width * r, 750);
        Debug.Log("ImagePreview Show Finished scale: " + r);
    }
    public void OnDeleteClick() {
        // The listener is attached before the dialog opens so the answer is caught; only index 1
        // raises onDelete.
        GetComponent<NativeHelper>().onClickIndex.AddListener((index)=> {
            if (index == 1) {
                onDelete.Invoke();
            }
        });
        string msg = I18n.Instance.s("DeleteMsg");
        string cancel = I18n.Instance.s("Cancel");
        string delete = I18n.Instance.s("Delete");
        GetComponent<NativeHelper>().ShowDialog(string.Empty, msg, cancel, delete);       
    }
    public void OnExportClick() {
        onExport.Invoke();
    }
}
