/*
 * Drives the host and port entry page, keeping both values in ApplicationStatus and enabling Next
 * only when both are non-empty. Next checks the server in two awaited steps on Connection. First a
 * host connection check returns JSON that can stop the flow or ask the user to accept an
 * unverified or untrusted server certificate. Then a CA certificate verify-and-install returns a
 * bool that decides success. Only after both pass does an animation run whose callback advances
 * ApplicationPageIndex.pageIndex; Back instead replaces the main content with a new
 * MainMenuViewModel, and the custom config read in the constructor decides whether the host box
 * can be edited.
 */
using Newtonsoft.Json;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security;
using System.Windows;
using keymanagerV2win_ver2.Modules;
using keymanagerV2win_ver2.Properties;

namespace keymanagerV2win_ver2.ViewModels
{
    public class HostPortPageViewModel : ViewModelBase
    {
        //二重クリック防止用
        private bool _isProcessing;

        //ホスト
        private string _host;

        //ポート
        private string _port;

        //前に戻るボタン
        public DelegateCommand HostPortPageGoBackCommand { get; set; }

        //次ページ遷移コマンド  -> ユーザ認証情報入力ページ
        public DelegateCommand HostPortPageNextCommand { get; }

        //画面初回起動
        public DelegateCommand LoadedCommand { get; set; }

        /// <summary>
        /// Recomputed from the cached _host and _port fields by the Host and Port setters and by
        /// LoadControll.
        /// </summary>
        public ReactiveProperty<bool> IsNextButtonEnabled { get; set; }

        public string Host
        {
            get
            {
                return _host = ApplicationStatus.host;
            }
            // The enable check reads the _port field, which LoadControll or the Port getter
            // refreshes from ApplicationStatus; with a host entered and the port empty, Next stays
            // disabled.
            set
            {
                if (_isProcessing) return;
                
                if (_host != value)
                {
                    _host = value;
                    ApplicationStatus.host = value;
                    if (!string.IsNullOrEmpty(_host) && !string.IsNullOrEmpty(_port))
                    {
                        IsNextButtonEnabled.Value = true;
                    }
                    else
                    {
                        IsNextButtonEnabled.Value = false;
                    }
                    OnPropertyChanged(nameof(Host));
                }
            }
        }

        public string Port
        {
            get
            {
                return _port = ApplicationStatus.port;
            }
            set
            {
                if (_isProcessing) return;

                if (_port != value)
                {
                    _port = value;
                    ApplicationStatus.port = value;
                    if (!string.IsNullOrEmpty(_host) && !string.IsNullOrEmpty(_port))
                    {
                        IsNextButtonEnabled.Value = true;
                    }
                    else
                    {
                        IsNextButtonEnabled.Value = false;
                    }
                    OnPropertyChanged(nameof(Port));
                }
            }
        }

        /// <summary>
        /// Stays true until the constructor reads the custom config.
        /// </summary>
        private bool _hostEnabled = true;

        public bool HostEnabled
        {
            get
            {
                return _hostEnabled;

            }
            set
            {
                if (_hostEnabled != value)
                {
                    _hostEnabled = value;
                }
                // Change notification is raised on every set, even when the value is unchanged.
                OnPropertyChanged(nameof(HostEnabled));
            }
        }

        //画面操作
        ShowContentControl _contentControl = ShowContentControl.GetInstance();

        //コンストラクタ
        public HostPortPageViewModel()
        {
            HostPortPageNextCommand = new DelegateCommand(HostPortPageNextButtonDelegate);
            HostPortPageGoBackCommand = new DelegateCommand(HostPortPageBackCommandDelegate);
            LoadedCommand = new DelegateCommand(LoadedDelegate);

            IsNextButtonEnabled = new ReactiveProperty<bool>();

            _isProcessing = false;

            var connection = new Connection();
            var customconfig = connection.GetCustomConfig();

            // The host box is editable only when IsReadonlyHost is exactly "no"; any other value
            // makes it read-only.
            _hostEnabled = customconfig.IsReadonlyHost.Equals("no");
        }

        //ロード時
        private void LoadControll()
        {
            LeftPaneTransition leftPaneTransition = new LeftPaneTransition();
            leftPaneTransition.ApplicationShowPageProgressImageChange(PageProgressImageChoice.circleStatusBarInputHost, false); //進捗バープログレス表示

            // The fields are refreshed from ApplicationStatus on each load, so the Next state
            // matches values kept from an earlier visit.
            _host = ApplicationStatus.host;
            _port = ApplicationStatus.port;
            if (!string.IsNullOrEmpty(_host) && !string.IsNullOrEmpty(_port))
            {
                IsNextButtonEnabled.Value = true;
            }
            else
            {
                IsNextButtonEnabled.Value = false;
            }


        }

        //Nextボタン
        private async void HostPortPageNextButtonDelegate()
        {
            // While the checks below are awaited, further Next or Back clicks and Host or Port
            // edits are ignored.
            if (_isProcessing) return;

            _isProcessing = true;

            Logger.AddButtonClickLog(Resources.logOperationPageInputHost, "HostPortPageNextButton");
            var indicator = new IndicatorModule();
            indicator.showIndicator();

            var connection = new Connection();

            // This buffer from GetStringLength receives the connection check result as JSON, which
            // is read as ConnectResult below.
            var sbConnectResult = connection.GetStringLength("errorMessage");

            // The port box lets only whole numbers from 0 to 65535 through, so uint.Parse does not
            // throw. The result is written as JSON into sbConnectResult.
            await connection.StartHostConnectionAndVerifyAsync(
                ApplicationStatus.host,
                uint.Parse(ApplicationStatus.port),
                sbConnectResult);

            //ホスト接続確認　成功／失敗判定
            var connectResult = JsonConvert.DeserializeObject<ConnectResult>(sbConnectResult.ToString());

            // The indicator is hidden before any dialog and shown again for the second check.
            indicator.hideIndicator();

            // A failed connection shows the returned message and unlocks the page so the input can
            // be corrected.
            if (!connectResult.isConnected)
            {
                NORDEVANMessageBoxModule.ErrorMessageBoxShow(connectResult.message);

                _isProcessing = false;
                return;
            }

            // A certificate that fails either verification or trust does not stop the flow
            // outright; a caution dialog is shown and only OK continues.
            if (!connectResult.server_cert_verify.isVerified || !connectResult.server_cert_verify.isTrusted)
            {
                /** HTTPSに関するメッセージ表示*/
                var caption = Resources.caution;

                // The %host_name% placeholder in the warning text is replaced with the entered
                // host.
                var resultMessage = NORDEVANMessageBoxModule.SelectMessageBoxShow(Resources.HTTPSwarning.Replace("%host_name%", ApplicationStatus.host), caption, "EndContinue");
                if (resultMessage != MessageBoxResult.OK)
                {
                    _isProcessing = false;
                    return;
                }
            }

            indicator.showIndicator();

            var installCACertificateResultJSON = connection.GetStringLength("errorMessage");

            // The bool result decides success; the JSON buffer is deserialized either way and only
            // its message is used on failure.
            var result = await connection.VerifyAndInstallCACertificationAsync(
                ApplicationStatus.host,
                uint.Parse(ApplicationStatus.port),
                installCACertificateResultJSON);

            var installCACertificateResult = JsonConvert.DeserializeObject<InstallCACertificateResult>(installCACertificateResultJSON.ToString());

            indicator.hideIndicator();

            //CA証明書判定
            if (!result)
            {
                NORDEVANMessageBoxModule.ErrorMessageBoxShow(installCACertificateResult.message.ToString());

                _isProcessing = false;
                return;
            }

            Logger.AddScreenTransitionLog(Resources.logOperationPageInputHost, Resources.logOperationPageStrageSelect);
            //ストレージ判定
            LeftPaneTransition leftPaneTransition = new LeftPaneTransition();
            // The flag stays set until TransitionEventNextScreen runs at the end of the animation.
            leftPaneTransition.ProgressAnimationStart(progressAnimationOperation.next, TransitionEventNextScreen, PageProgressImageChoice.circleStatusBarStorageSelect);
        }

        //ページ切り替え
        private void TransitionEventNextScreen(object e, EventArgs _)
        {
            // The flag is cleared first, then the counter is raised by one and the next view in
            // contentViews is shown.
            _isProcessing = false;

            //内部ページカウンタを進める
            ApplicationPageIndex.pageIndex += 1;

            //ページ切り替え
            _contentControl.ApplicationContentActiveView = ApplicationPageIndex.contentViews[ApplicationPageIndex.pageIndex];
        }


        //戻るボタン
        private void HostPortPageBackCommandDelegate()
        {
            if (_isProcessing) return;

            _isProcessing = true;
            Logger.AddButtonClickLog(Resources.logOperationPageInputHost, "HostPortPageBackButton");
            // Back from this page returns to the top menu instead of an earlier entry page, so
            // pageIndex is left unchanged.
            Logger.AddScreenTransitionLog(Resources.logOperationPageInputHost, Resources.logOperationPageTop);

            //画面切り替え
            _contentControl.MainContentActiveView = new MainMenuViewModel();

			// 背景画像切り替え
			var backGround = new BackGroundTransition();
            // Both backward background transitions run as the view returns to the main menu.
            backGround.BackGroundPrevTransition();
            backGround.BackGroundImagePrevTransition();

            _isProcessing = false;
        }

        //ロード時 初回起動
        private void LoadedDelegate()
        {
            LoadControll();
        }
    }
}
