// Stands in for the disc preview ActiveX control's Windows Forms wrapper (AxDVDPreview): the engine's disc player. Here it is an empty control; nothing plays.
using System.Windows.Forms;

namespace AxDVDPreview
{
	public class AxCDSPrevCtrl : Control
	{
		public void Initialize(int parentWindow, object projectData, object graphManager, object menuSelection, object objectSelection)
		{
		}

		public void IsIntro(out bool isIntro)
		{
			isIntro = false;
		}

		public void IsPlaying(ref bool isPlaying)
		{
			isPlaying = false;
		}

		public void IsStartingPreview(out bool isStartingPreview)
		{
			isStartingPreview = false;
		}

		public void StartPreview()
		{
		}

		public void StartFirstPlay()
		{
		}

		public void NextChapter()
		{
		}

		public void PreviousChapter()
		{
		}

		public void OnEnter()
		{
		}

		public void OnMenuButton()
		{
		}

		public void OnPlayButton()
		{
		}

		public void OnPauseButton()
		{
		}

		public void OnStopButton()
		{
		}

		public void OnFastForwardButton()
		{
		}

		public void OnRewindButton()
		{
		}

		public void OnUpArrow()
		{
		}

		public void OnDownArrow()
		{
		}

		public void OnLeftArrow()
		{
		}

		public void OnRightArrow()
		{
		}
	}
}
