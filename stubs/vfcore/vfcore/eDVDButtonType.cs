// Stand-in for the native titler's disc menu button kinds, which the title commands hand to the titler.
namespace vfcore
{
	public enum eDVDButtonType
	{
		eRegular,
		eRegularByBounds,
		eAlphaInsensitiveButton,
		eButtonWithSelector,
		eFullSelector,
		eImageSelector
	}
}
