/*
 * Shows the final page of the URL scheme window and offers two exits: closing the URL scheme
 * window, or shutting the application down with App.reStartApplicationFlag set. When
 * ApplicationStatus.urlSchemeMode is "2", loading the page starts a one-second DispatcherTimer
 * countdown that updates the close button label and closes the window at zero. In any other mode
 * the label is the plain close text. Both exit handlers stop the timer first, so it cannot fire
 * after the user has acted.
 */
using System;
using System.Linq;
using keymanagerV2win_ver2.Modules;
using System.Windows;
using keymanagerV2win_ver2.Properties;
using System.Windows.Threading;

namespace keymanagerV2win_ver2.ViewModels
{
    public class URLSchemeResultPageViewModel : ViewModelBase
    {
        bool _isProcessing;

        /// <summary>
        /// Created only by the countdown, so it stays null in other modes; both exit handlers check
        /// for null before stopping it.
        /// </summary>
        private DispatcherTimer _timer;

        string _closeButtonTitle;

        public DelegateCommand URLSchemeResultPageFinishCommand { get; set; }
        public DelegateCommand OpenAppCommand { get; set; }
        public DelegateCommand LoadedCommand { get; set; }

        public string CloseButtonTitle
        {
            get { return _closeButtonTitle; }
            set
            {
                if (_closeButtonTitle != value)
                {
                    _closeButtonTitle = value;
                    OnPropertyChanged(nameof(CloseButtonTitle));
                }
            }
        }

        /// <summary>
        /// 画面更新用
        /// </summary>
        public ShowContentControl _contentControl = ShowContentControl.GetInstance();

        /// <summary>
        /// コンストラクター
        /// </summary>
        public URLSchemeResultPageViewModel()
        {
            URLSchemeResultPageFinishCommand = new DelegateCommand(URLSchemeResultPageFinishDelegate);
            LoadedCommand = new DelegateCommand(LoadedDelegate);
            OpenAppCommand = new DelegateCommand(OpenAppCommandDelegate);
        }

        /// <summary>
        /// 閉じるボタンカウントダウン
        /// </summary>
        /// <param name="time"></param>
        void CloseWindowCountdown(int time)
        {
            // The label shows the remaining seconds: with time 3 the button reads the close text
            // followed by " 3s", then " 2s", " 1s" and " 0s" on later ticks.
            CloseButtonTitle = Resources.btnClose + " " + time.ToString() + "s";
            _timer = new DispatcherTimer();
            _timer.Interval = TimeSpan.FromSeconds(1);
            _timer.Tick += (s, e) =>
            {
                // Decrements the captured time parameter once per tick; when it reaches 0, about
                // three seconds after load for a start of 3, the timer stops and the first open
                // URLSchemeWindow is closed.
                time--;
                CloseButtonTitle = Resources.btnClose + " " + time.ToString() + "s";
                if (time <= 0)
                {
                    _timer.Stop();
                    //URLSchemeWindowを閉じる。
                    Application.Current.Windows.OfType<Views.URLSchemeWindow>().FirstOrDefault(w => (w is Views.URLSchemeWindow)).Close();
                }
            };
            _timer.Start();
        }

        void URLSchemeResultPageFinishDelegate()
        {
            if (_isProcessing)
            {
                return;
            }
            _isProcessing = true;
            Logger.AddButtonClickLog("URLSchemeResultPage", "URLSchemeResultPageFinishButton");

            // Stopping the timer first keeps a pending tick from trying to close the window again
            // after this handler has closed it.
            if (_timer != null)
            {
                _timer.Stop();
            }
            //URLSchemeWindowを閉じる。
            Application.Current.Windows.OfType<Views.URLSchemeWindow>().FirstOrDefault(w => (w is Views.URLSchemeWindow)).Close();
            _isProcessing = false;
        }

        void OpenAppCommandDelegate()
        {
            if (_isProcessing)
            {
                return;
            }
            _isProcessing = true;
            Logger.AddButtonClickLog("URLSchemeResultPage", "URLSchemeResultPageOpenAppButton");

            if (_timer != null)
            {
                _timer.Stop();
            }
            // The flag is set before Shutdown, so it already holds true while the application
            // closes.
            App.reStartApplicationFlag = true;
            Application.Current.Shutdown();
            _isProcessing = false;
        }


        /// <summary>
        /// 呼び出し時処理
        /// </summary>
        void LoadedDelegate()
        {
            // Only mode "2" closes on its own; any other mode, including an empty one, leaves the
            // window open with a plain Close label.
            if (string.Equals(ApplicationStatus.urlSchemeMode, "2"))
            {
                CloseWindowCountdown(3);
            }
            else
            {
                CloseButtonTitle = Resources.btnClose;
            }
        }
    }
}
