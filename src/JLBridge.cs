namespace JL
{
    /// <summary>
    /// Switches of the JieLi live stream: 1080 mode, read by the live view when it asks for the
    /// stream, and export, which the media browser's export sets.
    /// </summary>
    public static class JLBridge
    {
        public static bool is1080;
        public static bool isExport;

        public static void Open1080(bool open)
        {
            is1080 = open;
        }

        public static void SetIsExport(bool export)
        {
            isExport = export;
        }
    }
}
