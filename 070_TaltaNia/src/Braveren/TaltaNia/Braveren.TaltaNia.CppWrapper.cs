/*
 * Color space bit flags that combine with OR, so RGB32 | YUV442 gives 3.
 */
namespace Braveren.TaltaNia
{
	[System.Flags]
	public enum SuppurtedColorSpaces : int
	{
		RGB32 = 1,
		YUV442 = 2
	}
}
