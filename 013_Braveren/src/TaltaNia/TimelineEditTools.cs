namespace Braveren.TaltaNia
{
	/// <summary>
	/// Normal is 0, the default tool for an unset field.
	/// </summary>
	public enum TimelineEditTools
	{
		Normal,
		Slip,
		Slide,
		Rolling,
		Stretch,
		// The ripple trim tool, and dropping a transition in insert or overwrite mode.
		Trim,
		TransitionInsert,
		TransitionOverWrite,
		// The arc, edit and smart tools, each a tool of its own beside the normal (select) tool.
		ARC,
		Edit,
		SmartTool
	}
}
