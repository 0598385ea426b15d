// Stand-in for the native titler adapter's IMGAdapter::eValueType: the unit a motion parameter's value is given in.
namespace IMGAdapter
{
	public enum eValueType
	{
		IMGValueType_None,
		IMGValueType_Percent,
		IMGValueType_Degree,
		IMGValueType_Pixel
	}
}
