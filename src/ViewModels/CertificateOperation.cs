/*
 * Enumerates the actions that can be taken on a certificate.
 */
namespace keymanagerV2win_ver2.ViewModels
{
    internal enum CertificateOperation
    {
        Detail,
        CertificateDelete,
        Withdrawal,
        RequestDelete,
        ReApply,
        Update,
    }
}
