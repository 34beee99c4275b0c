/// <summary>
/// The names and answers of the JieLi command link.
/// </summary>
public static class JLCommon
{
    /// <summary>
    /// Request names. Request writes one as the first tab-separated field of a line, and Handle
    /// matches the drone's answer to a waiting callback by the same name.
    /// </summary>
    public const string CMD_APP_REQUEST_CONNECTION = "CMD_APP_REQUEST_CONNECTION";
    public const string CMD_SDCARD_STATE = "CMD_SDCARD_STATE";
    public const string CMD_SDCARD_TAKE_PHOTO = "CMD_SDCARD_TAKE_PHOTO";
    public const string CMD_SDCARD_START_RECORD = "CMD_SDCARD_START_RECORD";
    public const string CMD_SDCARD_STOP_RECORD = "CMD_SDCARD_STOP_RECORD";
    public const string CMD_RT_STREAM_OPEN = "CMD_RT_STREAM_OPEN";
    public const string CMD_RT_STREAM_CLOSE = "CMD_RT_STREAM_CLOSE";

    /// <summary>
    /// Answers arrive as a message's arguments, mostly the first one. Handle sets isVerified only
    /// for ARGS_ACCEPTED.
    /// </summary>
    public const string ARGS_ACCEPTED = "ARGS_ACCEPTED";
    public const string ARGS_DEVICE_HAS_TAKEN = "ARGS_DEVICE_HAS_TAKEN";
    public const string ARGS_SDCARD_ONLINE = "ARGS_SDCARD_ONLINE";
    public const string ARGS_SDCARD_OFFLINE = "ARGS_SDCARD_OFFLINE";
    public const string ARGS_SDCARD_OUTMEMORY = "ARGS_SDCARD_OUTMEMORY";
    /// <summary>
    /// Values of sdCardRecordState. They come from the second argument of a state answer, or are
    /// set after a record start or stop succeeds.
    /// </summary>
    public const string ARGS_IN_RECORDING = "ARGS_IN_RECORDING";
    public const string ARGS_NOT_RECORDING = "ARGS_NOT_RECORDING";
    public const string ARGS_TAKE_PHOTO_SUCCESS = "ARGS_TAKE_PHOTO_SUCCESS";
    public const string ARGS_START_RECORD_SUCCESS = "ARGS_START_RECORD_SUCCESS";
    public const string ARGS_STOP_RECORD_SUCCESS = "ARGS_STOP_RECORD_SUCCESS";
    /// <summary>
    /// StartRTPlay sends one of these sizes; 1080 replaces VGA only when JLBridge.is1080 is on.
    /// </summary>
    public const string ARGS_RT_STREAM_VGA = "ARGS_RT_STREAM_VGA";
    public const string ARGS_RT_STREAM_720P = "ARGS_RT_STREAM_720P";
    public const string ARGS_RT_STREAM_1080 = "ARGS_RT_STREAM_1080";
    public const string ARGS_HD_SUPPORTED = "ARGS_HD_SUPPORTED";
}
