using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;

namespace keymanagerV2win_ver2.ResourceDictionaries
{ 
    public partial class CommonStyleResource : ResourceDictionary
    {

    }


}
