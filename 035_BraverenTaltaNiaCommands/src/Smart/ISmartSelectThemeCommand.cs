namespace Braveren.TaltaNia.Commands.Smart
{
	/// <summary>
	/// Processes a theme selection.
	/// </summary>
	public interface ISmartSelectThemeCommand : ISmartEditCommand, Braveren.AppFramework.ICommand
	{
	    /// <summary>
	    /// Specifies the Theme operator to set the theme on.
	    /// </summary>
        OperatorId Theme { set; }
	   
	    /// <summary>
	    /// To notify the command to update the parameters on all of the sequence effects with the same parameter names.
	    /// </summary>
        bool ApplyGlobalParameters { set; }
	}
}
