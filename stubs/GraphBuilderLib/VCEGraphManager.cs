// Stands in for the GraphBuilderLib COM library (the video engine's playback graph): the graph manager.
namespace GraphBuilderLib
{
	public interface VCEGraphManager
	{
		event _IVCEGraphManagerEvents_GraphEventEventHandler GraphEvent;
		void SetParentWindowEx(int hwnd);
		void SetProduction(object production, int flags, int position);
		void Preview(int mode);
		void ResizePreviewWindow(ref tagRECT rect, uint flags);
		void GetGraphStartEndPos(out double start, out double end);
		void GetGraphState(out uint state);
		void PlayGraph();
		void PauseGraph();
		void StopGraph();
		void Seek(int command, double position);
		void PlayReview();
		void PlayCue();
		void GetProductionData(out object production);
	}
}
