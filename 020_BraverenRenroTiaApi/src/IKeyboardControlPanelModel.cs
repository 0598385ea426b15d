using System.ComponentModel;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// IKeyboardControlPanelModel interface
    /// </summary>
    public interface IKeyboardControlPanelModel : IModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Update shortcuts from KeyboardHelper
        /// </summary>
        void UpdateFromSettings();
    }
}
