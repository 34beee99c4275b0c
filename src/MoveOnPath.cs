using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Moves the little drone along the drawn path at speed screen points a second: onMoveStarted,
/// then onMoveUpdate with the drone's screen point every frame, then onMoveEnded at the path's end.
/// </summary>
public class MoveOnPath : MonoBehaviour
{
    public UnityEvent onMoveStarted = new UnityEvent();
    public UnityEvent<Vector2> onMoveUpdate = new UnityEvent<Vector2>();
    public UnityEvent onMoveEnded = new UnityEvent();
    public float speed = 200;

    private Vector2[] path;
    private int next;

    public void Move(Vector2[] points)
    {
        path = points;
        next = 1;
        transform.position = path[0];
        onMoveStarted.Invoke();
        onMoveUpdate.Invoke(path[0]);
    }

    void Update()
    {
        if (path == null)
        {
            return;
        }
        Vector2 at = transform.position;
        float step = speed * Time.deltaTime;
        while (next < path.Length && Vector2.Distance(at, path[next]) <= step)
        {
            step -= Vector2.Distance(at, path[next]);
            at = path[next++];
        }
        if (next < path.Length)
        {
            at += (path[next] - at).normalized * step;
        }
        transform.position = at;
        onMoveUpdate.Invoke(at);
        if (next >= path.Length)
        {
            path = null;
            onMoveEnded.Invoke();
        }
    }

    /// <summary>
    /// Stops the move and hides the little drone.
    /// </summary>
    public void Hide()
    {
        path = null;
        gameObject.SetActive(false);
    }
}
