/*
 * Model contract holding one authoring-mode flag, with property change notification.
 */
using Braveren.AppFramework.WPF;
using System.ComponentModel;

namespace Braveren.RenroTia.Api
{
    public interface IAuthoringModeModel : IModel, INotifyPropertyChanged
    {
        bool EnabledAuthoringMode { get; set; }
    }
}
