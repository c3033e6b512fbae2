using keymanagerV2win_ver2.Modules;

namespace keymanagerV2win_ver2.ViewModels
{
    public class InvitationPageViewModel : ViewModelBase
    {
    }
}
