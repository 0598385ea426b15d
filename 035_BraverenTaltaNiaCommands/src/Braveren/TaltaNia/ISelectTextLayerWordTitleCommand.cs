namespace Braveren.TaltaNia
{
	/// <summary>
	/// Selects the word of the text layer at the caret.
	/// </summary>
	public interface ISelectTextLayerWordTitleCommand : ITitleCommand, Braveren.AppFramework.ICommand
	{
	}
}
