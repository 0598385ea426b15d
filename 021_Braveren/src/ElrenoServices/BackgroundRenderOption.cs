/*
 * Background rendering choice: None, explicitly on, or explicitly off.
 */
namespace Braveren.TaltaNia
{
	public enum BackgroundRenderOption
	{
		None,
		On,
		Off,
	};
}
