/*
 * Parameter for a show-gradient command: a linear gradient brush value, an alpha toggle and color
 * picker callbacks.
 */
namespace Braveren.RenroTia.Api
{
    using Braveren.AppFramework;
    using Braveren.TaltaNia;
    
    public interface IShowGradientCommandParameter : IColorPickerCallBacks
    {
        ILinearGradientBrushParameterValue Gradient { get; set; }
        bool ShowAlpha { get; set; }
    }
}
