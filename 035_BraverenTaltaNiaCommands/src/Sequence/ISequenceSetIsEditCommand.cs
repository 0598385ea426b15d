/*
 * Declares a sequence edit command that adds one write-only Guid, EditID.
 */
using System;

namespace Braveren.TaltaNia.Commands.Sequence
{
	public interface ISequenceSetIsEditCommand : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
		Guid EditID { set; }
	}
}
