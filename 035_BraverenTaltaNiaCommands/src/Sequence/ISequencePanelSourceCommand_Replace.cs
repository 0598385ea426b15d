namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Replaces the panel source of the filter source.
	/// </summary>
	public interface ISequencePanelSourceCommand_Replace : ISequencePanelSourceCommandBase, Braveren.AppFramework.ICommand
	{
	}
}
