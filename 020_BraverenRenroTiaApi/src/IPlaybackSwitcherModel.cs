using System.Collections.Generic;
using Braveren.TaltaNia;
using Braveren.AppFramework;

namespace Braveren.RenroTia.Api
{
	/// <summary>
	/// The display mode set through the command should be one of AllowedDisplayModes.
	/// </summary>
	public interface IPlaybackSwitcherModel
	{
		PlaybackDisplayMode PlaybackDisplayMode { get; set; }
		System.Windows.Input.ICommand SetPlaybackDisplayModeCommand { get; }
	    IEnumerable<PlaybackDisplayMode> AllowedDisplayModes { get; set; }

		// Indicates whether stereoscopic monitoring controls should be displayed.  If Desktop Graphics Card that supports stereoscopic monitoring is there in the system
		// it gets true else it is false.
		bool Is3DVisionHardwarePresent { get; }
	}
}
