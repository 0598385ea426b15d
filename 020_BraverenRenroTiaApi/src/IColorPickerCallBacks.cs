/*
 * Callback holder for a color picker: one delegate for solid color changes, one for gradient
 * changes, plus a caption and a refresh flag.
 */
using System.Windows.Media;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Each handler receives the new value as a brush parameter value.
    /// </summary>
    public delegate void ColorChangedHandler(Braveren.TaltaNia.ISolidColorBrushParameterValue NewColor);
    public delegate void GradientChangeHandler(Braveren.TaltaNia.ILinearGradientBrushParameterValue NewGradient);
    public interface IColorPickerCallBacks : Braveren.AppFramework.IPublicInterface
    {
        ColorChangedHandler ColorChangedCallBack
        {
            get;
            set;
        }

        GradientChangeHandler GradientChangedCallBack
        {
            get;
            set;
        }

        string Caption
        {
            get;
            set;
        }

        bool IsNeedRefresh
        {
            get;
            set;
        }
    }
}
