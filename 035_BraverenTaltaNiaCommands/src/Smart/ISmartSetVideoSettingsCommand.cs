namespace Braveren.TaltaNia.Commands.Smart
{
	/// <summary>
	/// Set the video settings of the specified 
	/// Smart Tool Strip or Smart Template.
	/// </summary>
	public interface ISmartSetVideoSettingsCommand : ISmartEditCommand, Braveren.AppFramework.ICommand
	{
		/// <summary>
		/// Replaces the video format of the target collection.
		/// </summary>
		VideoFormat Settings { set; }
	}
}
