using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Moves the little drone along the drawn path.
/// </summary>
public class MoveOnPath : MonoBehaviour
{
    public UnityEvent onMoveStarted = new UnityEvent();
    public UnityEvent<Vector2> onMoveUpdate = new UnityEvent<Vector2>();
    public UnityEvent onMoveEnded = new UnityEvent();

    public void Hide()
    {
    }
}
