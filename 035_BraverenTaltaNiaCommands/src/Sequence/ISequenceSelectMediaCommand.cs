using System;

namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Selects all instances of the specified media within the marked range in the timeline.
	/// </summary>
	public interface ISequenceSelectMediaCommand : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
		/// <summary>
		/// All clips of this media between MediaStart and MediaEnd are selected.
		/// </summary>
		Guid MediaGuid { set; }
		MTime MediaStart { set; }
		MTime MediaEnd { set; }
	}
}
