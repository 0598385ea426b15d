/*
 * Turns an edit-action error into user feedback: the base processor's ProcessError does nothing,
 * and the message processor keeps the error passed to its constructor and shows that error's
 * message, titled with its action text, in an OK box with an exclamation icon.
 */
using Braveren.AppFramework.WPF;
using System.Windows;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class EditActionErrorProcessorBase : Api.IEditActionErrorProcessor
    {
        public virtual void ProcessError()
        {
        }
    }

    public class EditActionErrorMessageProcessor : EditActionErrorProcessorBase
    {
        private EditActionMessageError _error;

        public EditActionErrorMessageProcessor(EditActionMessageError error)
            : base()
        {
            _error = error;
        }

        public override void ProcessError()
        {
            BraverenMessageBox.Show(_error.Message, _error.ActionText, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }
    }
}
