/*
 * Adds a bindable IsDragging flag to a ContentControl, for items placed on an editor canvas to
 * expose their drag state.
 */
using System.Windows;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.Util
{
	public class EditorCanvasItemBase : ContentControl
	{
		public static readonly DependencyProperty IsDraggingProperty =
			DependencyProperty.Register("IsDragging", typeof(bool), typeof(EditorCanvasItemBase));


		public bool IsDragging
		{
			get
			{
				return (bool)GetValue(IsDraggingProperty);
			}
			set
			{
				SetValue(IsDraggingProperty, value);
			}
		}
	}

}
