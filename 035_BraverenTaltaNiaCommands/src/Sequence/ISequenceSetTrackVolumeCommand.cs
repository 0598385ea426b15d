/*
 * Declares a sequence edit command taking a track index and a volume.
 */
namespace Braveren.TaltaNia.Commands.Sequence
{
	public interface ISequenceSetTrackVolumeCommand : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
		uint TrackIndex { set; }
		double Volume { set; }
	}
}
