/*
 * Base user control holding a back-reference to its owning ClipEditorAView.
 */
using System.Windows;
using System.Windows.Controls;

namespace MediaEditor
{
	public class ClipEditorAControlBase : UserControl
	{
		public ClipEditorAView _View;
	}
}
