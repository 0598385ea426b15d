/*
 * Declares the editor start types and the before/after split-view commands.
 */
namespace MediaEditor
{
	public enum StartTypeEnum
	{
		none,
		effectIndex,
	}

	public enum BeforeAfterCommands
	{
		SplitVertical2WindowsCommand,
		SplitHorizontal2WindowsCommand,
		SplitCommand
	};
}
