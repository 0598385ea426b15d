/*
 * Declares a sequence edit command whose one added input is a write-only time.
 */
namespace Braveren.TaltaNia.Commands.Sequence
{
	public interface ISequenceTrimSnapMonitorCommand : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
		MTime Time { set; }
	}
}
