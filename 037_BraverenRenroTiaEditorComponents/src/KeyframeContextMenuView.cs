/*
 * Returns the menu from KeyframeContextMenu.Instance and sets its DataContext to this view, both
 * in PrepareOpen and whenever a non-null model is assigned.
 */
using Braveren.AppFramework.WPF;
using System.Windows;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	public class KeyframeContextMenuView: BaseContextMenuView
	{
		public override ContextMenu MenuElement
		{
			get { return KeyframeContextMenu.Instance; }
		}

		public override void PrepareOpen()
		{
			MenuElement.DataContext = this;
		}

		protected override void OnModelChanged( IModel oldValue, IModel newValue )
		{
			// A null model skips rebinding, so the menu keeps its previous DataContext.
			if (newValue != null)
			{
				PrepareOpen();
			}
		}
	}
}
