using Braveren.AppFramework.WPF;
using System.ComponentModel;
using System.Windows.Input;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// The title's stereoscopic settings; the attributes panel hands it Adapter and Document.
    /// </summary>
    public interface IStereoscopicAttributesModel : IModel, INotifyPropertyChanged, IBaseTitleEditorModel
    {
        ICommand TieToStereoscopicPropertyCommand { get; }
    }
}
