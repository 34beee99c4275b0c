using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The data link to the drone.
/// </summary>
public class CustomDataClient : MonoBehaviour
{
    public bool pause;
    public UnityEvent<byte[]> m_OnRecvEvent = new UnityEvent<byte[]>();

    public void InitSocket()
    {
    }

    public void Send(string hex)
    {
    }
}
