using Braveren.AppFramework.WPF;
using System.ComponentModel;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// The menu button settings of a disc menu title; the attributes panel hands it Adapter and
    /// Document.
    /// </summary>
    public interface IMenuButtonAttributesModel : IModel, INotifyPropertyChanged, IBaseTitleEditorModel
    {
    }
}
