/*
 * A model and property-change contract adding only a dual-mode flag.
 */
using Braveren.AppFramework.WPF;
using System.ComponentModel;

namespace Braveren.RenroTia.Api
{
    public interface IPanoPreviewModel : IModel, INotifyPropertyChanged 
    {
        bool IsDualMode { get; set; }
    }
}
