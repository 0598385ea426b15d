/*
 * Hosts the pan-and-zoom editing view, which expects a PanAndZoomModel as its DataContext. Each
 * measure pass is wrapped by the model's IsUpdate flag and is followed by a change notice for
 * CurrentFormatterPreset. On load, the start, end, static and keyframe frames get their drag
 * cursors from application skin resources.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using Braveren.AppFramework;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;

namespace MediaEditor
{
	/// <summary>
	/// PanAndZoomControl.xaml 的交互逻辑
	/// </summary>
	public partial class PanAndZoomControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Looked up by name in the XAML namescope on each access; the result is null if no element
        /// has that name or the element is not a UIElement.
        /// </summary>
        public UIElement SettingsPanel
        {
            get { return this.FindName("SettingsPanel") as UIElement; }
        }
        public Grid InlayGrid
        {
            // Read from this control's resource dictionary, not from the visual tree; the result
            // is null when the entry is missing or is not a Grid.
            get { return this.Resources["InlayGrid"] as Grid; }
        }
        public event PropertyChangedEventHandler PropertyChanged;

	    private void OnPropertyChanged(string propName)
	    {
		    if (PropertyChanged != null)
	        {
		        PropertyChanged(this, new PropertyChangedEventArgs(propName));
	        }
	    }
        public PanAndZoomControl()
		{
			InitializeComponent();
		}

        /// <summary>
        /// Without a PanAndZoomModel the default measure runs unchanged. Otherwise IsUpdate is true
        /// only while the base measure runs, and CurrentFormatterPreset is announced after each
        /// pass so that bindings to it read it again.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            PanAndZoomModel m = this.DataContext as PanAndZoomModel;
            if (m == null)
                return base.MeasureOverride(availableSize);
            m.IsUpdate = true;
            var size = base.MeasureOverride(availableSize);
            m.IsUpdate = false;

            OnPropertyChanged("CurrentFormatterPreset");
            return size;
        }
        /// <summary>
        /// Each skin resource is cast to CursorHelper and its Cursor is taken; the static and
        /// keyframe frames share the white cursor.
        /// </summary>
        private void panAndZoom_Loaded(object sender, RoutedEventArgs e)
        {
            StartFrame.DragMoveCursor = (Application.Current.FindResource("Skin02_PAZGreen_Cursor") as Braveren.AppFramework.WPF.CursorHelper).Cursor;
            EndFrame.DragMoveCursor = (Application.Current.FindResource("Skin02_PAZRed_Cursor") as Braveren.AppFramework.WPF.CursorHelper).Cursor;
            staticFrame.DragMoveCursor = (Application.Current.FindResource("Skin02_PAZWhite_Cursor") as Braveren.AppFramework.WPF.CursorHelper).Cursor;
            KeyframesFrame.DragMoveCursor = (Application.Current.FindResource("Skin02_PAZWhite_Cursor") as Braveren.AppFramework.WPF.CursorHelper).Cursor;  
        }
	}
}
