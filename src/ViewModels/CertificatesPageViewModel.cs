/*
 * Loads certificates and the requests not yet installed on a worker thread when the page loads,
 * shows a busy indicator meanwhile, and replaces the whole list. A toggle on an item sets
 * _targetItem, which every popup action then reads. Withdrawal, activation, re-apply and update
 * fill the static ApplicationStatus fields and let PageSwitchingOperation build the page list.
 * They then switch the shared content holder to the first page inside a new dock panel. The delete
 * actions reload the list only when they succeed. _isProcessing makes a second click be ignored
 * while an action runs, including across its awaits.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using keymanagerV2win_ver2.Modules;
using keymanagerV2win_ver2.Properties;
using keymanagerV2win_ver2.Views;
using Newtonsoft.Json;
using Reactive.Bindings;

namespace keymanagerV2win_ver2.ViewModels
{
    /// <summary>
    /// Certificate list. It shows the certificates and the requests not yet installed; the popup of
    /// an item runs the CertificateOperation actions and the activation on that item.
    /// </summary>
    public class CertificatesPageViewModel : ViewModelBase
    {
        //二重クリック防止用
        private bool _isProcessing;

        //ポップアップ操作の対象
        private CertificateListInfo _targetItem;

        //前に戻るボタン
        public DelegateCommand CertificatesPageGoBackCommand { get; set; }

        //ポップアップの操作（パラメータはCertificateOperationの名前）
        public DelegateCommand<string> CertificateOperationCommand { get; }

        //ポップアップの利用手続き
        public DelegateCommand ActivationCommand { get; }

        //ポップアップの証明書表示（システム）
        public DelegateCommand DisplayCertificateCommand { get; }

        //画面初回起動
        public DelegateCommand LoadedCommand { get; set; }

        /// <summary>
        /// Only ever assigned a whole new list in this class, so each load raises a change for the
        /// view.
        /// </summary>
        public ReactiveProperty<List<CertificateListInfo>> CertificateList { get; set; }

        /// <summary>
        /// Null until Detail succeeds, and set back to null whenever the target item changes.
        /// </summary>
        public ReactiveProperty<CertificateDetail> CertificateDetail { get; set; }

        //画面操作
        ShowContentControl _contentControl = ShowContentControl.GetInstance();

        //コンストラクタ
        public CertificatesPageViewModel()
        {
            CertificatesPageGoBackCommand = new DelegateCommand(CertificatesPageBackCommandDelegate);
            CertificateOperationCommand = new DelegateCommand<string>(CertificateOperationDelegate);
            ActivationCommand = new DelegateCommand(ActivationDelegate);
            DisplayCertificateCommand = new DelegateCommand(DisplayCertificateDelegate);
            LoadedCommand = new DelegateCommand(LoadedDelegate);
            // Starts with an empty list so the view has a list to bind before the first load
            // finishes.
            CertificateList = new ReactiveProperty<List<CertificateListInfo>>(new List<CertificateListInfo>());
            CertificateDetail = new ReactiveProperty<CertificateDetail>();
            _isProcessing = false;
        }

        /// <summary>
        /// 項目のトグルボタンから呼ばれ、その項目をポップアップ操作の対象にする
        /// </summary>
        public void NotificationSettingButtonDelegate(CertificateListInfo item)
        {
            // Every popup action reads _targetItem, so this must run before any of them.
            _targetItem = item;
            // The detail shown belongs to the previous target.
            CertificateDetail.Value = null;
        }

        //一覧の読み込み
        private async Task LoadCertificateList()
        {
            var indicator = new IndicatorModule();
            indicator.showCertificatesPageIndicator();
            // The list is built off the UI thread, and the await resumes on the UI thread, where
            // the property is set and the indicator hidden.
            CertificateList.Value = await Task.Run(() => CertificateListItems());
            indicator.hideCertificatesPageIndicator();
        }

        /// <summary>
        /// Certificates first, then the requests whose certificate is not installed (no
        /// certificate has their serial number). Runs on a worker thread.
        /// </summary>
        private List<CertificateListInfo> CertificateListItems()
        {
            var items = new List<CertificateListInfo>();
            // Read once and reused below for the serial number check on each request.
            List<CertificateInfo> certificates = CertificateManager.Instance().CertificateItems();
            foreach (CertificateInfo certificate in certificates)
            {
                items.Add(new CertificateListInfo()
                {
                    CN = certificate.CN,
                    Type = certificate.Type,
                    Expired = certificate.Expired,
                    Host = certificate.Host,
                    ImageSourceURL = "../Resources/icon_status_01.png",
                    CertificateVisibility = Visibility.Visible,
                    AppledCertificateVisibility = Visibility.Collapsed,
                    WithdrawalVisibility = Visibility.Collapsed,
                    DroppedVisibility = Visibility.Collapsed,
                    ExpiredVisibility = certificate.IsShowNotifyCertExpired ? Visibility.Visible : Visibility.Collapsed,
                    CertificateInfo = certificate,
                });
            }
            foreach (RequestInfo request in RequestManager.Instance().RequestItems())
            {
                // A request with an empty or null serial number is always listed; one whose serial
                // matches an installed certificate is skipped, so that certificate appears once.
                if (!string.IsNullOrEmpty(request.SerialNumber) && certificates.Exists(certificate => certificate.SerialNumber == request.SerialNumber))
                {
                    continue;
                }
                // A requested or approved request waits for this device: it can be activated or
                // withdrawn. Any other state has ended and can only be removed.
                bool isWaiting = request.State == State.Requested || request.State == State.Approved;
                items.Add(new CertificateListInfo()
                {
                    Type = request.Type,
                    Host = request.Host,
                    ImageSourceURL = isWaiting ? "../Resources/icon_status_04.png" : "../Resources/icon_status_02.png",
                    CertificateVisibility = Visibility.Collapsed,
                    AppledCertificateVisibility = Visibility.Visible,
                    WithdrawalVisibility = isWaiting ? Visibility.Visible : Visibility.Collapsed,
                    DroppedVisibility = isWaiting ? Visibility.Collapsed : Visibility.Visible,
                    ExpiredVisibility = Visibility.Collapsed,
                    RequestInfo = request,
                });
            }
            // Certificates come first in library order, followed by requests oldest first.
            return items;
        }

        //ポップアップの操作
        private async void CertificateOperationDelegate(string operation)
        {
            if (_isProcessing) return;
            // Set before the first await and cleared after the action completes, so clicks during
            // a confirmation, a server call or a reload are ignored.
            _isProcessing = true;
            // The operation name is logged before it is parsed.
            Logger.AddButtonClickLog(Resources.logOperationPageApplyCertList, operation);

            // The text must be an exact member name of CertificateOperation; Enum.Parse here is
            // case-sensitive.
            switch ((CertificateOperation)Enum.Parse(typeof(CertificateOperation), operation))
            {
                case CertificateOperation.Detail:
                    DetailControll();
                    break;
                case CertificateOperation.CertificateDelete:
                    await CertificateDeleteControll();
                    break;
                case CertificateOperation.RequestDelete:
                    await RequestDeleteControll();
                    break;
                case CertificateOperation.Withdrawal:
                    await WithdrawalControll();
                    break;
                case CertificateOperation.ReApply:
                    // ReApply and Update share one path, and differ only in the isUpdateProcedure
                    // flag.
                    ReApplyControll(false);
                    break;
                case CertificateOperation.Update:
                    ReApplyControll(true);
                    break;
            }
            _isProcessing = false;
        }

        //詳細
        private void DetailControll()
        {
            var connection = new Connection();
            // Looks up the detail by certificate ID and item type; when isExist is false, the
            // message is shown and the detail stays null.
            CertificateDetail detail = connection.GetDetailCertificate(_targetItem.CertificateInfo.ID, _targetItem.Type);
            if (!detail.isExist)
            {
                NORDEVANMessageBoxModule.ErrorMessageBoxShow(detail.message);
                return;
            }
            CertificateDetail.Value = detail;
        }

        //証明書表示（システム）
        private void DisplayCertificateDelegate()
        {
            Logger.AddButtonClickLog(Resources.logOperationPageApplyCertList, "DisplayCertificateButton");
            // Opens the system view of the certificate with this ID.
            ConfigWindowViewModel.displayCertificate(_targetItem.CertificateInfo.ID);
        }

        //証明書削除
        private async Task CertificateDeleteControll()
        {
            MessageBoxResult result = NORDEVANMessageBoxModule.MessageBoxShow(Resources.caution, "Delete the certificate " + _targetItem.CN + "?",
                NORDEVANMessageBoxOption.Warning, SKMMEssageBoxButtonType.Delete);
            // Any result other than OK leaves the certificate in place and skips the reload.
            if (result != MessageBoxResult.OK)
            {
                return;
            }
            ConfigWindowViewModel.deleteCertificate(_targetItem.CertificateInfo.ID);
            // Reloads so that the deleted certificate disappears from the list.
            await LoadCertificateList();
        }

        //申請削除
        private async Task RequestDeleteControll()
        {
            var connection = new Connection();
            // Receives the error text that DeleteRequest writes when it fails.
            StringBuilder message = connection.GetStringLength("errorMessage");
            // When the delete fails, the error is shown and the list is not reloaded.
            if (!connection.DeleteRequest(_targetItem.RequestInfo.Requestid, message))
            {
                NORDEVANMessageBoxModule.ErrorMessageBoxShow(message.ToString());
                return;
            }
            await LoadCertificateList();
        }

        /// <summary>
        /// 申請の状態を設定する（取り下げ・利用手続き）
        /// </summary>
        private void SetApplyingRequest()
        {
            // The reset must come first, because the lines below write over the fields it clears.
            new MainMenuViewModel().ApplicationStatusInit();
            // Items carry no port, so it is read as the main menu reads it.
            MainMenuViewModel.SetHostPort(new Connection().GetCustomConfig());
            RequestInfo request = _targetItem.RequestInfo;
            ApplicationStatus.applyingRequestInfo = request;
            ApplicationStatus.userID = request.UserID;
            ApplicationStatus.host = request.Host;
            // True when the request's type text equals the commonComputer resource string.
            ApplicationStatus.strageLocation = request.Type.Equals(Resources.commonComputer);
        }

        //取り下げ
        private async Task WithdrawalControll()
        {
            // Status is filled first because the server query below reads its host and port.
            SetApplyingRequest();

            var connection = new Connection();
            StringBuilder message = connection.GetStringLength("errorMessage");
            StringBuilder info = connection.GetStringLength("logonInfo");
            var indicator = new IndicatorModule();
            indicator.showCertificatesPageIndicator();
            // The port is held as text and parsed to uint here.
            bool isSuccess = await connection.StartGetEPSapInfoAsync(ApplicationStatus.host, uint.Parse(ApplicationStatus.port), info, message);
            // The indicator is hidden before the success check, so it is hidden on both outcomes.
            indicator.hideCertificatesPageIndicator();
            if (!isSuccess)
            {
                NORDEVANMessageBoxModule.ErrorMessageBoxShow(message.ToString());
                return;
            }

            // The invitation service withdraws without the login page.
            var module = new PageSwitchingOperation();
            // info holds the epsapInfo JSON written by the call above; its serviceMode decides
            // which withdrawal page list is built.
            if (JsonConvert.DeserializeObject<epsapInfo>(info.ToString()).serviceMode.Equals(epsapInfoValue.invitation))
            {
                module.WithdrawalInvitationPageSet();
            }
            else
            {
                module.WithdrawalPageSet();
            }
            // The logged target is the first page of the page list just built.
            Logger.AddScreenTransitionLog(Resources.logOperationPageApplyCertList, ApplicationPageIndex.pageObject[(int)EnumPageNumber.Page1]);
            ShowApplicationPage();
        }

        //再申請・更新
        private void ReApplyControll(bool isUpdate)
        {
            // As for a request, the port is read as the main menu reads it.
            new MainMenuViewModel().ApplicationStatusInit();
            MainMenuViewModel.SetHostPort(new Connection().GetCustomConfig());
            CertificateInfo certificate = _targetItem.CertificateInfo;
            ApplicationStatus.reApplyingCertificateInfo = certificate;
            // Set for both ReApply and Update; isUpdateProcedure is what tells them apart.
            ApplicationStatus.isReApplyingProcedure = true;
            ApplicationStatus.isUpdateProcedure = isUpdate;
            ApplicationStatus.userID = certificate.UserID;
            ApplicationStatus.host = certificate.Host;
            ApplicationStatus.strageLocation = certificate.Type.Equals(Resources.commonComputer);

            var module = new PageSwitchingOperation();
            // Builds the page list whose first page ShowApplicationPage then shows.
            module.ReApplyPageSet();
            Logger.AddScreenTransitionLog(Resources.logOperationPageApplyCertList, Resources.logOperationPageInputUserIDPassword);
            ShowApplicationPage();
        }

        //利用手続き
        private void ActivationDelegate()
        {
            if (_isProcessing) return;
            // The method has no await, so the guard is cleared at its end.
            _isProcessing = true;
            Logger.AddButtonClickLog(Resources.logOperationPageApplyCertList, "ActivationButton");
            SetApplyingRequest();

            var module = new PageSwitchingOperation();
            // Builds the activation page list that ShowApplicationPage then opens at its first
            // page.
            module.ApprovalConfirmPageSet();
            Logger.AddScreenTransitionLog(Resources.logOperationPageApplyCertList, Resources.logOperationPageProcedure);
            ShowApplicationPage();
            _isProcessing = false;
        }

        //手順ページの先頭を表示
        private void ShowApplicationPage()
        {
            // A new dock panel is created each time, so its Loaded redraws the left pane from the
            // page list just built.
            _contentControl.MainContentActiveView = new ApplicationPageDockPanelViewModel();
            // Page1 is index 0, the first page of the current list.
            _contentControl.ApplicationContentActiveView = ApplicationPageIndex.contentViews[(int)EnumPageNumber.Page1];
        }

        //戻るボタン
        private void CertificatesPageBackCommandDelegate()
        {
            if (_isProcessing) return;
            _isProcessing = true;
            Logger.AddButtonClickLog(Resources.logOperationPageApplyCertList, "CertificatesPageBackButton");
            Logger.AddScreenTransitionLog(Resources.logOperationPageApplyCertList, Resources.logOperationPageTop);

            //画面切り替え
            _contentControl.MainContentActiveView = new MainMenuViewModel();

            // 背景画像切り替え
            var backGround = new BackGroundTransition();
            // Both background transitions go back to the previous state, first the background and
            // then its image.
            backGround.BackGroundPrevTransition();
            backGround.BackGroundImagePrevTransition();
            _isProcessing = false;
        }

        //ロード時 初回起動
        private async void LoadedDelegate()
        {
            // The list is read again each time the command runs.
            await LoadCertificateList();
        }
    }
}
