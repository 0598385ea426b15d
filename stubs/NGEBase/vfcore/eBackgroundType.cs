// Stand-in for the native titler's eBackgroundType: what a title's background is made of.
namespace vfcore
{
	public enum eBackgroundType
	{
		BT_None,
		BT_Color,
		BT_Gradient,
		BT_Image,
		BT_Video
	}
}
