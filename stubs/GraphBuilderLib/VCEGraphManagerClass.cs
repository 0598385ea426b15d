// Stands in for the GraphBuilderLib COM library (the video engine's playback graph): the graph manager. No video engine here: nothing is decoded or shown; the graph keeps its state (1 running, 2 stopped, 3 paused) and position, and tells of each change.
namespace GraphBuilderLib
{
	public class VCEGraphManagerClass : VCEGraphManager
	{
		private const int EventStateChanged = 1;
		private const uint StateRunning = 1;
		private const uint StateStopped = 2;
		private const uint StatePaused = 3;
		private uint _state = StateStopped;
		private double _position;

		public event _IVCEGraphManagerEvents_GraphEventEventHandler GraphEvent;

		public void SetParentWindowEx(int hwnd)
		{
		}

		private object _production;

		public void SetProduction(object production, int flags, int position)
		{
			StopGraph();
			_production = production;
		}

		public void GetProductionData(out object production)
		{
			production = _production;
		}

		/// <summary>Plays back from a little before the position.</summary>
		public void PlayReview()
		{
			SetState(StateRunning);
		}

		/// <summary>Plays on from the position.</summary>
		public void PlayCue()
		{
			SetState(StateRunning);
		}

		public void Preview(int mode)
		{
		}

		public void ResizePreviewWindow(ref tagRECT rect, uint flags)
		{
		}

		/// <summary>No decoder: a production's length is not known here.</summary>
		public void GetGraphStartEndPos(out double start, out double end)
		{
			start = end = 0;
		}

		public void GetGraphState(out uint state)
		{
			state = _state;
		}

		public void PlayGraph()
		{
			SetState(StateRunning);
		}

		public void PauseGraph()
		{
			SetState(StatePaused);
		}

		public void StopGraph()
		{
			SetState(StateStopped);
		}

		public void Seek(int command, double position)
		{
			_position = position;
		}

		private void SetState(uint state)
		{
			_state = state;
			if (GraphEvent != null)
				GraphEvent(0, EventStateChanged, (int)state, 0);
		}
	}
}
