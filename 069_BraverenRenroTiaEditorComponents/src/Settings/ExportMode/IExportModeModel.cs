using System.ComponentModel;

using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.Export.Settings.ExportMode
{
    /// <summary>
    /// Model behind the export mode view.
    /// </summary>
    public interface IExportModeModel :
        IModel,
        INotifyPropertyChanged
    {
    }
}
