/*
 * Hosts the title editor's WPF layout and blocks input to it while the model reports a command
 * running. IsCommandExecuting is bound one way to the model. While it is true, tunneling mouse and
 * key events are swallowed, and a 250 ms timer switches the cursor to Wait only if the command
 * lasts that long. Key and mouse-button presses also pause playback. Keyed resource grids are
 * exposed so the view can place child views, and splitter drags update the star-sized column and
 * row fractions that the view saves.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Braveren.AppFramework;
using System.Windows.Input;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.Api;
using System.Windows.Threading;


namespace TitleEditorNS {
	/// <summary>
	/// Interaction logic for TitleEditorViewControl.xaml
	/// </summary>
	public partial class TitleEditorViewControl : UserControl {
        // The dependency property that is set when a command is executing
		public static readonly DependencyProperty IsCommandExecutingProperty =
			DependencyProperty.Register("IsCommandExecuting", typeof(bool), typeof(TitleEditorViewControl), new FrameworkPropertyMetadata(true, new PropertyChangedCallback(OnIsCommandExecutingChanged)));

		private DispatcherTimer			_executionTimer;

		public bool IsCommandExecuting {
			get { return (bool)GetValue(IsCommandExecutingProperty); }
			set { SetValue(IsCommandExecutingProperty, value); }
		}

		private static void OnIsCommandExecutingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			TitleEditorViewControl thisControl = (TitleEditorViewControl)d;
			thisControl.OnIsCommandExecutingChanged(e);
		}

		protected virtual void OnIsCommandExecutingChanged(DependencyPropertyChangedEventArgs e) {
			// Going busy only arms the timer; going idle cancels a pending Wait cursor and
			// restores the arrow at once.
			if (IsCommandExecuting) {
				// The timer is created only after SetBinding in the constructor, so a change
				// raised while binding can arrive before the timer exists.
				if (_executionTimer != null) {
					_executionTimer.Start();
				}
			} 
			else {
				if (_executionTimer != null) {
					_executionTimer.Stop();
				}
				Cursor = Cursors.Arrow;
			}
		}

		/// <summary>
		/// Creates a new TitleEditorViewControl
		/// </summary>
		public TitleEditorViewControl(IModel model) {
			// The model becomes DataContext before InitializeComponent, so XAML bindings see it as
			// soon as the markup loads.
			DataContext = model;

			InitializeComponent();
			TitleEditorModel titleEditorModel = (model as TitleEditorModel);
			string helpKey = "F1Help_TitleEditor";
			string helpDisplayName = StringTranslator.GetString("Titler.TitleEditor");
			// Help topic and caption default to the title editor and switch to the menu editor
			// only for a TitleEditorModel in Menu mode.
			if (titleEditorModel != null && titleEditorModel.TitleEditorMode == TitleEditorModes.Menu) {
				helpKey = "F1Help_MenuEditor";
				helpDisplayName = StringTranslator.GetString("Titler.MenuEditor");
			}
			Braveren.AppFramework.WPF.Help.SetTopic ( this, helpKey );
			Braveren.AppFramework.WPF.Help.SetHelpCaption ( this, helpDisplayName );
			
			// Bind the IsCommandExecuting dependency property to the data context model
			Binding binding = new Binding();
			binding.Path	= new PropertyPath("IsCommandExecuting");
			binding.Mode	= BindingMode.OneWay;

			SetBinding(IsCommandExecutingProperty, binding);

			PreviewMouseLeftButtonDown	+= OnPreviewMouseButtonDown;
			PreviewMouseRightButtonDown += OnPreviewMouseButtonDown;
			PreviewKeyDown				+= TitleEditorViewControl_PreviewKeyDown;
			PreviewMouseMove			+= TitleEditorViewControl_PreviewMouseMove;
			
			// This constructor starts the timer, so it is stopped at once and runs only when a
			// command begins; Send priority puts its tick ahead of other queued dispatcher work.
			_executionTimer		 = new DispatcherTimer(TimeSpan.FromMilliseconds(250), DispatcherPriority.Send, OnExecutionTimerElapsed, Dispatcher);
			_executionTimer.Stop();
		}

		private void OnExecutionTimerElapsed(object sender, EventArgs e) {
			// The timer ticks only once: a command still running after 250 ms gets the Wait
			// cursor, and shorter commands never change it.
			_executionTimer.Stop();
			Cursor = Cursors.Wait;
		}

		private void TitleEditorViewControl_PreviewMouseMove(object sender, MouseEventArgs e) {
			if (IsCommandExecuting) {
				// Preview events tunnel down from this control, so marking them handled here keeps
				// child controls from seeing input during a command.
				e.Handled = true;
			}
		}

		private void TitleEditorViewControl_PreviewKeyDown(object sender, KeyEventArgs e) {
			if (IsCommandExecuting) {
				e.Handled = true;
			}
			// Pausing happens whether or not a command is running.
			PauseIfPlaying(sender, e);
		}

		private void OnPreviewMouseButtonDown(object sender, MouseButtonEventArgs e) {
			if (IsCommandExecuting) {
				e.Handled = true;
			}
		    PauseIfPlaying(sender, e);
		}

        private void PauseIfPlaying(object sender, RoutedEventArgs e)
        {
			var dc = DataContext as TitleEditorModel;
            if (dc != null && dc.Titler != null && dc.IsPlaying)
            {
                dc.Pause();
            }
        }

		/// <summary>
		/// Walks up the visual tree from CurrentElement and returns true when ElementToFind is that
		/// element or any of its visual ancestors, false once the root is passed.
		/// </summary>
		bool IsElementMyAncestor(DependencyObject CurrentElement, object ElementToFind) {
			if (CurrentElement == null) {
				return false;
			}

			if (CurrentElement == ElementToFind) {
				return true;
			}

			return this.IsElementMyAncestor(VisualTreeHelper.GetParent(CurrentElement), ElementToFind);
		}

		// The Play/Pause button is used to toggle Stages. However since Stages don't remember
		// the natural position, switching to and from Flash tool results in displaying the
		// wrong position of a Stage. In case the displayed position is wrong, we will undo
		// the ghost overlays on mouse down.
		private void SetNaturalPosition(object sender, RoutedEventArgs e) {
			var dc = DataContext as TitleEditorModel;
			if (dc != null && dc.Titler != null && !dc.IsPlaying && !dc.Titler.GetRenderNaturalPosition()) {
				dc.Titler.SetRenderNaturalPosition(true, true);
			}
		}

		public Grid InlayGrid {
			// Each grid is a keyed resource of this control rather than a named child; the as cast
			// yields null when the key is missing or holds something other than a Grid.
			get { return Resources["InlayGrid"] as Grid; }
		}

		public Grid PanoGrid {
			get { return Resources["PanoGrid"] as Grid; }
		}

		public Grid BrowserGrid {
			get { return Resources["BrowserGrid"] as Grid; }
		}
		
		public Grid SettingsGrid {
			get { return Resources["SettingsGrid"] as Grid; }
		}

		public Grid ColorPickerGrid {
			get { return Resources["ColorPickerGrid"] as Grid; }
		}
		
		private void OnShowInfoPanelButton_Click(object sender, RoutedEventArgs e) {
		}

		private void MediaCanvas_SizeChanged(object sender, SizeChangedEventArgs e) {
			if (DataContext is TitleEditorModel) {
				var model = DataContext as TitleEditorModel;
				if (model.PanZoomModel != null && model.PanZoomModel.PnZCal != null && model.PanZoomModel.PnZCal is PanAndZoomCalculator) {
          (model.PanZoomModel.PnZCal as PanAndZoomCalculator).CanvasSize = e.NewSize;
				}
			}
		}

		private void Thumb_DragDelta(object sender, DragDeltaEventArgs e) {
			// A drag moves the splitter on both axes at once, with minimums of 245 px for the
			// browser, 200 px for the inlay and 100 px for each row. Example: browser 300, inlay
			// 700 and a +50 horizontal change give 350 and 650, set as 0.35* and 0.65*, fractions
			// that sum to 1 like those saved in settings.
			System.Double newBrowserWidth = BrowserColumn.ActualWidth;
			System.Double newInlayWidth   = InlayColumn.ActualWidth;
			System.Double columnsWidth    = newBrowserWidth + newInlayWidth;
			if (newBrowserWidth + e.HorizontalChange > 245 &
				newInlayWidth - e.HorizontalChange > 200) {
				newBrowserWidth  += e.HorizontalChange;
				newInlayWidth    -= e.HorizontalChange;
				BrowserColumn.Width	= new GridLength(newBrowserWidth / columnsWidth, GridUnitType.Star);
				InlayColumn.Width  	= new GridLength(newInlayWidth   / columnsWidth, GridUnitType.Star);
			}

			// A vertical change that would push either row to 100 px or less is ignored as a
			// whole.
			System.Double newCanvasHeight   = MainCanvasRow.ActualHeight;
			System.Double newTimelineHeight = TimelineRow.ActualHeight;
			System.Double rowsHeight        = newCanvasHeight + newTimelineHeight;
			if (newCanvasHeight + e.VerticalChange > 100 &
				newTimelineHeight - e.VerticalChange > 100) {
				newCanvasHeight  += e.VerticalChange;
				newTimelineHeight -= e.VerticalChange;
				MainCanvasRow.Height = new GridLength(newCanvasHeight   / rowsHeight, GridUnitType.Star);
				TimelineRow.Height   = new GridLength(newTimelineHeight / rowsHeight, GridUnitType.Star);
			}
		}

		private void OnEditPreviewClick(object sender, RoutedEventArgs e) {
			var model = DataContext as TitleEditorModel;

			// Only the two buttons change the mode; any other sender leaves IsEdit as it is.
			if (sender == editButton) {
				model.IsEdit = true;
			}
			else
				if (sender == previewButton) {
					model.IsEdit = false;
				}
		}
	}
}
