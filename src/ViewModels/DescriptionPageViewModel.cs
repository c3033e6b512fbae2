/*
 * Drives the device note page, where an optional device description is typed into
 * ApplicationStatus.deviceNoteValue. The Description setter toggles two reactive properties so
 * that Next is enabled only for non-empty text and Skip is visible only for empty text. Next and
 * Skip both pass the note to Connection.Set_DeviceNote_to_Request, Skip passing an empty string.
 * Both then branch on the state string given to the constructor: for "approved" they build the
 * procedure pages and switch at once, otherwise they animate to the confirmation page and advance
 * the shared page counter in the animation callback. _isProcessing blocks overlapping clicks and
 * edits while a handler runs.
 */
using Newtonsoft.Json;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security;
using System.Windows;
using keymanagerV2win_ver2.Modules;
using keymanagerV2win_ver2.Properties;

namespace keymanagerV2win_ver2.ViewModels
{
    public class DescriptionPageViewModel : ViewModelBase
    {
        //二重クリック防止用
        private bool _isProcessing;

        //状態
        private string _state;

        //デバイス説明
        private string _description;

        //表題
        private string _descriptionTitle;

        //前に戻るボタン
        public DelegateCommand DescriptionPageGoBackCommand { get; set; }

        //次ページ遷移コマンド -> 手順ページ or ユーザ証明書ログオンページ
        public DelegateCommand DescriptionPageNextCommand { get; }

        //スキップボタン
        public DelegateCommand DescriptionPageSkipCommand { get; }

        //画面初回起動
        public DelegateCommand LoadedCommand { get; set; }

        /// <summary>
        /// Bound to the Next button's enabled state; set in the constructor and in the Description
        /// setter.
        /// </summary>
        public ReactiveProperty<bool> IsNextButtonEnabled { get; set; }

        /// <summary>
        /// When text exists Skip is set to Hidden rather than Collapsed, so it keeps its layout
        /// space.
        /// </summary>
        public ReactiveProperty<Visibility> IsSkipButtonVisibility { get; set; }
        /// <summary>
        /// デバイス説明部分のR/W
        /// 入力があれば有効
        /// なければ無効
        /// </summary>
        public string Description
        {
            get
            {
                return _description = ApplicationStatus.deviceNoteValue;
            }
            set
            {
                // Edits are dropped while a button handler is running, so the note cannot change
                // during a transition.
                if (_isProcessing) return;

                // _description holds the value the getter last returned, so the comparison is
                // against the stored note as last read.
                if (_description != value) 
                {
                    ApplicationStatus.deviceNoteValue = value;
                    // Example: entering "PC-01" enables Next and hides Skip; clearing the box back
                    // to empty disables Next and shows Skip, leaving Skip as the only way forward.
                    if (!string.IsNullOrEmpty(ApplicationStatus.deviceNoteValue))
                    {
                        IsNextButtonEnabled.Value = true; //有効
                        IsSkipButtonVisibility.Value = Visibility.Hidden; //非表示
                    }
                    else
                    {
                        IsNextButtonEnabled.Value = false; //無効
                        IsSkipButtonVisibility.Value = Visibility.Visible; //表示
                    }
                    OnPropertyChanged(nameof(Description));
                }
            }
        } 

        public string DescriptionTitle
        {
            get
            {
                return _descriptionTitle = ApplicationStatus.deviceNoteTitle;
            }
        }

        //画面操作
        ShowContentControl _contentControl = ShowContentControl.GetInstance();


        /// <summary>
        /// state decides where Next and Skip lead; only the exact string "approved" selects the
        /// procedure pages, and any other value leads to confirmation.
        /// </summary>
        public DescriptionPageViewModel(string state)
        {
            DescriptionPageNextCommand = new DelegateCommand(DescriptionPageNextButtonDelegate);
            DescriptionPageGoBackCommand = new DelegateCommand(DescriptionPageBackCommandDelegate);
            DescriptionPageSkipCommand = new DelegateCommand(DescriptionPageSkipButtonDelegate);
            LoadedCommand = new DelegateCommand(LoadedDelegate);

            IsNextButtonEnabled = new ReactiveProperty<bool>();
            // The initial button states apply the setter's rule to the note already stored, so
            // coming back to this page with a note keeps Next enabled.
            if (!string.IsNullOrEmpty(ApplicationStatus.deviceNoteValue))
            {
                IsNextButtonEnabled.Value = true; //有効
            }
            else
            {
                IsNextButtonEnabled.Value = false; //無効
            }

            IsSkipButtonVisibility = new ReactiveProperty<Visibility>();
            if (ApplicationStatus.deviceNoteValue.Length > 0)
            {
                IsSkipButtonVisibility.Value = Visibility.Hidden; //非表示
            }
            else
            {
                IsSkipButtonVisibility.Value = Visibility.Visible; //表示
            }

            _state = state;
            _isProcessing = false;
        }

        //ロード時
        private void LoadControl()
        {
            LeftPaneTransition leftPaneTransition = new LeftPaneTransition();
            // Shows the confirmation step image on the progress bar, passing false as the second
            // argument.
            leftPaneTransition.ApplicationShowPageProgressImageChange(PageProgressImageChoice.circleStatusBarApplyConfirmation, false);
        }

        //一つ前に戻る
        private void BackControl()
        {
            //内部ページカウンタを戻す
            ApplicationPageIndex.pageIndex -= 1;
            // The counter was lowered first, so the lookup below selects the previous page; the
            // back animation has no callback because the view is switched immediately.
            LeftPaneTransition leftPaneTransition = new LeftPaneTransition();
            leftPaneTransition.ProgressAnimationStart(progressAnimationOperation.back, null, PageProgressImageChoice.circleStatusBarInputReason);

            //前ページに切り替え
            _contentControl.ApplicationContentActiveView = ApplicationPageIndex.contentViews[ApplicationPageIndex.pageIndex];
        }

        // Nextボタン
        private void DescriptionPageNextButtonDelegate()
        {
            // In the non-approved branch the flag is cleared only by TransitionEventNextScreen, so
            // repeated Next clicks during the animation are ignored.
            if (_isProcessing) return;
            _isProcessing = true;

            Logger.AddButtonClickLog(Resources.logOperationPageDeviceNote, "DescriptionPageNextButton");

            var connection = new Connection();

            // The note, possibly empty, is handed to the connection layer before either branch.
            connection.Set_DeviceNote_to_Request(ApplicationStatus.deviceNoteValue);

            //申請の場合
            if (_state.Equals("approved")) //承認(登録されました状態)
            {
                Logger.AddScreenTransitionLog(Resources.logOperationPageDeviceNote, Resources.logOperationPageProcedure);

                // The approved branch sets up the procedure pages, rearranges progress items from
                // position 0, then shows the view at the current pageIndex without animation, so
                // the flag is cleared right here.
                var module = new PageSwitchingOperation();
                module.ApplicationProcedurePageSet();
                module.ApplicationProgressItemArrangement(ApplicationPageIndex.pageObject, 0);

                //手順ページに切り替え
                _contentControl.ApplicationContentActiveView = ApplicationPageIndex.contentViews[ApplicationPageIndex.pageIndex];

                _isProcessing = false;
            }
            //他の場合
            else
            {
                Logger.AddScreenTransitionLog(Resources.logOperationPageDeviceNote, Resources.logOperationPageConfirm);
                //確認ページに切り替え
                LeftPaneTransition leftPaneTransition = new LeftPaneTransition();
                // TransitionEventNextScreen runs when the animation ends and moves to the next
                // view.
                leftPaneTransition.ProgressAnimationStart(progressAnimationOperation.nextConfirmation, TransitionEventNextScreen, PageProgressImageChoice.circleStatusBarInputUserIDPassword);
            }
            
        }

        //ページ切り替え
        private void TransitionEventNextScreen(object e, EventArgs _)
        {
            // Raises the shared counter by one before indexing contentViews, then unlocks the
            // buttons.
            ApplicationPageIndex.pageIndex += 1;
            _contentControl.ApplicationContentActiveView = ApplicationPageIndex.contentViews[ApplicationPageIndex.pageIndex];
            _isProcessing = false;
        }

        // 戻るボタン
        private void DescriptionPageBackCommandDelegate()
        {
            // Back logs a move to the reason page, since that page comes before this one.
            if (_isProcessing) return;

            _isProcessing = true;
            Logger.AddButtonClickLog(Resources.logOperationPageDeviceNote, "DescriptionPageBackButton");
            Logger.AddScreenTransitionLog(Resources.logOperationPageDeviceNote,Resources.logOperationPageInputReason);
            BackControl();
            _isProcessing = false;
        }

        // スキップボタン
        private void DescriptionPageSkipButtonDelegate()
        {
            if (_isProcessing) return;

            _isProcessing = true;
            Logger.AddButtonClickLog(Resources.logOperationPageDeviceNote, "DescriptionPageSkipButton");
            // Skipping clears the stored note so an empty value is sent to the request.
            ApplicationStatus.deviceNoteValue = "";

            var connection = new Connection();

            connection.Set_DeviceNote_to_Request(ApplicationStatus.deviceNoteValue);

            if (_state.Equals("approved")) //申請の場合
            {
                Logger.AddScreenTransitionLog(Resources.logOperationPageDeviceNote, Resources.logOperationPageProcedure);
                var module = new PageSwitchingOperation();
                module.ApplicationProcedurePageSet();
                module.ApplicationProgressItemArrangement(ApplicationPageIndex.pageObject, 0);

                //手順ページに切り替え
                _contentControl.ApplicationContentActiveView = ApplicationPageIndex.contentViews[ApplicationPageIndex.pageIndex];

                _isProcessing = false;
            }
            else //他の場合
            {
                Logger.AddScreenTransitionLog(Resources.logOperationPageDeviceNote, Resources.logOperationPageConfirm);
                //表示のため空白を保存
                ApplicationStatus.deviceNoteValue = _description;

                //確認ページに切り替え
                LeftPaneTransition leftPaneTransition = new LeftPaneTransition();
                // This is the same animated route as Next, and the flag stays set until the
                // callback runs.
                leftPaneTransition.ProgressAnimationStart(progressAnimationOperation.nextConfirmation, TransitionEventNextScreen, PageProgressImageChoice.circleStatusBarInputUserIDPassword);
            }
        }

        //ロード時 初回起動
        private void LoadedDelegate()
        {
            LoadControl();
        }

    }
}
