// Stands in for the GraphBuilderLib COM library (the video engine's playback graph): a window rectangle.
namespace GraphBuilderLib
{
	public struct tagRECT
	{
		public int left;
		public int top;
		public int right;
		public int bottom;
	}
}
