/*
 * Store choice: no, user or computer; no is the default 0.
 */
namespace keymanagerV2win_ver2.ViewModels
{
    internal enum SelectStore
    {
        no,
        user,
        computer,
    }
}
