/*
 * Bindable state for a canvas content control: an enable flag, an angle, vertical and horizontal
 * offsets, and pan, tilt and field-of-view values, each with a settable minimum and maximum.
 * Changes are announced through INotifyPropertyChanged.
 */
using System.ComponentModel;

namespace Braveren.RenroTia.Api
{
    public interface IEditorCanvasContentControlModel : INotifyPropertyChanged
    {
        bool IsEnable { get; set; }

        double Angle { get; set; }

        double Vertical { get; set; }

        double Horizontal { get; set; }

        double MinPan { get; set; }

        double MaxPan { get; set; }

        double Pan { get; set; }

        double MinTilt { get; set; }

        double MaxTilt { get; set; }


        double Tilt { get; set; }

        double MinFov { get; set; }

        double MaxFov { get; set; }

        double Fov { get; set; }
    }
}
