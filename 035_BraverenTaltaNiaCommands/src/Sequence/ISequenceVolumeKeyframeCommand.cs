/*
 * Defines the volume keyframe actions and a sequence edit command that takes one action along with
 * track, object, position, volume, shift and snap settings.
 */
namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Values follow declaration order, so AddKey is 0 and Previous is 16.
	/// </summary>
	public enum SequenceVolumeKeyframeAction
	{
		AddKey,
		DeleteAllKeys,
		DeleteKey,
		Level,
		Slip,
		Slide,
		Set,
		Move,
		LevelAll,
		SlipAll,
		Ramp,
		DeleteAllClipKey,
		// Moves between the keys of the volume line rather than editing them.
		GoTo,
		Back,
		Reset,
		Next,
		Previous
	}

	public interface ISequenceVolumeKeyframeCommand : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
		uint TrackIndex { set; }
		
		uint ObjectIndex { set; }
		
		MTime Position { set; }
		
		double Volume { set; }
		
		MTime Shift { set; }
		
		bool SnapVolume { set; }

		SequenceVolumeKeyframeAction Action { set; }
	}
}
