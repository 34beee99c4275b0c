/// <summary>
/// The drone's camera chip, told from the WiFi name.
/// </summary>
public enum HardwardType
{
    None,
    JieLi,
    Realtek
}
