namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Deletes a panel source (mask shape) of the filter source.
	/// </summary>
	public interface ISequencePanelSourceCommand_Delete : ISequencePanelSourceCommandBase, Braveren.AppFramework.ICommand
	{
	}
}
