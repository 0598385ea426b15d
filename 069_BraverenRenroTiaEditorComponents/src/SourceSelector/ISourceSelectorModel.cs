using System.ComponentModel;

using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.Export.SourceSelector
{
    /// <summary>
    /// Model behind the source selector view.
    /// </summary>
    public interface ISourceSelectorModel :
        IModel,
        INotifyPropertyChanged
    {
    }
}
