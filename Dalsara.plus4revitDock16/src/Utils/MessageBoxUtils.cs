using System.Windows;
using Ac.Mui;

namespace Dalsara.plus4revitDock16.Utils
{
    /// <summary>
    /// Utility class for showing messages
    /// </summary>
    /// <remarks>Caption text is localized , "TOOLS 4 BIM Dock" by default</remarks>
    public static class MessageBoxUtils
    {
        /// <summary>
        /// Localized once, when the class is first used; a later language change does not update
        /// the caption.
        /// </summary>
        public static string Title = Localization.GetString("labelTOOLS4BIMDock", "TOOLS 4 BIM Dock");

        /// <summary>
        /// Show Yes No messege to the User
        /// </summary>
        public static bool ShowYesNoMessage(string message)
        {
            // Only Yes returns true. The message must not be null, because ToString is called on
            // it.
            return (MessageBox.Show(message.ToString(), Title, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes);
        }

        /// <summary>
        /// Show Info message
        /// </summary>
        public static void ShowInfoMessage(string message)
        {
            MessageBox.Show(message.ToString(), Title, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Show Error message with Hand sign
        /// </summary>
        /// <param name="message"></param>
        public static void ShowErrorMessage(string message)
        {
            MessageBox.Show(message.ToString(), Title, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
