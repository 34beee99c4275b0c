using UnityEngine;

/// <summary>
/// Places list items in a grid of columns, row after row from the top left of the list's content,
/// each cell the item's own size, and grows the content to hold the rows.
/// </summary>
public class TableLayoutManager : MonoBehaviour
{
    public int columns = 3;
    public float spacing = 10;

    public void SetPosition(RectTransform item, int index)
    {
        ListView listView = GetComponent<ListView>();
        Vector2 cell = item.sizeDelta;
        int row = index / columns;
        item.anchorMin = item.anchorMax = item.pivot = new Vector2(0, 1);
        item.localScale = Vector3.one;
        item.anchoredPosition = new Vector2(listView.paddingLeft + (index % columns) * (cell.x + spacing),
            -(listView.paddingTop + row * (cell.y + spacing)));
        float height = listView.paddingTop + (row + 1) * cell.y + row * spacing + listView.paddingBottom;
        if (listView.content.sizeDelta.y < height) {
            listView.content.sizeDelta = new Vector2(listView.content.sizeDelta.x, height);
        }
    }
}
