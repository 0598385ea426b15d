using System.ComponentModel;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Interface defining methods provided by all EditorWindow UI (outside of the editors) 
    /// </summary>
    public interface IEditorWindow : INotifyPropertyChanged
    {
        /// <summary>
        /// Indication to the editor window hosting this editor whether the hosted editor is running
        /// </summary>
        bool IsEditorRunning { get; set; }

        /// <summary>
        /// Message to communicate with the user via the title bar
        /// </summary>
        string MessageText { get; set; }
    }
}
