/*
 * Declares the contract of the view for a media editor sub-editor: it exposes an info panel, a
 * heads-up element and help topic and caption strings, and it receives keyboard events through
 * KeyActivity.
 */
using Braveren.AppFramework.WPF;
using _VA_CE = Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using _VA_EC = Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using System.ComponentModel;
using System.Windows.Input;

namespace MediaEditor
{
	// ****************************************************
	// public IMediaEditorSubEditorView
	// ****************************************************
	public interface IMediaEditorSubEditorView : IView, INotifyPropertyChanged
	{
		MediaEditorInfoPanel InfoPanel { get; }
		MediaEditorHeadsUp HeadsUp { get; }
		string HelpTopic { get; }
		string HelpCaption { get; }

		void KeyActivity(object sender, KeyEventArgs e);
	}
}
