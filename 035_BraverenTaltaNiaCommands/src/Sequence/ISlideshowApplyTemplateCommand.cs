using System;

namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Applies a slideshow template to all the currently selected clips in the sequence.
	/// </summary>
	public interface ISlideshowApplyTemplateCommand : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
	    /// <summary>
	    /// Sets the unique ID of the slideshow template to be used.
	    /// </summary>
		Guid TemplateRecordGuid { set; }
	}
}
