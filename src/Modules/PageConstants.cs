/*
 * Constants shared by page code: page indices cast to int to index page arrays, int values for
 * progress animation and page loading, and enums whose member names are written to logs.
 */
namespace keymanagerV2win_ver2.Modules
{
    /// <summary>
    /// ページ番号（intにキャストして利用する）
    /// </summary>
    public enum EnumPageNumber
    {
        /// <summary>
        /// Page1 is 0, so contentViews[(int)EnumPageNumber.Page1] is the first page of the current
        /// list.
        /// </summary>
        Page1 = 0,
        Page2 = 1,
        Page3 = 2,
    }

    /// <summary>
    /// ページ遷移時の進捗アニメーション状態（0:Waiting 1:Working 2:Completed）
    /// </summary>
    public static class progressAnimationOperation
    {
        public const int back = 0;
        /// <summary>
        /// next, nextConfirmation and nextApplyComplete all equal 2, so code that compares these
        /// values cannot tell them apart.
        /// </summary>
        public const int next = 2;
        public const int nextConfirmation = 2;
        public const int nextApplyComplete = 2;
    }

    /// <summary>
    /// ページ読み込み時の状態（1:Working）と、次へで飛ばすページ数（0）
    /// </summary>
    public static class PageProgressImageChoice
    {
        /// <summary>
        /// Only InputHost and ApplyConfirmation are 1; every other constant here is 0.
        /// </summary>
        public const int circleStatusBarInputHost = 1;
        public const int circleStatusBarStorageSelect = 0;
        public const int circleStatusBarInputUserIDPassword = 0;
        public const int circleStatusBarInputReason = 0;
        public const int circleStatusBarApplyConfirmation = 1;
        public const int circleStatusBarApplyComplete = 0;
    }

    /// <summary>
    /// ログに名前で出力するページ種別
    /// </summary>
    public enum PageType
    {
        WithdrawalLoginPage,
        WithdrawalProcedurePage,
        WithdrawalProcedureResultPage,
    }

    /// <summary>
    /// ログに名前で出力するボタン種別
    /// </summary>
    public enum ButtonType
    {
        WithdrawalLoginPageNextButton,
        WithdrawalLoginPageBackButton,
        WithdrawalProcedureResultPageNextButton,
    }
}
