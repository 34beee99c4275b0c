/// <summary>
/// The names and answers of the JieLi command link.
/// </summary>
public static class JLCommon
{
    public const string CMD_APP_REQUEST_CONNECTION = "CMD_APP_REQUEST_CONNECTION";
    public const string CMD_SDCARD_STATE = "CMD_SDCARD_STATE";

    public const string ARGS_DEVICE_HAS_TAKEN = "ARGS_DEVICE_HAS_TAKEN";
    public const string ARGS_SDCARD_ONLINE = "ARGS_SDCARD_ONLINE";
    public const string ARGS_SDCARD_OFFLINE = "ARGS_SDCARD_OFFLINE";
    public const string ARGS_SDCARD_OUTMEMORY = "ARGS_SDCARD_OUTMEMORY";
    public const string ARGS_IN_RECORDING = "ARGS_IN_RECORDING";
    public const string ARGS_TAKE_PHOTO_SUCCESS = "ARGS_TAKE_PHOTO_SUCCESS";
    public const string ARGS_START_RECORD_SUCCESS = "ARGS_START_RECORD_SUCCESS";
    public const string ARGS_STOP_RECORD_SUCCESS = "ARGS_STOP_RECORD_SUCCESS";
    public const string ARGS_RT_STREAM_VGA = "ARGS_RT_STREAM_VGA";
    public const string ARGS_RT_STREAM_720P = "ARGS_RT_STREAM_720P";
}
