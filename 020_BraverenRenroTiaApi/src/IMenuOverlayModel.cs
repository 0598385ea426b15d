/*
 * Combines model, property-change and DVD editor base contracts, adding only a settable IsVisible
 * flag.
 */
using Braveren.AppFramework.WPF;
using System.ComponentModel;

namespace Braveren.RenroTia.Api
{
    public interface IMenuOverlayModel : IModel, INotifyPropertyChanged, IBaseDVDEditorComponentsModel, IBaseDVDEditorModel
    {
        bool IsVisible { get; set; }
    }
}
