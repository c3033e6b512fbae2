/*
 * Fills the system information window with the computer name, serial number and vendor name
 * reported by the native KeyManagerCtrl.dll. The constructor gets a StringBuilder from
 * Connection.GetStringLength keyed by "systemInformation" and has the native getSystemInformation
 * function write JSON into it. That JSON is deserialized into SystemInformation and its three
 * fields are copied out. The values are fixed at construction and exposed through read-only
 * properties.
 */
using keymanagerV2win_ver2.Modules;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using Newtonsoft.Json;

namespace keymanagerV2win_ver2.ViewModels
{
    /// <summary>
    /// SystemInformationWindowのViewModelクラスです
    /// </summary>
    public class SystemInformationWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Cdecl must match the native export; the StringBuilder is marshaled as a writable
        /// character buffer that the native code fills.
        /// </summary>
        [DllImport("KeyManagerCtrl.dll",CallingConvention = CallingConvention.Cdecl)]
        public static extern void getSystemInformation(StringBuilder sb);

        #region 定義
        /// <summary>
        /// システム情報
        /// </summary>
        private string _computerName;
        public string computerNameValue
        {
            get { return _computerName; }
        }
        
        private string _serialNumber;
        public string serialNumberValue
        {
            get { return _serialNumber; }
        }

        private string _vendorName;
        public string vendorNameValue
        {
            get { return _vendorName; }
        }

        /// <summary>
        /// 「OK」ボタン
        /// </summary>
        public DelegateCommand<Window> OKCommand { get; }
        #endregion
        #region コンストラクタ
        /// <summary>
        /// 初期化です
        /// </summary>
        public SystemInformationWindowViewModel()
        {
            OKCommand = new DelegateCommand<Window>(OKButtonDelegate);

            Connection connection = new Connection();
            StringBuilder sb = connection.GetStringLength("systemInformation");
            // The native call writes into sb in place and cannot grow it, so the capacity set
            // before the call bounds the text returned.
            getSystemInformation(sb);

            SystemInformation systemInformation = JsonConvert.DeserializeObject<SystemInformation>(sb.ToString());
            _computerName = systemInformation.computerName;
            _serialNumber = systemInformation.serialNumber;
            _vendorName = systemInformation.vendorName;
        }
        #endregion
        # region 処理
        /// <summary>「OK」ボタン押下時の処理
        /// </summary>
        private void OKButtonDelegate(Window window)
        {
            Logger.AddButtonClickLog("SystemInformationWindow", "OKButton");
            // Setting DialogResult requires the window to have been opened with ShowDialog,
            // otherwise WPF throws; false tells the caller the window was dismissed.
            window.DialogResult = false;
            window.Close();
            
            return;
        }
        # endregion
    }
}
