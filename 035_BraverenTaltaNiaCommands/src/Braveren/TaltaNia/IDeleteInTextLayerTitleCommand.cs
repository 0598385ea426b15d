namespace Braveren.TaltaNia
{
	/// <summary>
	/// Deletes the selected text of the text layer being edited.
	/// </summary>
	public interface IDeleteInTextLayerTitleCommand : ITitleCommand, Braveren.AppFramework.ICommand
	{
	}
}
