/*
 * Reads the device's MAC addresses once at construction and shows them. It gets a buffer from
 * Connection sized for "macAddress", lets getMacAddress fill it, and parses the text as a JSON
 * array into MacAddressList. The OK command only closes the window.
 */
using keymanagerV2win_ver2.Modules;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using Newtonsoft.Json;

namespace keymanagerV2win_ver2.ViewModels
{
    /// <summary>
    /// MacAddressInformationWindowのViewModelクラスです
    /// </summary>
    public class MacAddressInformationWindowViewModel : ViewModelBase
    {
        #region 定義
        /// <summary>
        /// MACアドレス情報
        /// </summary>
        public List<MacAddressInfo> MacAddressList { get; }

        /// <summary>
        /// 「OK」ボタン
        /// </summary>
        public DelegateCommand<Window> OKCommand { get; }
        #endregion
        #region コンストラクタ
        /// <summary>
        /// 初期化です
        /// </summary>
        public MacAddressInformationWindowViewModel()
        {
            // The command parameter is the window to close.
            OKCommand = new DelegateCommand<Window>(OKButtonDelegate);

            Connection connection = new Connection();
            StringBuilder sb = connection.GetStringLength("macAddress");
            // Fills the buffer that the next lines parse.
            ConfigWindowViewModel.getMacAddress(sb);

            // The text is a JSON array of MacAddressInfo.
            MacAddressList = JsonConvert.DeserializeObject<List<MacAddressInfo>>(sb.ToString());
        }
        #endregion
        # region 処理
        /// <summary>「OK」ボタン押下時の処理
        /// </summary>
        private void OKButtonDelegate(Window window)
        {
            Logger.AddButtonClickLog("MacAddressInformationWindow", "OKButton");
            // DialogResult can only be set on a window opened with ShowDialog; false marks the
            // dialog as not accepted.
            window.DialogResult = false;
            window.Close();

            return;
        }
        # endregion
    }
}
