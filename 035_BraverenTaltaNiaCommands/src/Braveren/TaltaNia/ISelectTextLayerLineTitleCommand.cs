namespace Braveren.TaltaNia
{
	/// <summary>
	/// Selects the line of the text layer at the caret.
	/// </summary>
	public interface ISelectTextLayerLineTitleCommand : ITitleCommand, Braveren.AppFramework.ICommand
	{
	}
}
