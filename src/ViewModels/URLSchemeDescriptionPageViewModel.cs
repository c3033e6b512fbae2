/*
 * Collects an optional device description and stores it directly in the shared
 * ApplicationStatus.deviceNoteValue rather than in a private field. Whether that text is empty
 * drives both the Next button's enabled state and the Skip button's visibility. The constructor
 * sets both states from the stored value, so returning to the page shows matching buttons, and the
 * Description setter recomputes them on each change. Next and Skip both set
 * ApplicationStatus.deviceNote, hand the note (or an empty string) to a new Connection through
 * Set_DeviceNote_to_Request, and switch to the usage procedure page.
 */
using Reactive.Bindings;
using System;
using System.Windows;
using keymanagerV2win_ver2.Modules;

namespace keymanagerV2win_ver2.ViewModels
{
    public class URLSchemeDescriptionPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Re-entry guard for the command handlers; while it is set, edits to Description are
        /// ignored as well.
        /// </summary>
        bool _isProcessing;
        private string _description;
        private string _descriptionTitle;
        public DelegateCommand URLSchemeDescriptionPageNextCommand { get; private set; }
        public DelegateCommand URLSchemeDescriptionPageSkipCommand { get; private set; }
        public DelegateCommand LoadedCommand { get; set; }
        public ShowContentControl _contentControl = ShowContentControl.GetInstance();
        public ReactiveProperty<bool> IsNextButtonEnabled { get; set; }
        public ReactiveProperty<Visibility> IsSkipButtonVisibility { get; set; }

        public string Description
        {
            // Each read pulls ApplicationStatus.deviceNoteValue and overwrites the backing field,
            // so the setter compares against whatever was last read rather than a private copy.
            get => _description = ApplicationStatus.deviceNoteValue;
            set
            {
                if (_isProcessing)
                {
                    return;
                }

                // When the binding writes back the same text that was last read, nothing is stored
                // and no change notification is raised.
                if (_description != value)
                {
                    ApplicationStatus.deviceNoteValue = value;
                    // Non-empty text enables Next and hides Skip; clearing the box back to ""
                    // disables Next and shows Skip again, so exactly one way forward is offered.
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
                    OnPropertyChanged(nameof(Description));
                }
            }
        }
        /// <summary>
        /// Read-only title taken from ApplicationStatus.deviceNoteTitle on each read.
        /// </summary>
        public string DescriptionTitle { get => _descriptionTitle = ApplicationStatus.deviceNoteTitle; }

        /// <summary>
        /// コンストラクター
        /// </summary>
        public URLSchemeDescriptionPageViewModel()
        {
            URLSchemeDescriptionPageNextCommand = new DelegateCommand(URLSchemeDescriptionPageNextCommandDelegate);
            URLSchemeDescriptionPageSkipCommand = new DelegateCommand(URLSchemeDescriptionPageSkipCommandDelegate);
            LoadedCommand = new DelegateCommand(LoadedDelegate);
            IsNextButtonEnabled = new ReactiveProperty<bool>();
            IsNextButtonEnabled = new ReactiveProperty<bool>();

            // The starting state mirrors the setter's rule, so a note kept from an earlier visit
            // starts with Next enabled.
            if (!String.IsNullOrEmpty(ApplicationStatus.deviceNoteValue))
            {
                IsNextButtonEnabled.Value = true;
            }
            else
            {
                IsNextButtonEnabled.Value = false;
            }
            // Skip is shown only while the stored note has zero length, the inverse of Next's
            // enabled state set just above.
            IsSkipButtonVisibility = new ReactiveProperty<Visibility>();
            //スキップボタンの表示/非表示判定
            if (ApplicationStatus.deviceNoteValue.Length > 0)
            {
                IsSkipButtonVisibility.Value = Visibility.Hidden;
            }
            else
            {
                IsSkipButtonVisibility.Value = Visibility.Visible;
            }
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
        /// 説明文入力時→「次へ」ボタン（説明入り）
        /// </summary>
        void URLSchemeDescriptionPageNextCommandDelegate()
        {
            if (_isProcessing)
            {
                return;
            }
            _isProcessing = true;
            Logger.AddButtonClickLog("URLSchemeDescriptionPage", "URLSchemeDescriptionPageNextButton");
            Logger.AddScreenTransitionLog("URLSchemeDescriptionPage", "URLSchemeProcedurePage");
            // Marks the description step as passed; the Skip handler sets the same flag.
            ApplicationStatus.deviceNote = true;
            Connection connection = new Connection();
            // Sends the typed note to the connection; the text also stays in ApplicationStatus,
            // and the identification page later passes the same value to its apply call.
            connection.Set_DeviceNote_to_Request(ApplicationStatus.deviceNoteValue);
            _contentControl.URLSchemeContentActiveView = new URLSchemeUsageProcedurePageViewModel();
            _isProcessing = false;
        }
        /// <summary>
        /// 説明文入力時→「スキップ」ボタン
        /// </summary>
        void URLSchemeDescriptionPageSkipCommandDelegate()
        {
            if (_isProcessing)
            {
                return;
            }
            Logger.AddButtonClickLog("URLSchemeDescriptionPage", "URLSchemeDescriptionPageSkipButton");
            Logger.AddScreenTransitionLog("URLSchemeDescriptionPage", "URLSchemeProcedurePage");
            ApplicationStatus.deviceNote = true;
            Connection connection = new Connection();
            // Skip clears the stored note before sending an empty one, so later steps that read
            // deviceNoteValue, such as the apply request, see "" rather than any earlier text.
            ApplicationStatus.deviceNoteValue = "";
            connection.Set_DeviceNote_to_Request("");
            _contentControl.URLSchemeContentActiveView = new URLSchemeUsageProcedurePageViewModel();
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
