/*
 * Handles command errors by showing a modal error box for DocumentReadOnlyError and returning
 * true. It returns false for every other error, marking it as not handled.
 */
using System.Text;
using System.Windows;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

using Braveren.RenroTia.Api;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.Desktop
{
    public class MessageCommandErrorHandler : ICommandErrorHandler
    {
        #region ICommandErrorHandler Members

        public bool Process(ICommandError error)
        {
            if (error is DocumentReadOnlyError)
            {
                Braveren.AppFramework.WPF.BraverenMessageBox.Show(StringTranslator.GetString("Desktop.CommandMessage_DocumentIsReadOnly"), StringTranslator.GetString("Desktop.CommandErrorMessageCaption"), MessageBoxButton.OK, MessageBoxImage.Error);
                return true;
            }

            return false;
        }

        #endregion

        #region IPublicInterface Members

        public string Description
        {
            get { return "Message Error Handler"; }
        }
        #endregion
    }
}
