namespace keymanagerV2win_ver2.Modules
{
    public class CertificateManager
    {
    }
}
