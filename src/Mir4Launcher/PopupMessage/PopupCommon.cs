using System.Windows;

namespace Mir4Launcher.PopupMessage
{
    /// <summary>
    /// The launcher's common message popup.
    /// </summary>
    public static class PopupCommon
    {
        public enum ButtonType
        {
            Ok
        }

        /// <summary>
        /// True when the popup is closed with OK.
        /// </summary>
        public static bool Show(string strMessage, ButtonType buttonType)
        {
            return MessageBox.Show(strMessage, string.Empty, MessageBoxButton.OK) == MessageBoxResult.OK;
        }
    }
}
