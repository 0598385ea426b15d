/*
 * Model contract to show the color picker with a color or gradient parameter, hide it, and switch
 * gradient mode.
 */
using Braveren.AppFramework.WPF;
using System.Windows;
using System.ComponentModel;
using System.Windows.Media.Effects;

namespace Braveren.RenroTia.Api
{
    public interface IColorPickerModel : IModel, INotifyPropertyChanged
    {
        bool IsGradientMode { get; set; }

        void Show(IShowColorCommandParameter parameter);
        void Show(IShowGradientCommandParameter parameter);
        void Hide();
    }
}
