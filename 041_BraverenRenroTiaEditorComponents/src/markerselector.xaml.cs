/*
 * Declares two color-index dependency properties for the MarkerSelector XAML: CurrentColorIdx, an
 * int defaulting to 0, and SelectedColorIdx, an object defaulting to 0.
 */
using System.Windows;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
	public partial class MarkerSelector : UserControl
	{
		public static readonly DependencyProperty CurrentColorIdxProperty = DependencyProperty.Register("CurrentColorIdx", typeof(int), typeof(MarkerSelector), new UIPropertyMetadata(0));
		/// <summary>
		/// Typed object, so a binding can supply any value; the default is a boxed int 0, and
		/// readers must cast.
		/// </summary>
		public static readonly DependencyProperty SelectedColorIdxProperty = DependencyProperty.Register("SelectedColorIdx", typeof(object), typeof(MarkerSelector), new UIPropertyMetadata(0));

		public MarkerSelector()
		{
			InitializeComponent();
		}

        public int CurrentColorIdx
        {
            get { return (int)GetValue(CurrentColorIdxProperty); }
			set { SetValue(CurrentColorIdxProperty, value); }
        }

		public object SelectedColorIdx
		{
			get { return GetValue(SelectedColorIdxProperty); }
			set { SetValue(SelectedColorIdxProperty, value); }
		}
	}
}
