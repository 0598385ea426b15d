// Stand-in for the engine's formatter (pan and zoom) effect behind S_iaf_NGEBase's formatter commands: its parameter layout is the engine's, so without it a property is kept as given.
using Braveren.TaltaNia;

internal static class NativeFormatter
{
	internal static IOperatorProperty GetPanAndZoomProperty(IOperatorProperty oldProperty, FormatterInterpolationMode mode, TimeInterpolation timeInterpolation)
	{
		return oldProperty;
	}
}
