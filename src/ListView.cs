/*
 * Keeps textures only for list items near the visible area. Each frame when scrolling has stopped
 * and nothing is touched, textures far off screen are released and one nearby empty item is filled
 * through the textureForIndex callback. AddItem places items in order through the layout manager.
 * Clear destroys them all.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class ListView : MonoBehaviour {
    /// <summary>
    /// Called with the item's index and its RawImage so the caller can load that item's picture
    /// into it.
    /// </summary>
    public delegate void TextureForIndex(int index, RawImage rawImage);
    public TextureForIndex textureForIndex;
    public Transform viewPort;
    public RectTransform content;
    public float paddingTop = 0;
    public float paddingLeft = 0;
    public float paddingRight = 0;
    public float paddingBottom = 0;

    public List<GameObject> itemList = new List<GameObject>();
    public TableLayoutManager layoutManager;

    private ScrollRect scrollRect;
    private Vector2 scrollPos = Vector2.zero;
    /// <summary>
    /// Holds the previous frame's scroll value; when it equals scrollPos, the list did not move
    /// during the last frame.
    /// </summary>
    private Vector2 preScrollPos = Vector2.zero;
    private Canvas canvas;
    private float contentHeight;
    /// <summary>
    /// Set between TouchDown and TouchUp so that textures are neither loaded nor released while a
    /// drag is in progress.
    /// </summary>
    private bool touched;
    // Use this for initialization
    void Start() {
        layoutManager = GetComponent<TableLayoutManager>();
        scrollRect = GetComponent<ScrollRect>();
        scrollRect.onValueChanged.AddListener((pos)=> {
            scrollPos = pos;
        });
        canvas = GameObject.Find("Canvas").GetComponent<Canvas>();
    }

    public void TouchDown() {
        Debug.Log("TouchDown");
        touched = true;
    }
    public void TouchUp() {
        touched = false;
    }

    private void UpdateViews() {

    }

    // Update is called once per frame
    void Update() {
        if (preScrollPos.x == scrollPos.x && preScrollPos.y == scrollPos.y && !touched) {
            for (var i = 0; i < itemList.Count; i++) {
                var go = itemList[i];
                var rect = go.GetComponent<RectTransform>();
                Vector2 pos;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, rect.position, null, out pos);
                // Items outside a band of 375 units above and below the canvas centre are
                // released; at pos.y 500 with height 100, 500 - 100 = 400 > 375, so it is
                // released.
                if ((pos.y - rect.rect.size.y) > 375f || pos.y < -375f) {
                    if (go.GetComponent<RawImage>().texture != null) {
                        go.GetComponent<RawImage>().texture = null;
                        // Frees the texture that the item has just dropped.
                        Resources.UnloadUnusedAssets();
                    }
                } else {
                    if (go.GetComponent<RawImage>().texture == null) {
                        // The 1x1 placeholder marks the item as requested, so later frames do not
                        // call the callback for it again.
                        go.GetComponent<RawImage>().texture = new Texture2D(1, 1, TextureFormat.RGB24, false);
                        if (textureForIndex != null) {
                            textureForIndex(i, go.GetComponent<RawImage>());
                            // Stopping after one callback loads at most one item per frame.
                            break;
                        }
                    }
                }
            }
        }
        preScrollPos = scrollPos;
	}

    public void AddItem(GameObject item) {
        RectTransform rt = item.GetComponent<RectTransform>();
        if (rt != null) {
            item.transform.SetParent(content.gameObject.transform);
            // The current count is the new item's index, so the position is set before the item is
            // added to the list.
            layoutManager.SetPosition(rt, itemList.Count);
            itemList.Add(item);
        }
    }
    public void Clear() {
        foreach(var go in itemList) {
            Debug.Log("Destroy item");
            DestroyImmediate(go);
        }
        itemList.Clear();
        // Resets the scrollable area to zero size once all items are gone.
        content.sizeDelta = new Vector2(0, 0);
        Resources.UnloadUnusedAssets();
    }
}
