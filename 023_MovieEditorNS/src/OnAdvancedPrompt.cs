using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using System.Windows;

namespace MovieEditorNS
{
    /// <summary>
    /// Asks before the multi-camera timeline is handled while the project has unsaved or temporary
    /// changes; ShowDialog is true when the user goes on.
    /// </summary>
    class OnAdvancedPrompt
    {
        public bool? ShowDialog()
        {
            MessageBoxResult result = BraverenMessageBox.Show(StringTranslator.GetString("MNS.MovieEditor.OnAdvancedPrompt.Text"),
                StringTranslator.GetString("MNS.MovieEditor.OnAdvancedPrompt.Title"), MessageBoxButton.OKCancel);
            return result == MessageBoxResult.OK;
        }
    }
}
