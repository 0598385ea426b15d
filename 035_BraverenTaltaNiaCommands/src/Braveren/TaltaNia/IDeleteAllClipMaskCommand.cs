namespace Braveren.TaltaNia
{
	/// <summary>
	/// Deletes every mask of the clip.
	/// </summary>
	public interface IDeleteAllClipMaskCommand : Commands.Sequence.ISequenceEditCommand, ITrackEffectBaseCommand, Braveren.AppFramework.ICommand
	{
	}
}
