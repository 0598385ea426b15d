/*
 * Pans and zooms one piece of content inside its parent by placing itself with Canvas.Left/Top and
 * sizing its content to the ContentRect of a PanAndZoomCalculator. The parent's size feeds the
 * calculator as CanvasSize. Mouse input drives it: a left-button drag pans, the wheel zooms around
 * the pointer, and two clicks within the timer window run a double-click action chosen by the
 * LeftButtonDoubleClick callback. Each ContentRect change raised by the calculator calls Update
 * and then RectContentChanged. IsCanvasInteractionEnabled and IsPipModeEnable decide which mouse
 * handlers are attached: all of them, only the click pair, or none.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Input;

using Braveren.RenroTia.Api;


namespace Braveren.RenroTia.EditorComponents.Util
{
	//
	// EditorCanvasPanAndZoomItem
	// This class is designed to be a component of a pan and zoom canvas container.
	// It accomplishes the pan and zoom by positioning and sizing its content.
	//
	public class EditorCanvasPanAndZoomItem : ContentControl
	{
		public enum EditMode
		{
			EditMode_None,
			EditMode_360,
			EditMode_Pip
		};

		/// <summary>
		/// The EditMode returned by a handler decides what the double-click does and is stored in
		/// CurEditMode.
		/// </summary>
		public delegate EditMode DoubleClickEventHandler(object sender, MouseButtonEventArgs e);
		public DoubleClickEventHandler LeftButtonDoubleClick;

		/// <summary>
		/// Raised after Update each time the calculator reports a new ContentRect.
		/// </summary>
		public delegate void RectContentChangedEventhandler();
		public RectContentChangedEventhandler RectContentChanged;

		public static readonly DependencyProperty IsCanvasInteractionEnabledProperty =
			DependencyProperty.Register("IsCanvasInteractionEnabled", typeof(bool), typeof(EditorCanvasPanAndZoomItem), new FrameworkPropertyMetadata(true, OnIsCanvasInteractionEnabledChanged));

		public static readonly DependencyProperty IsPipModeEnableProperty =
		DependencyProperty.Register("IsPipModeEnable", typeof(bool), typeof(EditorCanvasPanAndZoomItem), null);


		public static readonly DependencyProperty MoveToDefaultPositionProperty =
			DependencyProperty.Register("MoveToDefaultPosition", typeof(bool), typeof(EditorCanvasPanAndZoomItem), new PropertyMetadata(false, MoveToDefaultPositionChanged));

		/// <summary>
		/// Shares the interaction callback, so toggling visibility also re-evaluates which mouse
		/// handlers are attached.
		/// </summary>
		public static readonly DependencyProperty IsContentControlVisibleProperty =
			DependencyProperty.Register("IsContentControlVisible", typeof(bool), typeof(EditorCanvasPanAndZoomItem), new FrameworkPropertyMetadata(true, OnIsCanvasInteractionEnabledChanged));

		public static readonly DependencyProperty PnZProperty =
			DependencyProperty.Register("PnZ", typeof(PanAndZoomCalculator), typeof(EditorCanvasPanAndZoomItem), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, PnZPropChanged));

		private EditMode _editMode;

		public bool IsCanvasInteractionEnabled
		{
			get { return (bool)GetValue(IsCanvasInteractionEnabledProperty); }
			set { SetValue(IsCanvasInteractionEnabledProperty, value); }
		}
		public bool IsPipModeEnable
		{
			get { return (bool)GetValue(IsPipModeEnableProperty); }
			set { SetValue(IsPipModeEnableProperty, value); }
		}

		public bool MoveToDefaultPosition
		{
			get { return (bool)GetValue(MoveToDefaultPositionProperty); }
			set { SetValue(MoveToDefaultPositionProperty, value); }
		}

		public bool IsContentControlVisible
		{
			get
			{
				return (bool)GetValue(IsContentControlVisibleProperty);
			}
			set
			{
				SetValue(IsContentControlVisibleProperty, value);
			}
		}

		private static void MoveToDefaultPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			EditorCanvasPanAndZoomItem pan = d as EditorCanvasPanAndZoomItem;

			if (pan == null)
			{
				throw new ArgumentException();
			}

			// Reads the PnZ dependency property, not the private _PnZ field, so nothing happens
			// until a calculator has been assigned through PnZ; only a change to true switches to
			// Fit.
			if (pan.PnZ != null && (bool)e.NewValue == true)
			{
				if (pan.PnZ.ZoomMode != ZoomModes.Fit)
					pan.PnZ.ZoomMode = ZoomModes.Fit;
			}
		}

		static void OnIsCanvasInteractionEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((EditorCanvasPanAndZoomItem)d).OnIsCanvasInteractionEnabledChanged(e);
		}

		/// <summary>
		/// Runs the same steps for changes to either IsCanvasInteractionEnabled or
		/// IsContentControlVisible.
		/// </summary>
		protected virtual void OnIsCanvasInteractionEnabledChanged(DependencyPropertyChangedEventArgs e)
		{
			if (IsContentControlVisible)
			{
				this.Visibility = System.Windows.Visibility.Visible;
			}
			else
			{
				this.Visibility = System.Windows.Visibility.Collapsed;
			}

			if (IsCanvasInteractionEnabled)
			{
				EnableCanvasInteraction();
			}
			else
			{
				// With interaction off but PIP mode on, only the press and release handlers stay
				// attached, so double-clicks still work while panning and wheel zoom do not.
				if (IsPipModeEnable)
				{
					DisableCanvasInteration();
					this.PreviewMouseDown += MouseLeftButtonDowned;
					this.PreviewMouseUp += MouseLeftButtonUppped;
				}
				else
				{
					DisableCanvasInteration();               
				}
			}
		}

		public EditorCanvasPanAndZoomItem()
		{
			// IsContentControlVisible defaults to true, so the item starts hidden; Update shows it
			// once the calculator is initialized and the content is a FrameworkElement.
			if (IsContentControlVisible)
			{
				this.Visibility = System.Windows.Visibility.Hidden;
			}

			this.HorizontalAlignment = HorizontalAlignment.Stretch;
			this.VerticalAlignment = VerticalAlignment.Stretch;

			// A private calculator exists from the start so the mouse and size handlers always
			// have one; assigning PnZ replaces it.
			_PnZ = new PanAndZoomCalculator();

			this.Loaded += OnLoaded;
			this.Unloaded += OnUnloaded;

			// If the resource exists, the panning cursor becomes the open-hand cursor; otherwise
			// it stays SizeAll.
			if (Application.Current.Resources.Contains("OpenHandCursor"))
			{
				PanningCursor = ((Braveren.AppFramework.WPF.CursorHelper)Application.Current.Resources["OpenHandCursor"]).Cursor;
				PanCursor = ((Braveren.AppFramework.WPF.CursorHelper)Application.Current.Resources["OpenHandCursor"]).Cursor;
			}

			SetCursor();

			// This DispatcherTimer constructor overload starts the timer at once, so it is stopped
			// here; otherwise the first click could be taken as the second half of a double-click.
			DblClickTimer = new DispatcherTimer(TimeSpan.FromSeconds(0.5), System.Windows.Threading.DispatcherPriority.Normal, DblClickTimerTick, this.Dispatcher);
			DblClickTimer.Stop();
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			if (this.Parent is FrameworkElement)
			{
				FrameworkElement fe = this.Parent as FrameworkElement;
				fe.SizeChanged += EditorCanvasPanAndZoomItem_SizeChanged;
				// Seeds CanvasSize with the parent's current size, because SizeChanged only
				// reports later changes.
				_PnZ.CanvasSize = new Size(fe.ActualWidth, fe.ActualHeight);
			}

			if (IsCanvasInteractionEnabled)
			{
				EnableCanvasInteraction();
			}
			else
			{
				if (IsPipModeEnable)
				{
					this.PreviewMouseDown += MouseLeftButtonDowned;
					this.PreviewMouseUp += MouseLeftButtonUppped;
				}
			}
		}

		private void EnableCanvasInteraction()
		{
			// Detaching first keeps each handler attached at most once when this runs repeatedly;
			// removing a handler that was never added does nothing.
			DisableCanvasInteration();

			// These are all our mouse/key listeners
			this.PreviewMouseDown += MouseLeftButtonDowned;
			this.MouseMove += MouseMoved;
			this.PreviewMouseUp += MouseLeftButtonUppped;
			this.MouseWheel += MouseWheeled;
			this.MouseEnter += MouseEntered;
			this.MouseLeave += MouseLeaved;

			SetCursor();
		}

		private void DisableCanvasInteration()
		{
			this.PreviewMouseDown -= MouseLeftButtonDowned;
			this.MouseMove -= MouseMoved;
			this.PreviewMouseUp -= MouseLeftButtonUppped;
			this.MouseWheel -= MouseWheeled;
			this.MouseEnter -= MouseEntered;
			this.MouseLeave -= MouseLeaved;

			SetCursor();
		}

		private void OnUnloaded(object sender, RoutedEventArgs e)
		{
			if (this.Parent is FrameworkElement)
			{
				(this.Parent as FrameworkElement).SizeChanged -= EditorCanvasPanAndZoomItem_SizeChanged;
			}

			DisableCanvasInteration();
			// Resets PIP mode, so an item that is loaded again starts with only the full
			// interaction rules applied.
			IsPipModeEnable = false;

		}

		//----------------------------------------------------------------------

		void EditorCanvasPanAndZoomItem_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (_PnZ != null)
			{
				_PnZ.CanvasSize = e.NewSize;
			}
		}

		public EditMode CurEditMode
		{
			get
			{
				return _editMode;
			}

			// Set by the double-click logic from the LeftButtonDoubleClick result;
			// MouseLeftButtonUppped reads it to choose the zoom action.
			set
			{
				if (_editMode != value)
				{
					_editMode = value;
				}
			}
		}

		/// <summary>
		/// Switches the calculator to Fit and returns the top-left of ContentRect as read right
		/// after that change.
		/// </summary>
		public Point FitContent()
		{
			_PnZ.ZoomMode = ZoomModes.Fit;
			return _PnZ.ContentRect.TopLeft;
		}

		//----------------------------------------------------------------------

		public PanAndZoomCalculator PnZ
		{
			get { return (PanAndZoomCalculator)GetValue(PnZProperty); }
			// PnZPropChanged calls this setter as well; calling SetValue again with the value
			// already stored does not raise the change callback, so the two do not recurse.
			set
			{
				SetValue(PnZProperty, value);

				if (_PnZ != value)
				{
					if (_PnZ != null)
					{
						_PnZ.PropertyChanged -= PnZChanged;
					}

					PanAndZoomCalculator oldP = _PnZ;
					_PnZ = value;

					if (_PnZ != null)
					{
						// Carries the old calculator's canvas size, original content size, zoom
						// factor and zoom mode over, so swapping calculators keeps the current
						// view; empty sizes are not copied.
						if (oldP != null)
						{
							if (!oldP.CanvasSize.IsEmpty)
							{
								_PnZ.CanvasSize = oldP.CanvasSize;
							}

							if (!oldP.OriginalContentSize.IsEmpty)
							{
								_PnZ.OriginalContentSize = oldP.OriginalContentSize;
							}

							_PnZ.ZoomFactor = oldP.ZoomFactor;
							_PnZ.ZoomMode = oldP.ZoomMode;
						}

						_PnZ.PropertyChanged += PnZChanged;
					}

					Update();
				}
			}
		}

		static void PnZPropChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as EditorCanvasPanAndZoomItem).PnZ = e.NewValue as PanAndZoomCalculator;
		}

		//----------------------------------------------------------------------

		private PanAndZoomCalculator _PnZ;

		private void PnZChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Only ContentRect changes move or resize the item; other calculator properties are
			// ignored here.
			if (e.PropertyName == "ContentRect")
			{
				Update();
				if (RectContentChanged != null)
				{
					this.RectContentChanged();
				}
			}
		}

		protected override void OnContentChanged(object oldContent, object newContent)
		{
			base.OnContentChanged(oldContent, newContent);

			if (newContent is FrameworkElement)
			{
				FrameworkElement fe = newContent as FrameworkElement;
				if (!fe.IsLoaded)
				{
					// Subscribes for content that is not loaded yet; the handler only unsubscribes
					// itself.
					fe.Loaded += ContentLoaded;
				}
			}

			Update();
		}

		private void ContentLoaded(object sender, RoutedEventArgs e)
		{
			if (sender is FrameworkElement)
			{
				FrameworkElement fe = sender as FrameworkElement;
				fe.Loaded -= ContentLoaded;
			}
		}

		/// <summary>
		/// Example: a ContentRect of (20, 10, 640, 360) puts this item at Left 20, Top 10 and sizes
		/// the content to 640×360. The Canvas attached properties take effect only when the parent
		/// is a Canvas.
		/// </summary>
		private void Update()
		{
			// Without an initialized calculator or FrameworkElement content there is nothing to
			// place, so the item is hidden.
			if (_PnZ == null || !_PnZ.IsInitialized || !(Content is FrameworkElement))
			{
				if (IsContentControlVisible)
				{
					this.Visibility = System.Windows.Visibility.Hidden;
				}
				return;
			}

			if (IsContentControlVisible)
			{
				this.Visibility = System.Windows.Visibility.Visible;
			}

			FrameworkElement fe = Content as FrameworkElement;
			// Update our *position* and scale inside of our parent
			Canvas.SetLeft(this, _PnZ.ContentRect.Left);
			Canvas.SetTop(this, _PnZ.ContentRect.Top);

			// Update our *scale*
			fe.Width = _PnZ.ContentRect.Width;
			fe.Height = _PnZ.ContentRect.Height;

		}

		//----------------------------------------------------------------------
		/// Mouse logic

		private bool bPanning;
		/// <summary>
		/// Last pointer position, relative to the parent, used to compute the next pan step.
		/// </summary>
		private Point ptStart = new Point();
		/// <summary>
		/// Set by any button press and cleared by the release that counts it as a click; releases
		/// that end a pan leave it unchanged.
		/// </summary>
		private bool thisMouseDowned = false;


		private void SetCursor()
		{
			FrameworkElement fe = Content as FrameworkElement;
			if (fe == null) return;

			// The panning cursor appears only while a drag is in progress with interaction
			// enabled; every other case shows the arrow.
			if (!IsCanvasInteractionEnabled)
			{
				fe.Cursor = System.Windows.Input.Cursors.Arrow;
			}
			else
			{
				if (bPanning)
				{
					fe.Cursor = PanningCursor;
				}
				else
				{
					fe.Cursor = System.Windows.Input.Cursors.Arrow;
				}
			}
		}

		private void MouseLeftButtonDowned(object sender, MouseButtonEventArgs e)
		{
			thisMouseDowned = true;
			// Marking the preview event handled keeps the paired bubbling MouseDown from reaching
			// ordinary handlers on this element and its ancestors.
			e.Handled = true;
		}

		private void MouseMoved(object sender, MouseEventArgs e)
		{
			FrameworkElement fe = Content as FrameworkElement;

			IInputElement ie = this.Parent as IInputElement;

			if (fe == null || ie == null)
				return;

			if (!bPanning)
			{
				// Panning starts on the first move with the left button held, not on the press
				// itself, so a press and release without movement remains a click.
				if (e.LeftButton == MouseButtonState.Pressed)
				{
					//
					// Start panning
					//
					Mouse.Capture(fe);
					// Capturing the mouse to the content keeps move and release events coming
					// while the pointer leaves the item during a drag.
					bPanning = true;
					ptStart = e.GetPosition(ie);
				}
			}

			SetCursor();

			if (bPanning)
			{
				Point ptNew = e.GetPosition(ie);

				// Adds the pointer movement since the last event to the pan offset. Example:
				// ptStart (100, 50) and ptNew (110, 45) shift Pan by (10, −5).
				_PnZ.Pan = new Vector(_PnZ.Pan.X + (ptNew.X - ptStart.X), _PnZ.Pan.Y + (ptNew.Y - ptStart.Y));

				ptStart = ptNew;
			}

			e.Handled = true;
		}

		private void MouseLeftButtonUppped(object sender, MouseButtonEventArgs e)
		{
			// Releasing after a drag only ends the pan and releases capture; it never counts
			// toward a double-click.
			if (bPanning)
			{
				Mouse.Capture(null);
				bPanning = false;
			}
			else
			{
				if (thisMouseDowned)
				{
					thisMouseDowned = false;

					// The timer is enabled only between a first click and its 0.5 second tick, so
					// a second click inside that window is a double-click.
					if (DblClickTimer.IsEnabled)
					{
						if (LeftButtonDoubleClick != null)
						{
							// Without a handler, the previous CurEditMode is reused.
							CurEditMode = LeftButtonDoubleClick(sender, e);
						}

						switch (CurEditMode)
						{
							case EditMode.EditMode_None:
								// In EditMode_None a double-click switches to Fit, or if already
								// in Fit it calls PopState on the calculator.
								if (_PnZ.ZoomMode != ZoomModes.Fit)
								{
									_PnZ.ZoomMode = ZoomModes.Fit;
								}
								else
								{
									_PnZ.PopState();
								}
								break;
							case EditMode.EditMode_360:
							case EditMode.EditMode_Pip:
								_PnZ.ZoomMode = ZoomModes.Fit;
								break;
							default:
								break;
						}
					}

					// Toggles the window: a first click opens it, and the second click of a
					// double-click closes it so a third click starts over.
					DblClickTimer.IsEnabled = !DblClickTimer.IsEnabled;
				}
			}

			SetCursor();

			e.Handled = true;
		}

		// Timer to track time between mouse mouse clicks, so double-click checks can fire...
		DispatcherTimer DblClickTimer = null;

		private void DblClickTimerTick(object sender, EventArgs e)
		{
			// When no second click arrives within 0.5 seconds, the pending click is dropped.
			DblClickTimer.IsEnabled = false;
		}

		private void MouseEntered(object sender, MouseEventArgs e)
		{
			SetCursor();
		}

		private void MouseLeaved(object sender, MouseEventArgs e)
		{

		}
		
		private int _LastMouseWheelTimeStamp = 0;
		private void MouseWheeled(object sender, MouseWheelEventArgs e)
		{
			FrameworkElement fe = Content as FrameworkElement;
			if (fe == null) return;

			// At zoom factor 1.0, wheel events arriving within 100 ms of the previous one are
			// ignored; at any other factor every event zooms. The timestamp is updated either way.
			if (_PnZ.ZoomFactor != 1.0 || (e.Timestamp - _LastMouseWheelTimeStamp) > 100)
			{
				Point pt = Mouse.GetPosition(fe);

				// A delta of 120 adds 0.1 to the factor, so 1.0 becomes 1.1, and −120 makes it
				// 0.9.
				double dFactor = _PnZ.ZoomFactor + (e.Delta / 1200.0);

				_PnZ.ZoomAroundPoint(dFactor, pt);
			}
			_LastMouseWheelTimeStamp = e.Timestamp;
		}

		private System.Windows.Input.Cursor PanCursor = Cursors.SizeAll;
		private System.Windows.Input.Cursor PanningCursor = Cursors.SizeAll;
	}
}
