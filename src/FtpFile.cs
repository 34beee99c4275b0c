/// <summary>
/// A file on the drone's TF card.
/// </summary>
public class FtpFile
{
    public string name;
    public string path;
}
