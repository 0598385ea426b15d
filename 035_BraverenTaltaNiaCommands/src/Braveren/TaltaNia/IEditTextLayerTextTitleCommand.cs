namespace Braveren.TaltaNia
{
	/// <summary>
	/// Commits the edited text of the text layer.
	/// </summary>
	public interface IEditTextLayerTextTitleCommand : ITitleCommand, Braveren.AppFramework.ICommand
	{
	}
}
