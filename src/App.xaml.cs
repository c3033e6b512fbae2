using System.Windows;

namespace keymanagerV2win_ver2
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        public static string[] CommandLineArgs;
        public static bool reStartApplicationFlag;
    }
}
