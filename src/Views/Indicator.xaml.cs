/*
 * Overlay control that holds keyboard focus while it is loaded and then gives it back. On load it
 * records the focused element and takes focus. On unload it returns focus to that element if the
 * element is still loaded and focusable.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace keymanagerV2win_ver2.Views {
    /// <summary>
    /// Indicator.xaml の相互作用ロジック
    /// </summary>
    public partial class Indicator : UserControl {
        private IInputElement _previouslyFocusedElement;

        public Indicator() {
            InitializeComponent();

            this.Loaded += Indicator_Loaded;
            this.Unloaded += Indicator_Unloaded;
        }



        private void Indicator_Loaded(object sender, RoutedEventArgs e) {
            // ✅ 現在のフォーカスを保存
            _previouslyFocusedElement = Keyboard.FocusedElement;

            // ✅ フォーカス奪取のため Focusable をON
            this.Focusable = true;
            this.Focus();

            // ✅ ウィンドウ内で最優先フォーカスを確保
            Window window = Window.GetWindow(this);
            if (window != null) {
                window.Focus(); // Alt+Tab直後でも強制的にウィンドウを前面に

                // ✅ IndicatorView にフォーカスを設定
                this.Focus();
                Keyboard.Focus(this);
                // Inside a window, these handlers mark focus events as handled and call Focus
                // again whenever focus leaves, so the indicator keeps focus until it is unloaded.
                this.GotKeyboardFocus += (s, e1) => e1.Handled = true; // 抑止
                this.LostKeyboardFocus += (s, e1) => {
                    // ✅ 勝手にフォーカスを外されたら元に戻す
                    this.Focus();
                    e1.Handled = true;
                };
            }
        }

        private void Indicator_Unloaded(object sender, RoutedEventArgs e) {
            // ✅ アンロード時に元のフォーカスに戻す
            if (_previouslyFocusedElement != null) {
                try {
                    // Focus returns only to a loaded, focusable FrameworkElement. Any exception is
                    // swallowed, and the saved reference is always cleared.
                    if (_previouslyFocusedElement is FrameworkElement fe && fe.IsLoaded && fe.Focusable) {
                        _previouslyFocusedElement.Focus();
                        Keyboard.Focus(_previouslyFocusedElement);
                    }
                } catch {
                    // 何もしない
                } finally {
                    _previouslyFocusedElement = null; // 念のためクリア
                }
            }
        }



    }
}
