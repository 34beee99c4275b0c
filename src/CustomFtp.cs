/// <summary>
/// The drone's TF card over FTP.
/// </summary>
public class CustomFtp
{
    public CustomFtp(string address, string user, string password)
    {
    }

    public FtpFile[] list(string folder)
    {
        return new FtpFile[0];
    }

    public void download(FtpFile file, string localPath)
    {
    }

    public void tryToDownloadThumbnail(FtpFile file, string localPath)
    {
    }
}
