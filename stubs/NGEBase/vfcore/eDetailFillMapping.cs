// Stand-in for the native titler's eDetailFillMapping: how a fill is spread over a layer's text (whole layer, per line, word, letter or detail).
namespace vfcore
{
	public enum eDetailFillMapping
	{
		LayerFillMapping,
		PerLineFillMapping,
		PerWordFillMapping,
		PerLetterFillMapping,
		PerDetailFillMapping
	}
}
