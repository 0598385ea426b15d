namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Sets the selection of 0 or more clips or transitions on the Storyline.
	/// </summary>
	public interface IStorylineSelectionSetCommand : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
	    /// <summary>
	    /// Column in the Storyline to start the selection.
	    /// </summary>
        uint StartGridIndex { set; }

	    /// <summary>
	    /// Column in the Storyline to end the selection.
	    /// </summary>
        uint EndGridIndex { set; }

	    /// <summary>
	    /// The new selection to make in the Storyline.  When ‘Toggle’ is specified, the any
	    /// items highlighted in the specified grid range are toggled between the current selection
	    /// and deselection states.
	    /// </summary>
		SelectionType SelectType { set; }
	}
}
