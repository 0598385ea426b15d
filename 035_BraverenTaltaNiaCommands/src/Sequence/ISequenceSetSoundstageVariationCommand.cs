/*
 * Declares a sequence edit command set through five write-only values: a variation ID, name,
 * organization, selection cookie and duration.
 */
namespace Braveren.TaltaNia.Commands.Sequence
{
	public interface ISequenceSetSoundstageVariationCommand : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
		ID VariationId { set; }
		string VariationName { set; }
		string Organization { set; }
		string SelectionCookie { set; }
		MTime Duration { set; }
	}
}
