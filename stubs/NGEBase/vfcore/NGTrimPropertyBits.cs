// Stand-in for the native vfcore NGTrimPropertyBits: the flags of a track's trim state (which edges a trim holds, and how); the stand-in engine reports none.
namespace vfcore
{
	public static class NGTrimPropertyBits
	{
		public const uint eTrimHasIn = 0x01;
		public const uint eTrimHasOut = 0x02;
		public const uint eTrimHasCenter = 0x04;
		public const uint eTrimHasInCenter = eTrimHasIn | eTrimHasCenter;
		public const uint eTrimHasCenterOut = eTrimHasCenter | eTrimHasOut;
		public const uint eTrimHasInOutSwapped = 0x08;
		public const uint eTrimHasAsymVol = 0x10;
		public const uint eTrimHasAsymTrans = 0x20;
		public const uint eTrimItems = 0x40;
	}
}
