using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A trim bar: a value from -maxValue to maxValue, moved one step at a time by its two buttons
/// (AddSeek, ReduceSeek), which tell onValueChanged.
/// </summary>
public class Seekbar : MonoBehaviour
{
    public int maxValue = 10;
    public UnityEvent<int> onValueChanged = new UnityEvent<int>();

    private int currentValue;

    public int CurrentValue
    {
        get { return currentValue; }
        set { currentValue = Mathf.Clamp(value, -maxValue, maxValue); }
    }

    public void AddSeek()
    {
        Seek(1);
    }

    public void ReduceSeek()
    {
        Seek(-1);
    }

    void Seek(int step)
    {
        int before = currentValue;
        CurrentValue = currentValue + step;
        if (currentValue != before)
        {
            onValueChanged.Invoke(currentValue);
        }
    }
}
