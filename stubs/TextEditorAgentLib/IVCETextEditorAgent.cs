// Stands in for the TextEditorAgentLib COM library: the menu editor's in-place text editor, which takes format commands.
namespace TextEditorAgentLib
{
	public interface IVCETextEditorAgent
	{
		void EditorFormatCommand(string format);
	}
}
