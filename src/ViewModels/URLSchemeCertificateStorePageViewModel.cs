/*
 * Lets the user choose whether the certificate goes into the user store or the machine store
 * during the URL scheme flow. The choice is recorded in the shared
 * ApplicationStatus.strageLocation flag, false for user and true for machine, and the active URL
 * scheme view is then swapped. Both button handlers follow the same pattern: check _isProcessing,
 * log the click, set the flag, and pick the next page by whether ApplicationStatus.urlSchemeMode
 * is non-empty. The Next command leaves the flag alone and always opens the usage procedure page,
 * while the navigation hooks and the load command do nothing.
 */
using keymanagerV2win_ver2.Modules;
using Reactive.Bindings;
using System.Windows;
using Newtonsoft.Json;

namespace keymanagerV2win_ver2.ViewModels
{
    public class URLSchemeCertificateStorePageViewModel : ViewModelBase
    {

        /// <summary>
        /// Re-entry guard that stays set while a button handler runs, so a second click arriving
        /// mid-handler returns at once instead of logging and navigating twice.
        /// </summary>
        private bool _isProcessing;
        /// <summary>
        /// Shared instance that holds the active view; assigning its URLSchemeContentActiveView
        /// property is how every handler here switches pages.
        /// </summary>
        public ShowContentControl _contentControl = ShowContentControl.GetInstance();

        /// <summary>
        /// 次へボタンを押した際の処理
        /// </summary>
        public DelegateCommand URLSchemeCertificateStorePageNextCommand { get; set; }
        /// <summary>
        /// 使用者内に証明書を配置(ボタン）
        /// </summary>
        public DelegateCommand CertificateStoreUserButtonCommand { get; set; }
        /// <summary>
        /// コンピューター内に証明書を配置(ボタン）
        /// </summary>
        public DelegateCommand CertificateStoreMachineButtonCommand { get; private set; }
        /// <summary>
        /// ページ遷移時に処理（ロード時）
        /// </summary>
        public DelegateCommand LoadedCommand { get; set; }

        /// <summary>
        /// コンストラクター
        /// </summary>
        public URLSchemeCertificateStorePageViewModel()
        {
            URLSchemeCertificateStorePageNextCommand = new DelegateCommand(URLSchemeCertificateStorePageNextDelegate);
            CertificateStoreUserButtonCommand = new DelegateCommand(CertificateStoreUserButtonDelegate);
            CertificateStoreMachineButtonCommand = new DelegateCommand(CertificateStoreMachineButtonDelegate);
            LoadedCommand = new DelegateCommand(LoadedDelegate);
            _isProcessing = false;
        }

        public void OnNavigatedTo()
        {
            
        }

        public bool IsNavigationTarget()
        {
            return true;
        }

        public void OnNavigatedFrom()
        {
        }

        /// <summary>
        /// 次へボタン押下時の処理
        /// </summary>
        private void URLSchemeCertificateStorePageNextDelegate()
        {
            // Goes straight to the usage procedure page without touching
            // ApplicationStatus.strageLocation, so whatever value it already held is used by later
            // steps.
            _contentControl.URLSchemeContentActiveView = new URLSchemeUsageProcedurePageViewModel();
        }

        /// <summary>
        /// 使用者内に配置ボタン
        /// </summary>
        private void CertificateStoreUserButtonDelegate()
        {
            if (_isProcessing)
            {
                return;
            }

            _isProcessing = true;
            Logger.AddButtonClickLog("URLSchemeCertificateStorePage", "URLSchemeCertificateStorePageUserButton");
            // False marks the user store; the identification page later passes this flag to both
            // its password sign-in call and its apply call.
            ApplicationStatus.strageLocation = false;
            // A non-empty mode, for example "2", skips the identification page and goes straight
            // to the procedure page; an empty mode sends the user to identify first.
            if (0 < ApplicationStatus.urlSchemeMode.Length)
            {
                Logger.AddScreenTransitionLog("URLSchemeCertificateStorePage", "URLSchemeProcedurePage");
                _contentControl.URLSchemeContentActiveView = new URLSchemeUsageProcedurePageViewModel();
            }
            else
            {
                Logger.AddScreenTransitionLog("URLSchemeCertificateStorePage", "URLSchemeIdentificationPage");
                _contentControl.URLSchemeContentActiveView = new URLSchemeIdentificationPageViewModel();
            }
            // Cleared only after the view swap, so the guard covers the whole handler; nothing in
            // this handler is awaited.
            _isProcessing = false;
        }

        /// <summary>
        /// コンピュータ内に配置ボタン
        /// </summary>
        private void CertificateStoreMachineButtonDelegate()
        {
            if (_isProcessing)
            {
                return;
            }

            _isProcessing = true;
            Logger.AddButtonClickLog("URLSchemeCertificateStorePage", "URLSchemeCertificateStorePageMachineButton");
            // True marks the machine (computer) store; apart from this value and the logged button
            // name, the handler matches the user button handler.
            ApplicationStatus.strageLocation = true;
            if (0 < ApplicationStatus.urlSchemeMode.Length)
            {
                Logger.AddScreenTransitionLog("URLSchemeCertificateStorePage", "URLSchemeProcedurePage");
                _contentControl.URLSchemeContentActiveView = new URLSchemeUsageProcedurePageViewModel();
            }
            else
            {
                Logger.AddScreenTransitionLog("URLSchemeCertificateStorePage", "URLSchemeIdentificationPage");
                _contentControl.URLSchemeContentActiveView = new URLSchemeIdentificationPageViewModel();
            }
            _isProcessing = false;
        }

        /// <summary>
        /// 呼び出し時処理
        /// </summary>
        void LoadedDelegate()
        {
        }
    }
}
