/*
 * A context menu view with no commands of its own that returns the shared MaskClipContextMenu and
 * sets itself as its DataContext on opening or when ClipModel changes.
 */
using System.ComponentModel;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	public class MaskClipContextMenuView : BaseContextMenuView
	{
		public override ContextMenu MenuElement
		{
			get { return MaskClipContextMenu.Instance; }
		}

		public override string ViewName
		{
			get { return "MaskClipContextMenuView"; }
		}

		public override void PrepareOpen()
		{
			MenuElement.DataContext = this;
		}
		
		public override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			string propertyName = e.PropertyName;
			if (propertyName == "ClipModel")
			{
				PrepareOpen();
			}
		}
	}
}
