using UnityEngine;

/// <summary>
/// The recording indicator with its timer.
/// </summary>
public class RecordGroup : MonoBehaviour
{
    public bool isCardRecord;
    public float recordingTime;

    public void StartRecord()
    {
    }

    public void StopRecord()
    {
    }
}
