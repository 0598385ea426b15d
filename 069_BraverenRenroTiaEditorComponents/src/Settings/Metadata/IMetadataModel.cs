using System.ComponentModel;

using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.Export.Settings.Metadata
{
    /// <summary>
    /// Model behind the metadata view.
    /// </summary>
    public interface IMetadataModel :
        IModel,
        INotifyPropertyChanged
    {
    }
}
