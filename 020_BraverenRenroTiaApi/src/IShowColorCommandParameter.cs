/*
 * Parameter for a show-color command: a solid color brush value, an alpha toggle and color picker
 * callbacks.
 */
namespace Braveren.RenroTia.Api
{
    using Braveren.AppFramework;
    using Braveren.TaltaNia;

    public interface IShowColorCommandParameter : IColorPickerCallBacks
    {
        ISolidColorBrushParameterValue Color { get; set; }
        bool ShowAlpha { get; set; }
    }
}
