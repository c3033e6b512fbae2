/*
 * Value converter that hands values through unchanged in both directions, so a binding or template
 * can name a converter without altering the value; Convert and ConvertBack each return their input
 * as is.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace keymanagerV2win_ver2.ResourceDictionaries
{
    /// <summary>
    /// 遷移コンバータクラス
    /// </summary>
    public class TransitionConverter : IValueConverter
    {
        #region "IValueConverter メンバ"

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // 処理がないので、そのまま返す
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // 処理がないので、そのまま返す
            return value;
        }
        #endregion // "IValueConverter メンバ"
    }
}
