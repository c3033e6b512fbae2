/*
 * View model for the settings window that connects check boxes, a days field and buttons to the
 * native KeyManagerCtrl.dll through P/Invoke. The constructor loads stored settings while
 * _isInitialized is false, so the notification setters don't write them back. Afterwards each
 * notification change sends all three values through updateSettingNotifyDefaultValue, while the
 * proxy and same-key-set setters write straight through. Commands log clicks and open modal
 * windows or the diagnostic dialog, with _isProcessing dropping overlapping commands. Enter
 * toggles a named check box through the same setters under a separate _isEnterProcessing flag.
 */
using keymanagerV2win_ver2.Modules;
using keymanagerV2win_ver2.Properties;
using keymanagerV2win_ver2.Views;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace keymanagerV2win_ver2.ViewModels
{
    public class ConfigWindowViewModel : ViewModelBase
    {
#region DllIport
        /// <summary>
        /// Native KeyManagerCtrl.dll entry points declared with the Cdecl convention. The flag
        /// getters return one byte, and the constructor treats only the value 1 as true.
        /// </summary>
        [DllImport("KeyManagerCtrl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void getMacAddress(System.Text.StringBuilder macAddress);

        [DllImport("KeyManagerCtrl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Byte getNotUseProxyServerFlag();

        [DllImport("KeyManagerCtrl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void setNotUseProxyServerFlag(bool tl_fNotUse);

        [DllImport("KeyManagerCtrl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Byte getUseSameKeySetFlag();

        [DllImport("KeyManagerCtrl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void setUseSameKeySetFlag(bool tl_fNotUse);

        /// <summary>
        /// Writes its results into three caller-owned unmanaged buffers: one byte for each
        /// notification flag and an Int32 day count. The constructor allocates and frees these
        /// buffers around the call.
        /// </summary>
        [DllImport("KeyManagerCtrl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void getSettingNotifyDefaultValue(IntPtr tl_pfDoNotify_CertIsExpired,
                                                               IntPtr tl_pfDoNotify_CertWillExpire,
                                                               IntPtr tl_pnDays_CertWillExpire);

        [DllImport("KeyManagerCtrl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void setSettingNotifyDefaultValue(bool tl_fDoNotify_CertIsExpired,
                                                               bool tl_fDoNotify_CertWillExpire,
                                                               long tl_nDays_CertWillExpire);

        /// <summary>
        /// Takes the full notification set at once, so every setter that changes one value also
        /// passes the other two from the current fields.
        /// </summary>
        [DllImport("KeyManagerCtrl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void updateSettingNotifyDefaultValue(bool tl_fDoNotify_CertIsExpired,
                           bool tl_fDoNotify_CertWillExpire,
                           long tl_nDays_CertWillExpire);

        [DllImport("KeyManagerCtrl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void deleteCertificate(String tc_pszCertificateID);

        [DllImport("KeyManagerCtrl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void outputDiagReport();

        [DllImport("KeyManagerCtrl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void displayCertificate(String tc_pszCertificateID);

        [DllImport("KeyManagerCtrl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool getVersion(System.Text.StringBuilder tc_pszVersion);
#endregion
#region command
        public DelegateCommand WillNotificationCheckBoxCommand { get; }
        public DelegateCommand NotifycationCheckBoxCommand { get; }
        public DelegateCommand LibraryInfoButtonCommand { get; }
        public DelegateCommand SendDiagnosticInformationButtonCommand { get;  }
        public DelegateCommand PrivacyPolicyButtonCommand { get; }
        public DelegateCommand MacAddressInformationButtonCommand { get; }
        public DelegateCommand SystemInformationButtonCommand { get; }
        public DelegateCommand ProxyCheckBoxCommand { get; }
        public DelegateCommand UseSameKeySetCheckBoxCommand { get; }
        /// <summary>
        /// Receives the name of the check box that had focus when Enter was pressed;
        /// EnterKeyDownDelegate matches four names.
        /// </summary>
        public DelegateCommand<string> EnterKeyDownCommand { get; }
#endregion
#region 変数

        /// <summary>
        /// 有効期限が近づいたらお知らせする
        /// </summary>
        private bool _willNotificationCheck;

        /// <summary>
        /// Backing value for notifying after a certificate has expired; the other notification
        /// setters read it when they push the full set.
        /// </summary>
        private bool _notificationCheck;

        /// <summary>
        /// プロキシ利用設定
        /// </summary>
        private bool _proxyCheck;

        /// <summary>
        /// 複数IDでも同一キーペアを利用する
        /// </summary>
        private bool _useSameKeySetCheck;

        /// <summary>
        /// Day count kept as text for the input box. It is parsed with Int32.Parse only when pushed
        /// to the native library, and it stays null until the constructor assigns it.
        /// </summary>
        private string _notificateDays;

        /// <summary>
        /// UI初期化状態
        /// </summary>
        private bool _isInitialized;

        /// <summary>
        /// 処理中
        /// </summary>
        private bool _isProcessing;

        /// <summary>
        /// エンター処理中
        /// </summary>
        private bool _isEnterProcessing;

        #endregion

#region プロパティ

        /// <summary>
        /// 期限切れ前お知らせチェック状態
        /// </summary>
        public bool WillNotificationCheck
        {
            get
            {
                return _willNotificationCheck;
            }
            set
            {
                // The field and the change notification are always updated. The native write is
                // skipped while the constructor is still loading values or while another command
                // holds _isProcessing.
                _willNotificationCheck = value;
                if (_isInitialized && !_isProcessing)
                {
                    // Setting the flag also stops a nested setter call from writing a second time.
                    // The indicator is shown for the length of the native call.
                    _isProcessing = true;
                    ConfigWindowIndicator = Visibility.Visible;
                    updateSettingNotifyDefaultValue(_notificationCheck, value, Int32.Parse(_notificateDays));
                    ConfigWindowIndicator = Visibility.Hidden;
                    _isProcessing = false;
                }
                OnPropertyChanged("WillNotificationCheck");
            }
        }

        /// <summary>
        /// 期限切れお知らせチェック状態
        /// </summary>
        public bool NotificationCheck
        {
            get
            {
                return _notificationCheck;
            }
            set
            {
                _notificationCheck = value;
                if (_isInitialized && !_isProcessing)
                {
                    _isProcessing = true;

                    ConfigWindowIndicator = Visibility.Visible;
                    // Same pattern as WillNotificationCheck, passing the new value first, then the
                    // current will-expire flag and the parsed days.
                    updateSettingNotifyDefaultValue(value, _willNotificationCheck, Int32.Parse(_notificateDays));
                    ConfigWindowIndicator = Visibility.Hidden;
                    _isProcessing = false;

                }
                OnPropertyChanged("NotificationCheck");
            }
        }

        /// <summary>
        /// プロキシ利用設定ボタンチェック状態
        /// </summary>
        public bool ProxyCheck
        {
            get
            {
                return _proxyCheck;
            }
            set
            {
                _proxyCheck = value;
                // Unlike the notification setters, this writes to the native library on every set.
                // That includes the assignment in the constructor, which writes back the value
                // just read.
                setNotUseProxyServerFlag(_proxyCheck);
                OnPropertyChanged("ProxyCheck");
            }
        }
        /// <summary>
        /// 複数IDでも同一キーペアを利用する保持
        /// </summary>
        public bool UseSameKeySetCheck
        {
            get
            {
                return _useSameKeySetCheck;
            }
            set
            {
                _useSameKeySetCheck = value;
                // Same write-through behavior as ProxyCheck, applied to the same-key-set flag.
                setUseSameKeySetFlag(_useSameKeySetCheck);
                OnPropertyChanged("UseSameKeySetCheck");
            }
        }

        /// <summary>
        ///  何日前に通知を送るか
        /// </summary>
        public string NotificateDays
        {
            get
            {
                return _notificateDays;
            }
            set
            {
                // Equal text is ignored, so repeated sets make no native call and raise no change
                // notification.
                if (_notificateDays != value)
                {
                    _notificateDays = value;
                    if (_isInitialized && !_isProcessing)
                    {
                        _isProcessing = true;

                        ConfigWindowIndicator = Visibility.Visible;
                        // The box's TextChanged handler lets only whole numbers from 1 to 120
                        // through, so the parse does not throw with _isProcessing set.
                        updateSettingNotifyDefaultValue(_notificationCheck, _willNotificationCheck, Int32.Parse(value));
                        ConfigWindowIndicator = Visibility.Hidden;
                        _isProcessing = false;

                    }
                    OnPropertyChanged("NotificateDays");
                }
            }
        }

        /// <summary>
        /// インジケータ
        /// </summary>
        private Visibility _configWindowIndicator = Visibility.Hidden;
        /// <summary>
        /// インジケータを可視化する
        /// </summary>
        public Visibility ConfigWindowIndicator
        {
            get
            {
                return _configWindowIndicator;
            }
            set
            {
                // Raises PropertyChanged only when the visibility actually changes.
                if (_configWindowIndicator != value)
                {
                    _configWindowIndicator = value;
                    OnPropertyChanged("ConfigWindowIndicator");
                }
            }
        }

#endregion

        #region 初期化処理
        public ConfigWindowViewModel()
        {
            // Keeps the setters below from calling updateSettingNotifyDefaultValue while stored
            // values are being loaded.
            _isInitialized = false;
			WillNotificationCheckBoxCommand = new DelegateCommand(WillNotificationCheckBoxDelegate);
            NotifycationCheckBoxCommand = new DelegateCommand(NotifycationCheckBoxDelegate);
            LibraryInfoButtonCommand = new DelegateCommand(LibraryInfoButtonDelegate);
            SendDiagnosticInformationButtonCommand = new DelegateCommand(SendDiagnosticInformationButtonDelegate);
            PrivacyPolicyButtonCommand = new DelegateCommand(PrivacyPolicyButtonDelegate);
            MacAddressInformationButtonCommand = new DelegateCommand(MacAddressInformationButtonDelegate);
            SystemInformationButtonCommand = new DelegateCommand(SystemInformationButtonDelegate);
            ProxyCheckBoxCommand = new DelegateCommand(ProxyCheckBoxCommandDelegate);
            UseSameKeySetCheckBoxCommand = new DelegateCommand(UseSameKeySetCheckBoxCommandDelegate);
            EnterKeyDownCommand = new DelegateCommand<string>(EnterKeyDownDelegate);

            var connection = new Connection();
            var config = connection.GetCustomConfig();
            // One byte for each flag and a larger block for the day count, which is read back as
            // an Int32 from its start.
            IntPtr fNotifyIsExpired = Marshal.AllocHGlobal(1);
            IntPtr fNotifyWillExpire = Marshal.AllocHGlobal(1);
            IntPtr pDays = Marshal.AllocHGlobal(1024);
            getSettingNotifyDefaultValue(fNotifyIsExpired, fNotifyWillExpire, pDays);

            byte isExpired = Marshal.ReadByte(fNotifyIsExpired);
            byte willExpire = Marshal.ReadByte(fNotifyWillExpire);
            // Only a byte of 1 counts as enabled; 0 or any other value reads as false.
            Boolean notifyIsExpired = (isExpired == 1);
            Boolean notifyWillExpire = (willExpire == 1);
            int days = Marshal.ReadInt32(pDays);
            // The buffers are released before the properties are set, since the values have
            // already been copied into locals.
            Marshal.FreeHGlobal(fNotifyIsExpired);
            Marshal.FreeHGlobal(fNotifyWillExpire);
            Marshal.FreeHGlobal(pDays);
            // For a stored count of 30 this sets NotificateDays to "30". Because _isInitialized is
            // still false, none of these three sets reaches the native update call.
            NotificateDays = days.ToString();
            NotificationCheck = notifyIsExpired;
            WillNotificationCheck = notifyWillExpire;

            Byte notUseProxy = getNotUseProxyServerFlag();

            // ProxyCheck is true when the native not-use-proxy flag is 1, so the check box holds
            // the not-use setting.
            ProxyCheck = (notUseProxy == 1);

            byte useSameKeySet = getUseSameKeySetFlag();

            UseSameKeySetCheck = (useSameKeySet == 1);

            // From here on, user changes to the notification properties are pushed to the native
            // library.
            _isInitialized = true;
        }
        #endregion

        #region 出力情報
        /// <summary>
        /// 期限切れ前お知らせチェックボックス
        /// </summary>
        private void WillNotificationCheckBoxDelegate()
        {
            if (_isProcessing)
            {
                return;
            }
            // Only logs the click while holding _isProcessing; the stored value changes through
            // the WillNotificationCheck setter.
            _isProcessing = true;
            Logger.AddButtonClickLog("ConfigWindow", "WillNotificationCheckBox");
            _isProcessing = false;
        }
        /// <summary>
        /// 期限切れお知らせチェックボックス
        /// </summary>
        private void NotifycationCheckBoxDelegate()
        {
            if (_isProcessing)
            {
                return;
            }
            _isProcessing = true;
            Logger.AddButtonClickLog("ConfigWindow", "NotifycationCheckBox");
            _isProcessing = false;
        }

      
        /// <summary>
        /// ライブラリ情報照会ボタン
        /// </summary>
        private void LibraryInfoButtonDelegate()
        {
            if (_isProcessing)
            {
                return;
            }
            _isProcessing = true;
            Logger.AddButtonClickLog("ConfigWindow", "LibraryInfoButton");
            LibraryWindow window = new LibraryWindow();
            // ShowDialog blocks until the library window closes, so _isProcessing stays set and
            // other guarded commands are ignored meanwhile.
            _ = window.ShowDialog();
            _isProcessing = false;
        }
        /// <summary>
        /// 診断情報送信
        /// </summary>
        private void SendDiagnosticInformationButtonDelegate()
        {
            if (_isProcessing)
            {
                return;
            }
            _isProcessing = true;
            Logger.AddButtonClickLog("ConfigWindow", "SendDiagnosticInfoButton");
            //プライバシーポリシーを表示する
            String contents = Resources.privacyPolicyMessage;

            // The link opens the privacy policy through PrivacyPolicyButtonCommand, either by
            // mouse click or by Space through the key binding.
            var link = new Hyperlink { NavigateUri = new Uri(Resources.privacyPolicyUrl) };
            // スペースキーでもハイパーリンクのクリックと同じ動作にする
            var cb = new KeyBinding {Key = System.Windows.Input.Key.Space};
            cb.Command = PrivacyPolicyButtonCommand;
            link.InputBindings.Add(cb);

            link.Inlines.Add(Resources.privacyPolicy);
            link.Command = PrivacyPolicyButtonCommand;
            // The resource message is split on underscores. The first segment goes before the link
            // and the second, if not empty, after it, so for "A_B" the box reads A, the link, then
            // B.
            var str = contents.Split('_');
            var mainWindow = System.Windows.Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w is MainWindow);
            var buttonsmsgbox = new NORDEVANMessageBox();
            // メッセージを表示
            TextBlock TextBlock_Msg;
            TextBlock_Msg = buttonsmsgbox.MessageTextBlock;
            //メッセージを表示時に値を検出してメッセージ欄を切り分ける
            TextBlock_Msg.Inlines.Add(str[0]);
            TextBlock_Msg.Inlines.Add(link);

            if (String.IsNullOrEmpty(str[1]) == false)
            {
                TextBlock_Msg.Inlines.Add(str[1]);
            }


            // Modal box owned by the main window found among the open windows. The diagnostic
            // report is produced only when the user answers OK.
            var result = buttonsmsgbox.show("", "", "info", "GetDiag", mainWindow);

            if (result == MessageBoxResult.OK)
            {
                outputDiagReport();
            }
            _isProcessing = false;
        }
        /// <summary>
        /// プライバシーポリシーボタン
        /// </summary>
        private void PrivacyPolicyButtonDelegate()
        {
            // Runs without checking _isProcessing because it is invoked from the link inside the
            // diagnostic message box, while SendDiagnosticInformationButtonDelegate still holds
            // the flag.
            Logger.AddButtonClickLog("ConfigWindow", "PrivacyPoicyButton");
            try
            {
                // Any exception from starting the process is caught and ignored, so a failure to
                // open the URL leaves the dialog as it was.
                System.Diagnostics.Process.Start(Resources.privacyPolicyUrl);
            }
            catch (System.Exception)
            {

            }

        }
        /// <summary>
        /// MACアドレス情報ボタン
        /// </summary>
        private void MacAddressInformationButtonDelegate()
        {
            if (_isProcessing)
            {
                return;
            }
            _isProcessing = true;
            Logger.AddButtonClickLog("ConfigWindow", "MacAddressButton");

            //MacAddress
            var vm = new MacAddressInformationWindowViewModel
            {
            };
            var window = new MacAddressInformationWindow()
            {
                DataContext = vm
            };
            // The main window becomes the dialog's owner. ShowDialog blocks until the dialog
            // closes, keeping _isProcessing set.
            var mainWindow = System.Windows.Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w is MainWindow);
            window.Owner = mainWindow;
            window.ShowDialog();
            _isProcessing = false;
        }
        /// <summary>
        /// システム情報ボタン
        /// </summary>
        private void SystemInformationButtonDelegate()
        {
            if (_isProcessing)
            {
                return;
            }
            _isProcessing = true;
            Logger.AddButtonClickLog("ConfigWindow", "SystemInformationButton");

            //SystemIformation
            var vm = new SystemInformationWindowViewModel
            {
            };
            var window = new SystemInformationWindow()
            {
                DataContext = vm
            };
            // Same modal pattern as the MAC address window, using the system information view
            // model.
            var mainWindow = System.Windows.Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w is MainWindow);
            window.Owner = mainWindow;
            window.ShowDialog();
            _isProcessing = false;
        }
        /// <summary>
        ///プロキシ設定ボタン
        /// </summary>
        private void ProxyCheckBoxCommandDelegate()
        {
            if (_isProcessing)
            {
                return;
            }
            // Like the notification check box handlers, this only records the click.
            _isProcessing = true;
            Logger.AddButtonClickLog("ConfigWindow", "ProxyCheckBox");
            _isProcessing = false;
        }
        /// <summary>
        /// 同一キーペアを利用ボタン
        /// </summary>
        private void UseSameKeySetCheckBoxCommandDelegate()
        {
            if (_isProcessing)
            {
                return;
            }
            _isProcessing = true;
            Logger.AddButtonClickLog("ConfigWindow", "UseSameKeySetCheckBox");
            _isProcessing = false;
        }
        /// <summary>
        /// エンターキー押下処理
        /// </summary>
        /// <param name="checkBoxName"></param>
        private void EnterKeyDownDelegate(string checkBoxName)
        {
            if (_isProcessing)
            {
                return;
            }

            // Enter uses its own flag instead of _isProcessing. That way the setters called below,
            // which skip their native write when _isProcessing is set, still push the change.
            if (_isEnterProcessing)
            {
                return;
            }
            _isEnterProcessing = true;

            // Each branch flips the named check box through its property setter, so the toggled
            // value is saved just as a click would save it. An unrecognized name changes nothing.
            if (checkBoxName.Equals("NotificationCheckBox"))
            {
                if (_notificationCheck)
                {
                    //Notification解除
                    NotificationCheck = false;
                }
                else
                {
                    //Notification設定
                    NotificationCheck = true;
                }

            }
            else if (checkBoxName.Equals("WillNotificationCheckBox"))
            {
                if (_willNotificationCheck)
                {
                    //WillNotification解除
                    WillNotificationCheck = false;
                }
                else
                {
                    //WillNotification設定
                    WillNotificationCheck = true;
                }

            }
            else if (checkBoxName.Equals("ProxyCheckBox"))
            {
                if (_proxyCheck)
                {
                    //proxy解除
                    ProxyCheck = false;
                }
                else
                {
                    //proxy設定
                    ProxyCheck = true;
                }
            }
            else if (checkBoxName.Equals("UseSameKeySetCheckBox"))
            {
                if (_useSameKeySetCheck)
                {
                    //_useSameKeySetCheck解除
                    UseSameKeySetCheck = false;
                }
                else
                {
                    //_useSameKeySetCheck設定
                    UseSameKeySetCheck = true;
                }
            }
            _isEnterProcessing = false;
        }
#endregion
    }
}
