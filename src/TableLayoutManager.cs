using UnityEngine;

/// <summary>
/// Places list items in a grid.
/// </summary>
public class TableLayoutManager : MonoBehaviour
{
    public void SetPosition(RectTransform item, int index)
    {
    }
}
