/*
 * Highlights one of three text labels as the selected choice; SetCurSeleted changes the highlight
 * silently, while OnFirstTouch also raises changedEvent with the chosen index.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class QCSelected : MonoBehaviour
{
    public Color normalColor;
    public Color SelectedColor;

    public Text[] labs;

    private int curSelected;

    [System.Serializable]
    public class ValueChangedEvent : UnityEvent<int> { }

    public ValueChangedEvent changedEvent = new ValueChangedEvent();


    // Use this for initialization
    void Start()
    {
        updateState();
    }

    public void SetCurSeleted(int flag)
    {
        curSelected = flag;
        updateState();
    }

    /// <summary>
    /// Colors only labs 0 to 2, so labs needs at least three entries; an index outside that range
    /// leaves all three in normalColor.
    /// </summary>
    void updateState()
    {
        for (int i = 0; i < 3; i++)
        {
            Text qcLab = labs[i];
            if (i == curSelected)
            {
                qcLab.color = SelectedColor;
            }
            else
            {
                qcLab.color = normalColor;
            }

        }
    }

    public void OnFirstTouch(int tag)
    {
        curSelected = tag;
        updateState();
        if (changedEvent != null)
        {
            changedEvent.Invoke(tag);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

}
