using System.ComponentModel;

using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.Export.Settings.TargetDrive
{
    /// <summary>
    /// Model behind the export bins panel.
    /// </summary>
    public interface IProjectBinsTagModel :
        IModel,
        INotifyPropertyChanged
    {
    }
}
