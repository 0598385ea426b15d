/*
 * Declares a sequence edit command that takes one write-only track index.
 */
namespace Braveren.TaltaNia.Commands.Sequence
{
	public interface ISequenceSetMainTrackCommand : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
		uint TrackIndex { set; }
	}
}
