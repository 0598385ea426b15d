/*
 * A brush parameter value holding one solid color as four settable byte channels: alpha, red,
 * green and blue.
 */
namespace Braveren.TaltaNia
{

    /// <summary>
    /// @ingroup PublicInterfaces
    /// </summary>
    public interface ISolidColorBrushParameterValue : IBrushParameterValue
    {
        byte ColorA { set; get; }
        byte ColorR { set; get; }
        byte ColorG { set; get; }
        byte ColorB { set; get; }
    }
}
