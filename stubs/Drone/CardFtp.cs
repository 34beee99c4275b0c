// Part of the drone stand-in (see Program.cs).
public static class CardFtp
{
    public static void Start()
    {
    }
}
