/*
 * Custom modal message dialog. Callers pass a title, message, icon option and button-type string
 * to show, which become the window's binding data. The call returns OK when the button named
 * OKButton was clicked and Cancel otherwise. The inherited Show and ShowDialog are hidden and
 * throw, so show is the only entry point. It picks the icon, sets the data context, optionally
 * sets the owner and blocks in the base modal loop.
 */
using keymanagerV2win_ver2.Modules;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;

namespace keymanagerV2win_ver2.Views
{
    /// <summary>
    /// Interaction logic for NORDEVANMessageBox.xaml
    /// </summary>
    public partial class NORDEVANMessageBox : Window
    {
        /// <summary>
        /// Binding source for the dialog; the XAML binds title, TitleVisibility, message and
        /// buttonType.
        /// </summary>
        private class BindingData : NotifyHelper
        {
            private Visibility _titleVisibility;
            public Visibility TitleVisibility
            {
                get { return _titleVisibility; }
                set { this._titleVisibility = value; this.notifyPropertyChanged(nameof(TitleVisibility)); }
            }
            /// <summary>
            /// A null or empty title writes Collapsed straight into the visibility field, while a
            /// non-empty title leaves the visibility as it was.
            /// </summary>
            public string title { get { return _title; } set { _title = value; if (string.IsNullOrEmpty(_title)) { _titleVisibility = Visibility.Collapsed; }  this.notifyPropertyChanged(nameof(title)); } }
            public string message { get { return _message; } set { _message = value; this.notifyPropertyChanged(nameof(message)); } }
            public string option { get { return _option; } set { _option = value; this.notifyPropertyChanged(nameof(option));  } }
            public string buttonType { get { return _buttonType; } set { _buttonType = value; this.notifyPropertyChanged(nameof(buttonType)); } }
            private string _title = "";
            private string _message = "";
            private string _option = "";
            private string _buttonType = "";
        }

        /// <summary>
        /// Because the result starts as Cancel, closing the dialog any way other than a button
        /// click returns Cancel.
        /// </summary>
        private MessageBoxResult result { get; set; } = MessageBoxResult.Cancel;

        public NORDEVANMessageBox()
        {
            InitializeComponent();
            this.Effect = new DropShadowEffect()
            {
                Color = Colors.Black,
                BlurRadius = 20,
                ShadowDepth = 0,
                Opacity = 0.25,
                RenderingBias = RenderingBias.Performance
            };
            // infoMessageBoxに基づき初期フォーカス設定
            Loaded += NORDEVANMessageBox_Loaded;
        }

        private void NORDEVANMessageBox_Loaded(object sender, RoutedEventArgs e)
        {
            // OK gets the initial focus only when it is visible; otherwise focus is left where the
            // window puts it.
            if (OKButton.Visibility == Visibility.Visible)
            {
                OKButton.Focus();
            }
        }

        //ウィンドウ呼び出し用
        public MessageBoxResult show(string title, string message, string option, string buttonType, Window owner = null)
        {
            this.IconImage.Source = ConvertBitmap(option);
            this.DataContext = new BindingData() { title = title, message = message, option = option, buttonType = buttonType };
            if (owner != null) { this.Owner = owner;}
            // This call must go to the base class, because this class's own ShowDialog throws. It
            // blocks until Button_Click or some other close ends the dialog.
            base.ShowDialog();
            return result;
        }
       
        //ボタンの動作
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // OriginalSource is the element that raised the click, so one handler can serve
            // several buttons. Anything that is not a Button is ignored and leaves the dialog
            // open.
            var button = e.OriginalSource as Button;
            if (button == null) { return; }
            if (button.Name.Equals("OKButton")) { result = MessageBoxResult.OK;} else { result = MessageBoxResult.Cancel; }
            Close();
           
        }



        //アイコンの設定
        private ImageSource ConvertBitmap(string option)
        {
            ImageSource image = null;
            // The "error" and "warning" option values select their own icons. Any other value,
            // including null or "info", falls back to the info icon.
            if (option == "error") {image = new BitmapImage(new Uri("../Resources/status_expired@2x.png", UriKind.Relative));
            }else if (option == "warning") {image = new BitmapImage(new Uri("../Resources/icon_alert@2x.png", UriKind.Relative));
            }else { image = new BitmapImage(new Uri("../Resources/icon_info@2x.png", UriKind.Relative)); }
            return image;
        }

        //Show/ShowDialogはメッセージボックスに一方的な情報伝達を目的とし、オプション引数を受け付けていないためエラーを起こしている（はず）
        public new void Show()
        {
            throw new NotSupportedException("Please use 'show' method.");
        }
        public new void ShowDialog()
        {
            throw new NotSupportedException("Please use 'show' method.");
        }

        private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.DragMove();
        }
    }
}
