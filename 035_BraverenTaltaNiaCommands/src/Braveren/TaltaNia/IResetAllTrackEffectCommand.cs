namespace Braveren.TaltaNia
{
	/// <summary>
	/// Resets every effect of the clip.
	/// </summary>
	public interface IResetAllTrackEffectCommand : Commands.Sequence.ISequenceEditCommand, ITrackEffectBaseCommand, Braveren.AppFramework.ICommand
	{
	}
}
