/*
 * Backs the device-note input page. The note title and value live in the static ApplicationStatus,
 * and editing the value switches between an enabled Next button and a visible Skip button. Next
 * and Skip both pass the value, empty for Skip, to Connection.Set_DeviceNote_to_Request, then
 * animate to the next entry in ApplicationPageIndex.contentViews. Back returns to the invitation
 * page. A shared _isProcessing flag ignores further button presses until a transition has
 * finished.
 */
using Reactive.Bindings;
using keymanagerV2win_ver2.Modules;
using keymanagerV2win_ver2.Properties;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace keymanagerV2win_ver2.ViewModels
{
    public class UsageProcedureDescriptionPageViewModel : ViewModelBase
    {
        public DelegateCommand DescriptionPageGoBackCommand { get; set; }
        public DelegateCommand DescriptionPageNextCommand { get; }
        public DelegateCommand DescriptionPageSkipCommand { get; }
        public DelegateCommand LoadedCommand { get; set; }
        public ReactiveProperty<Boolean> IsNextButtonEnabled { get; set; }
        public ReactiveProperty<Visibility> IsSkipButtonVisibility { get; set; }
        /// <summary>
        /// Set at the start of every button handler. Next and Skip clear it only in
        /// TransitionEventNextScreen, after the animation.
        /// </summary>
        private bool _isProcessing;
        private string _description;
        private string _descriptionTitle;
        ShowContentControl _contentControl = ShowContentControl.GetInstance();
        public UsageProcedureDescriptionPageViewModel()
        {
            this.DescriptionPageNextCommand = new DelegateCommand(DescriptionPageNextButtonDelegate);
            this.DescriptionPageGoBackCommand = new DelegateCommand(DescriptionPageBackCommandDelegate);
            this.DescriptionPageSkipCommand = new DelegateCommand(DescriptionPageSkipButtonDelegate);
            this.LoadedCommand = new DelegateCommand(LoadedDelegate);
            IsNextButtonEnabled = new ReactiveProperty<bool>();
            // A note that is already filled lets the user go on at once. Example: a value of "abc"
            // enables Next.
            if (!string.IsNullOrEmpty(ApplicationStatus.deviceNoteValue))
            {
                IsNextButtonEnabled.Value = true;
            }
            else
            {
                IsNextButtonEnabled.Value = false;
            }
            // Skip is visible only while the note is empty, the inverse of the Next button.
            IsSkipButtonVisibility = new ReactiveProperty<Visibility>();
            if (0 < ApplicationStatus.deviceNoteValue.Length)
            {
                IsSkipButtonVisibility.Value = Visibility.Hidden;
            }
            else
            {
                IsSkipButtonVisibility.Value = Visibility.Visible;
            }
            _isProcessing = false;
        }
        private void LoadControl()
        {
        } // LoadControl()
        public string Description
        {
            // The getter always re-reads ApplicationStatus, so the field holds the value last read
            // and the setter compares against it.
            get { return _description = ApplicationStatus.deviceNoteValue; }
            set
            {
                // A change is written straight to ApplicationStatus and flips both buttons, so
                // clearing the text disables Next and shows Skip again.
                if (_description != value)
                {
                    ApplicationStatus.deviceNoteValue = value;
                    if (!string.IsNullOrEmpty(ApplicationStatus.deviceNoteValue))
                    {
                        IsNextButtonEnabled.Value = true;
                        IsSkipButtonVisibility.Value = Visibility.Hidden;
                    }
                    else
                    {
                        IsNextButtonEnabled.Value = false;
                        IsSkipButtonVisibility.Value = Visibility.Visible;
                    }
                    OnPropertyChanged("Description");
                }
            }
        }
        public string DescriptionTitle
        {
            get { return _descriptionTitle = ApplicationStatus.deviceNoteTitle; }
        }
        private void DescriptionPageNextButtonDelegate()
        {
            if (_isProcessing == true)
            {
                return;
            }
            _isProcessing = true;
            Logger.AddButtonClickLog(Resources.logOperationPageDeviceNote, "DescriptionPageNextButton");
            Connection pConnection;
            pConnection = new Connection();
            pConnection.Set_DeviceNote_to_Request(ApplicationStatus.deviceNoteValue);
            Logger.AddScreenTransitionLog(Resources.logOperationPageDeviceNote, Resources.logOperationPageInputUserIDPassword);
            LeftPaneTransition transition = new LeftPaneTransition();
            // The animation calls TransitionEventNextScreen when it finishes, which is what moves
            // the page.
            transition.ProgressAnimationStart(progressAnimationOperation.next, TransitionEventNextScreen, 0);
        }
        void TransitionEventNextScreen(object sender, EventArgs e)
        {
            // Advances the shared page index by one and shows the view at that index, then
            // releases the button guard.
            ApplicationPageIndex.pageIndex++;
            _contentControl.ApplicationContentActiveView = ApplicationPageIndex.contentViews[ApplicationPageIndex.pageIndex];
            _isProcessing = false;
        }
        private void DescriptionPageBackCommandDelegate()
        {
            if (_isProcessing == true)
            {
                return;
            }
            _isProcessing = true;
            Logger.AddButtonClickLog(Resources.logOperationPageDeviceNote, "UsageProcedureDescriptionPageBackButton");
            Logger.AddScreenTransitionLog(Resources.logOperationPageDeviceNote, "UsageProcedureInvitationPage");
            _contentControl.ApplicationContentActiveView = new UsageProcedureInvitationPageViewModel();
            // Back switches views synchronously, so the guard is released straight away.
            _isProcessing = false;
        }
        private void DescriptionPageSkipButtonDelegate()
        {
            if (_isProcessing == true)
            {
                return;
            }
            _isProcessing = true;
            Logger.AddButtonClickLog(Resources.logOperationPageDeviceNote, "DescriptionPageSkipButton");
            // Skip clears the note before sending it, so this path always sends an empty device
            // note.
            ApplicationStatus.deviceNoteValue = "";
            Connection pConnection;
            pConnection = new Connection();
            pConnection.Set_DeviceNote_to_Request(ApplicationStatus.deviceNoteValue);
            Logger.AddScreenTransitionLog(Resources.logOperationPageDeviceNote, Resources.logOperationPageConfirm);
            LeftPaneTransition transition = new LeftPaneTransition();
            transition.ProgressAnimationStart(progressAnimationOperation.next, TransitionEventNextScreen, 0);
        }
        private void LoadedDelegate()
        {
            LoadControl();
        }
    }
}
