using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The recording indicator with its timer: shows recordingTime, which the controller counts, as
/// minutes and seconds in its Text while recording.
/// </summary>
public class RecordGroup : MonoBehaviour
{
    public bool isCardRecord;
    public float recordingTime;

    bool counting;

    public void StartRecord()
    {
        counting = true;
        Update();
    }

    public void StopRecord()
    {
        counting = false;
    }

    void Update()
    {
        if (counting)
        {
            int seconds = (int)recordingTime;
            GetComponentInChildren<Text>().text = string.Format("{0:00}:{1:00}", seconds / 60, seconds % 60);
        }
    }
}
