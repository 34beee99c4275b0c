using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The area where a finger draws a path for the drone to fly: the right half of the screen, or the
/// left half when rightAreaDraw is off. The path is the touch's screen points; when the finger
/// lifts, the little drone (moveOnPath) flies it.
/// </summary>
public class UILineRenderer : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    public bool rightAreaDraw;
    public MoveOnPath moveOnPath;

    private readonly List<Vector2> points = new List<Vector2>();

    void OnEnable()
    {
        RectTransform area = GetComponent<RectTransform>();
        RectTransform screen = transform.parent as RectTransform;
        if (screen != null)
        {
            float width = screen.sizeDelta.x / 2;
            area.sizeDelta = new Vector2(width, screen.sizeDelta.y);
            area.anchoredPosition = new Vector2(rightAreaDraw ? width / 2 : -width / 2, 0);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        points.Clear();
        points.Add(eventData.position);
    }

    public void OnDrag(PointerEventData eventData)
    {
        points.Add(eventData.position);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (points.Count > 1 && moveOnPath != null)
        {
            moveOnPath.Move(points.ToArray());
        }
    }

    /// <summary>
    /// Clears the drawn path.
    /// </summary>
    public void Reset()
    {
        points.Clear();
    }
}
