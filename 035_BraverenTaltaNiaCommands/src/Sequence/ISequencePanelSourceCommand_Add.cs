namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Adds a panel source (mask shape) to the filter source.
	/// </summary>
	public interface ISequencePanelSourceCommand_Add : ISequencePanelSourceCommandBase, Braveren.AppFramework.ICommand
	{
	}
}
