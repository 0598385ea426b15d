// Stands in for the GraphBuilderLib COM library (the video engine's playback graph): the event the graph raises when its state or position changes.
namespace GraphBuilderLib
{
	public delegate void _IVCEGraphManagerEvents_GraphEventEventHandler(uint dwGraphType, int lEvent, int lParam1, int lParam2);
}
