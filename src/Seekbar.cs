using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A trim bar: a value from -maxValue to maxValue, moved one step at a time.
/// </summary>
public class Seekbar : MonoBehaviour
{
    public int maxValue = 10;
    public UnityEvent<int> onValueChanged = new UnityEvent<int>();

    public int CurrentValue { get; set; }

    public void AddSeek()
    {
    }

    public void ReduceSeek()
    {
    }
}
