namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Resets the shapes of the panel source.
	/// </summary>
	public interface ISequencePanelSourceCommand_ResetShapes : ISequencePanelSourceCommandBase, Braveren.AppFramework.ICommand
	{
	}
}
