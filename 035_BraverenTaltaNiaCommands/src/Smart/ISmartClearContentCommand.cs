namespace Braveren.TaltaNia.Commands.Smart
{
	/// <summary>
	/// Clears the content of the specified 
	/// Smart Tool Strip or Smart Template.
	/// </summary>
	public interface ISmartClearContentCommand : ISmartEditCommand, Braveren.AppFramework.ICommand
	{
		/// <summary>
		/// When set to true, the settings are reset as well as the content being cleared.
		/// </summary>
		bool ResetSettings { set; }
	}
}
