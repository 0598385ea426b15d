/*
 * Shows an image through an ImagePresenterModel, adds overlay controls for the image operators in
 * the model's CurrentUserOperations, draws a rotatable split line that clips a second image, and
 * handles panning, wheel zoom, double-click zoom toggling and a pixel and position readout.
 * Assigning MyModel subscribes to the model's events: any property change repaints the overlays
 * and recomputes the split, and collection changes add or remove overlays. The mouse handlers
 * share the panning flag, the clip-drag handle, the click flag and the double-click timer. While
 * any overlay is hit-test visible, most of these handlers return at once and leave the input to
 * the overlay.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using System.Windows.Threading;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
	/// <summary>
	/// Interaction logic for ImagePresenter.xaml
	/// </summary>
	public partial class ImagePresenter : UserControl, INotifyPropertyChanged
	{
		/// <summary>
		/// Gates wheel zooming and the start of drag panning; it stays true when no IPixieHandler
		/// is registered.
		/// </summary>
		private bool _bAllowZoomingFeatureActive = true;

		public ImagePresenter()
		{
			InitializeComponent();

			// Both cursors take the shared resource cursor only when it exists, otherwise they
			// stay Arrow.
			if( Application.Current.Resources.Contains( "OpenHandCursor" ) == true )
			{ 
				PanningCursor = ((CursorHelper)Application.Current.Resources[ "OpenHandCursor" ]).Cursor;
				PanCursor = ((CursorHelper)Application.Current.Resources[ "OpenHandCursor" ]).Cursor;
			}
			SetCursor();
			// This DispatcherTimer constructor overload starts the timer, so it is stopped at
			// once; it later serves as a 0.5 s double-click window toggled in
			// MouseLeftButtonUppped.
			DblClickTimer = new DispatcherTimer( TimeSpan.FromSeconds( 0.5 ), DispatcherPriority.Normal, DblClickTimerTick, Dispatcher );
			DblClickTimer.Stop();

			IPixieHandler ph = Braveren.AppFramework.PublicInterface.Get<IPixieHandler>();
			if( ph != null )
			{
				_bAllowZoomingFeatureActive = ph.IsFeatureEnabled( PixieFeatureenum.AFPF_ZOOMwithCTRL );
			}
		}

		#region Properties

		private ImagePresenterModel _MyModel;

		public ImagePresenterModel MyModel
		{
			get { return _MyModel; }
			// The old model is unhooked before the swap so it stops calling into this control;
			// items already in the new model's collection get no overlay here, because overlays
			// are only created from collection-change notifications.
			set
			{
				if( _MyModel != null )
				{
					_MyModel.PropertyChanged -= OnMyModelPropertyChanged;
					_MyModel.CurrentUserOperations.CollectionChanged -= OnCurrentUserOperationsChanged;
				}
				_MyModel = value;
				this.DataContext = _MyModel;
				if( _MyModel != null )
				{
					_MyModel.PropertyChanged += OnMyModelPropertyChanged;
					_MyModel.CurrentUserOperations.CollectionChanged += OnCurrentUserOperationsChanged;
				}
			}
		}

		/// <summary >
		/// Called in case of additional PropertyChanged is necessary.
		/// </summary >
		private void OnMyModelPropertyChanged( object sender, PropertyChangedEventArgs e )
		{
            // Ignores events from a model that is no longer the current one.
            if ( sender != _MyModel )
                return;

            // Runs for every property name, so any model change repaints overlays and recomputes
            // the split clip.
            UpdateFrames();
            CalcSplit();
		}

		private void OnUnloaded( object sender, RoutedEventArgs e )
		{
			Braveren.AppFramework.ResDebug.wPrintf( RD.User, RD.UIMessage, "Imagepresenter.OnUnloaded\n" );
		}

		private void OnLoaded( object sender, RoutedEventArgs e )
		{
			Braveren.AppFramework.ResDebug.wPrintf( RD.User, RD.UIMessage, "Imagepresenter.OnLoaded\n" );
		}

		/// <summary>
		/// The (int) casts truncate to whole pixels, e.g. an ActualWidth of 640.7 becomes a canvas
		/// width of 640.
		/// </summary>
		private void ImagePresenterSizeChanged( object sender, EventArgs e )
		{
			if( MyModel != null )
				MyModel.PnZ.CanvasSize = new Size( (int)ActualWidth, (int)ActualHeight );
		}

		/// <summary>
		/// Reading returns whether view commands are attached; writing false detaches them, and
		/// writing true throws.
		/// </summary>
		public bool CanCommands
		{
			get
			{
				var viewCommands = CommandRegistry.GetViewCommands( this );
				return viewCommands != null; //return whether data bindings were registered

			}
			set
			{
				var viewCommands = CommandRegistry.GetViewCommands( this );

				if( value )
					//hack: the value of the attached property is lost b/c content of TabItem is garbage collected
					throw new InvalidOperationException( "Cannot re-enable commands of an ImagePresenter" );
				else
					CommandRegistry.SetViewCommands( this, null );
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged( string PropName )
		{
			if( PropertyChanged != null )
			{
				PropertyChanged.Invoke( this, new PropertyChangedEventArgs( PropName ) );
			}
		}

		#endregion Properties

		#region dynamic overlays

		/// <summary>
		/// Only an operator that implements IImageOperatorOverlay, and whose created element
		/// implements IImageOperatorOvelayControl, gets an overlay; a null operator fails the type
		/// test and is ignored.
		/// </summary>
		private void AddOverlay( IImageOperator op )
		{
			if( op is IImageOperatorOverlay )
			{
				IImageOperatorOverlay ov = op as IImageOperatorOverlay;
				FrameworkElement img = ov.CreateOverlay();
				if( img is IImageOperatorOvelayControl )
				{
					// The element stays hidden until Init succeeds and its bindings are set; if
					// Init fails, it is closed and never added.
					img.Visibility = Visibility.Hidden;
					var ctrl = img as IImageOperatorOvelayControl;
					ctrl.SetModel( _MyModel );
					if( ctrl.Init( op, TheCanvas, rImage ) )
					{
						TheCanvas.Children.Add( img );
						// Width, height, Canvas.Left and Canvas.Top are bound to the model's
						// DisplayScreenRect, so the overlay follows the displayed image as it pans
						// and zooms.
						Binding b = new Binding( "DisplayScreenRect.Width" );
						b.Source = _MyModel;
						img.SetBinding( FrameworkElement.WidthProperty, b );
						b = new Binding( "DisplayScreenRect.Height" );
						b.Source = _MyModel;
						img.SetBinding( FrameworkElement.HeightProperty, b );
						b = new Binding( "DisplayScreenRect.X" );
						b.Source = _MyModel;
						img.SetBinding( Canvas.LeftProperty, b );
						b = new Binding( "DisplayScreenRect.Y" );
						b.Source = _MyModel;
						img.SetBinding( Canvas.TopProperty, b );

						// Each operator can be registered once, because Dictionary.Add throws on a
						// duplicate key.
						overlays.Add( op, img );
						img.Visibility = Visibility.Visible;
					}
					else
						ctrl.Close();
				}
			}
		}

		private void RemoveOverlay( IImageOperator op )
		{
			if( op is IImageOperatorOverlay )
			{
				FrameworkElement img;
				if( overlays.TryGetValue( op, out img ) )
				{
					// The "is var" pattern always matches, so the null check is the real test of
					// whether the element is an overlay control.
					if( img as IImageOperatorOvelayControl is var ctrl && ctrl != null )
					{
						img.Visibility = Visibility.Hidden;
						ctrl.Close();
						TheCanvas.Children.Remove( img );
						overlays.Remove( op );
					}
				}
			}
		}

		/// <summary>
		/// Move actions are not handled, since they change neither the set of operators nor the
		/// overlays.
		/// </summary>
		private void OnCurrentUserOperationsChanged( object sender, NotifyCollectionChangedEventArgs e )
		{
			switch( e.Action )
			{
			case NotifyCollectionChangedAction.Add:
				foreach( var o in e.NewItems )
				{
					AddOverlay( o as IImageOperator );
				}
				break;
			case NotifyCollectionChangedAction.Remove:
				foreach( var o in e.OldItems )
				{
					RemoveOverlay( o as IImageOperator );
				}
				break;
			case NotifyCollectionChangedAction.Replace:
				foreach( var o in e.OldItems )
				{
					RemoveOverlay( o as IImageOperator );
				}
				foreach( var o in e.NewItems )
				{
					AddOverlay( o as IImageOperator );
				}
				break;
			case NotifyCollectionChangedAction.Reset:
				if( overlays.Count > 0 )
				{
                    // The keys are copied to an array first because RemoveOverlay removes entries
                    // from the dictionary, and changing it while its key collection is enumerated
                    // would throw.
                    var keys = overlays.Keys;
                    IImageOperator[] newKeys = new IImageOperator[keys.Count];
                    keys.CopyTo( newKeys, 0 );
                    foreach( var o in newKeys )
                        RemoveOverlay( o );
				}
				break;
			}
		}

		private void UpdateFrames()
		{
			foreach( FrameworkElement img in overlays.Values )
			{
				img.InvalidateVisual();
			}
		}

		public Dictionary<IImageOperator, FrameworkElement> overlays = new Dictionary<IImageOperator, FrameworkElement>();
		#endregion dynamic overlays

		/// <summary>
		/// SplitterPos holds the split center as fractions of ContentRect, with (0.5, 0.5) being
		/// the middle; SplitterAngle is in degrees.
		/// </summary>
		private Point SplitterPos = new Point( 0.5, 0.5 );
		private double SplitterAngle;

		/// <summary>
		/// Returns the next point on a clockwise walk around the border of WalkRect on screen (y
		/// grows downward): up the left edge to TopLeft, right along the top to TopRight, down the
		/// right edge to BottomRight, and otherwise to BottomLeft. pStop is returned instead when
		/// it lies ahead on the same edge. Example with rect (0,0,100,50), start (0,30) and stop
		/// (0,10): both points are on the left edge and 30 &gt; 10, so (0,10) is returned. Exact
		/// equality is used, so points and rect must be rounded alike.
		/// </summary>
		private Point WalkEdges( Point pStart, Rect WalkRect, Point pStop )
		{
			if( pStart.X == WalkRect.X && pStart != WalkRect.TopLeft )
			{
				if( pStop.X == WalkRect.X && pStart.Y > pStop.Y )
					return pStop;
				return WalkRect.TopLeft;
			}
			if( pStart.Y == WalkRect.Y && pStart != WalkRect.TopRight )
			{
				if( pStop.Y == WalkRect.Y && pStart.X < pStop.X )
					return pStop;
				return WalkRect.TopRight;
			}
			if( pStart.X == WalkRect.X + WalkRect.Width && pStart != WalkRect.BottomRight )
			{
				if( pStop.X == WalkRect.X + WalkRect.Width && pStart.Y < pStop.Y )
					return pStop;
				return WalkRect.BottomRight;
			}
			if( pStop.Y == WalkRect.Y + WalkRect.Height && pStart.X > pStop.X )
				return pStop;
			return WalkRect.BottomLeft;
		}

		private void CalcSplit()
		{
			if( _MyModel == null || _MyModel.PnZ == null || _MyModel.PnZ.IsInitialized == false )
				return;
			if( _MyModel.SplitActive == true )
			{
				// MouseMoved can yield negative angles; adding 360 maps, for example, -30 to 330
				// so the quadrant tests below apply.
				if( SplitterAngle < 0 || SplitterAngle >= 360 )
					SplitterAngle += 360;

				// Keeps the center at least half the splitter height from each content edge; with
				// Height 20 and width 400, value is 0.025 and X is clamped to [0.025, 0.975].
				double value = Splitter.Height / 2 / _MyModel.PnZ.ContentRect.Width;
				SplitterPos.X = Math.Max( value, SplitterPos.X );
				SplitterPos.X = Math.Min( 1.0 - value, SplitterPos.X );
				value = Splitter.Height / 2 / _MyModel.PnZ.ContentRect.Height;
				SplitterPos.Y = Math.Max( value, SplitterPos.Y );
				SplitterPos.Y = Math.Min( 1.0 - value, SplitterPos.Y );
				Point center = new Point( _MyModel.PnZ.ContentRect.X + _MyModel.PnZ.ContentRect.Width * SplitterPos.X,
				                          _MyModel.PnZ.ContentRect.Y + _MyModel.PnZ.ContentRect.Height * SplitterPos.Y );
				
				// A point one unit to the right, rotated by the angle around the center, gives a
				// second point that fixes the direction of the split line.
				RotateTransform rtCenter = new RotateTransform( SplitterAngle, center.X, center.Y );
				Point ptCenterEnd = new Point( center.X + 1, center.Y );
				ptCenterEnd = rtCenter.Transform( ptCenterEnd );

				Point p1;
				Point p2 = new Point();
				// The angle quadrant picks which three-corner path along the content border each
				// call gets, yielding the two ends p1 and p2 of the split line on that border.
				if( SplitterAngle >= 0 && SplitterAngle < 90 )
				{
					p1 = GeometricProcessingHelper.FindCloserIntersection( center, ptCenterEnd, _MyModel.PnZ.ContentRect.BottomLeft, _MyModel.PnZ.ContentRect.TopLeft, _MyModel.PnZ.ContentRect.TopRight );
					p2 = GeometricProcessingHelper.FindCloserIntersection( center, ptCenterEnd, _MyModel.PnZ.ContentRect.TopRight, _MyModel.PnZ.ContentRect.BottomRight, _MyModel.PnZ.ContentRect.BottomLeft );
				}
				else if( SplitterAngle >= 90 && SplitterAngle < 180 )
				{
					p1 = GeometricProcessingHelper.FindCloserIntersection( center, ptCenterEnd, _MyModel.PnZ.ContentRect.TopLeft, _MyModel.PnZ.ContentRect.TopRight, _MyModel.PnZ.ContentRect.BottomRight );
					p2 = GeometricProcessingHelper.FindCloserIntersection( center, ptCenterEnd, _MyModel.PnZ.ContentRect.BottomRight, _MyModel.PnZ.ContentRect.BottomLeft, _MyModel.PnZ.ContentRect.TopLeft );
				}
				else if( SplitterAngle >= 180 && SplitterAngle < 270 )
				{
					p1 = GeometricProcessingHelper.FindCloserIntersection( center, ptCenterEnd, _MyModel.PnZ.ContentRect.TopRight, _MyModel.PnZ.ContentRect.BottomRight, _MyModel.PnZ.ContentRect.BottomLeft );
					p2 = GeometricProcessingHelper.FindCloserIntersection( center, ptCenterEnd, _MyModel.PnZ.ContentRect.BottomLeft, _MyModel.PnZ.ContentRect.TopLeft, _MyModel.PnZ.ContentRect.TopRight );
				}
				else
				{
					p1 = GeometricProcessingHelper.FindCloserIntersection( center, ptCenterEnd, _MyModel.PnZ.ContentRect.BottomRight, _MyModel.PnZ.ContentRect.BottomLeft, _MyModel.PnZ.ContentRect.TopLeft );
					p2 = GeometricProcessingHelper.FindCloserIntersection( center, ptCenterEnd, _MyModel.PnZ.ContentRect.TopLeft, _MyModel.PnZ.ContentRect.TopRight, _MyModel.PnZ.ContentRect.BottomRight );
				}
				
				StreamGeometry geo = new StreamGeometry();
				// The end points and the rectangle are rounded so that the exact comparisons in
				// WalkEdges can match.
				Point StartPt = new Point( Math.Round( p1.X ), Math.Round( p1.Y ) );
				Point StopPt = new Point( Math.Round( p2.X ), Math.Round( p2.Y ) );
				Rect rcVideo = new Rect( Math.Round( _MyModel.PnZ.ContentRect.X ), Math.Round( _MyModel.PnZ.ContentRect.Y ), Math.Round( _MyModel.PnZ.ContentRect.Width ), Math.Round( _MyModel.PnZ.ContentRect.Height ) );
				using( StreamGeometryContext sgc = geo.Open() )
				{
					// circuration starts at 1 and counts each LineTo. The walk stops when StopPt
					// is reached or after at most six segments. When StopPt was not reached, the
					// method returns before the clip and splitter are updated, so both keep their
					// previous state.
					int circuration = 1;
					// The closed, filled figure runs from p1 clockwise along the border to p2 and
					// back across the split line, so the clip covers one side of the line.
					sgc.BeginFigure( StartPt, true, true );
					do
					{
						Point nextPoint = WalkEdges( StartPt, rcVideo, StopPt );
						if( StartPt != StopPt )
						{
							sgc.LineTo( nextPoint, false, false );
							circuration += 1;
						}
						StartPt = nextPoint;
					} while( StartPt != StopPt && circuration < 7 );
					if( StartPt != StopPt )
						return;
				}
				geo.FillRule = FillRule.Nonzero;
				// The geometry is built in the control's coordinates and is shifted by the model's
				// ContentRect origin into the clipped rectangle's own coordinates.
				geo.Transform = new TranslateTransform( -_MyModel.ContentRect.X, -_MyModel.ContentRect.Y );
				// Freezing makes the geometry unmodifiable before it is used as the clip.
				geo.Freeze();
				rSplitImage.Clip = geo;

				Vector len = new Vector( p1.X - p2.X, p1.Y - p2.Y );
				double lenOffsetOut = len.Length / 6.0;
				Vector offset = new Vector( p1.X - center.X, p1.Y - center.Y );
				double lenOffset = offset.Length - Splitter.Height / 2;
				if( lenOffset < 0 )
				{
					Splitter.ColumnDefinitions[0].Width = new GridLength( 0 );
					Splitter.ColumnDefinitions[1].Width = new GridLength( 0 );
				}
				else if( lenOffset < lenOffsetOut )
				{
					Splitter.ColumnDefinitions[0].Width = new GridLength( 0 );
					Splitter.ColumnDefinitions[1].Width = new GridLength( lenOffset );
				}
				else
				{
					Splitter.ColumnDefinitions[0].Width = new GridLength( lenOffset - lenOffsetOut );
					Splitter.ColumnDefinitions[1].Width = new GridLength( lenOffsetOut );
				}
				offset = new Vector( p2.X - center.X, p2.Y - center.Y );
				lenOffset = offset.Length - Splitter.Height / 2;
				if( lenOffset < 0 )
				{
					Splitter.ColumnDefinitions[4].Width = new GridLength( 0 );
					Splitter.ColumnDefinitions[3].Width = new GridLength( 0 );
				}
				else if( lenOffset < lenOffsetOut )
				{
					Splitter.ColumnDefinitions[4].Width = new GridLength( 0 );
					Splitter.ColumnDefinitions[3].Width = new GridLength( lenOffset );
				}
				else
				{
					Splitter.ColumnDefinitions[4].Width = new GridLength( lenOffset - lenOffsetOut );
					Splitter.ColumnDefinitions[3].Width = new GridLength( lenOffsetOut );
				}

				// The translation puts the splitter's left end p1's distance left of the center,
				// vertically centered, and the rotation pivots on the local point matching the
				// center, so the bar lies along the split line. This relies on RenderTransform
				// being a TransformGroup holding a RotateTransform at index 0 and a
				// TranslateTransform at index 1.
				offset = new Vector( p1.X - center.X, p1.Y - center.Y );
				center.Offset( -offset.Length, -Splitter.Height / 2 );
				(((Splitter.RenderTransform as TransformGroup).Children[1] as TranslateTransform)).X = center.X;
				(((Splitter.RenderTransform as TransformGroup).Children[1] as TranslateTransform)).Y = center.Y;

				(((Splitter.RenderTransform as TransformGroup).Children[0] as RotateTransform)).Angle = SplitterAngle;
				(((Splitter.RenderTransform as TransformGroup).Children[0] as RotateTransform)).CenterX = offset.Length;
				(((Splitter.RenderTransform as TransformGroup).Children[0] as RotateTransform)).CenterY = Splitter.Height / 2;
			}
		}

		#region ClipMouse

		private IInputElement iIEClipInitiator;
		private Point ptStartClip;

		/// <summary>
		/// Records which clip handle was pressed and where, and captures the mouse on the whole
		/// control so drags continue outside the handle; the control adopts the handle's cursor.
		/// </summary>
		private void ClipMouseDown( object sender, MouseButtonEventArgs e )
		{
			if( sender is IInputElement == true )
			{
				iIEClipInitiator = sender as IInputElement;
				ptStartClip = e.GetPosition( this );
				Mouse.Capture( this );
				if( iIEClipInitiator is FrameworkElement )
					Cursor = (iIEClipInitiator as FrameworkElement).Cursor;
				e.Handled = true;
			}
		}

		#endregion ClipMouse

		#region Panning

		private bool bPanning;
		private Point ptStartPan;

		private Cursor PanCursor = Cursors.Arrow;
		private Cursor PanningCursor = Cursors.Arrow;

		private void SetCursor()
		{
			if( bPanning == true )
				rImage.Cursor = PanningCursor;
			else
				rImage.Cursor = Cursors.Arrow;
		}

		// at least the left mouse button was pressed.
		bool thisMouseDowned = false;

		/// <summary>
		/// Only marks the press; MouseLeftButtonUppped uses this flag to count a click for the
		/// double-click toggle.
		/// </summary>
		private void MouseLeftButtonDowned( object sender, MouseButtonEventArgs e )
		{
			if( HasEnabledOverlays() )
				return;
			thisMouseDowned = true;
			e.Handled = true;
		}

		private void MouseMoved( object sender, MouseEventArgs e )
		{
			if( HasEnabledOverlays() )
				return;
			if( iIEClipInitiator != null && e.LeftButton == MouseButtonState.Pressed )
			{
				// Move drag: the mouse delta becomes a fraction of the content size, e.g. 20 px
				// right on a 400 px wide content adds 0.05 to SplitterPos.X.
				if( iIEClipInitiator == ClipMoveArea )
				{
					Point ptMove = e.GetPosition( this );
					ptMove.X -= ptStartClip.X;
					ptMove.Y -= ptStartClip.Y;
					ptMove.X = ptMove.X / _MyModel.PnZ.ContentRect.Width;
					ptMove.Y = ptMove.Y / _MyModel.PnZ.ContentRect.Height;
					SplitterPos.X += ptMove.X;
					SplitterPos.Y += ptMove.Y;
					ptStartClip = e.GetPosition( this );
				}
				// Angle drag: the angle is the arcsine of the unit vector from mouse to center,
				// mirrored by 180 when the mouse is on the far side, and negated for the right
				// handle. Example for the left handle: a mouse 100 px left of and 100 px above the
				// center gives y = 0.707, so 45 degrees.
				if( iIEClipInitiator == ClipAngleLeftArea || iIEClipInitiator == ClipAngleRightArea )
				{
					Point center = new Point( _MyModel.PnZ.ContentRect.X + _MyModel.PnZ.ContentRect.Width * SplitterPos.X,
					                          _MyModel.PnZ.ContentRect.Y + _MyModel.PnZ.ContentRect.Height * SplitterPos.Y );
					Point mouse = e.GetPosition( this );
					Vector vec = new Vector( center.X - mouse.X, center.Y - mouse.Y );
					vec.Normalize();
					SplitterAngle = Math.Asin( vec.Y ) * 180 / Math.PI;
					if( iIEClipInitiator == ClipAngleLeftArea )
					{
						if( mouse.X > center.X )
							SplitterAngle = 180 - SplitterAngle;
					}
					if( iIEClipInitiator == ClipAngleRightArea )
					{
						if( mouse.X < center.X )
							SplitterAngle = 180 - SplitterAngle;
						SplitterAngle = -SplitterAngle;
					}
				}
				CalcSplit();

				e.Handled = true;
				return;
			}
			// Any move with the button down and nothing captured starts a pan, and the pan branch
			// in MouseLeftButtonUppped comes before the click branch, so such a press is not
			// counted as a click.
			if( bPanning == false && e.LeftButton == MouseButtonState.Pressed //to be sure the mouse was down
			    && Mouse.Captured == null                              //to be sure, there's no other operation ongoing
			    && _bAllowZoomingFeatureActive                         //only do this if this feature is enabled
				)
			{
                Mouse.Capture( rImage );
                bPanning = true;
                ptStartPan = e.GetPosition( this );
            }
			SetCursor();
			if( bPanning == true )
			{
				Point ptMove = e.GetPosition( this );
				// Pan grows by the raw delta since the previous move event, and ptStartPan then
				// advances to the current point.
				MyModel.PnZ.Pan = new Vector( this.MyModel.PnZ.Pan.X + (ptMove.X - ptStartPan.X),
				                              this.MyModel.PnZ.Pan.Y + (ptMove.Y - ptStartPan.Y) );
				ptStartPan = ptMove;
			}
				
			// The readout is refreshed on every handled move, during panning too.
			byte[] pixel;
			GetPixel( e.GetPosition( this ), out pixel );
			_CurrentPixel = pixel;
			OnPropertyChanged( "CurrentPixel" );
			_CurrentPosition = GetPosition( e.GetPosition( this ) );
			OnPropertyChanged( "CurrentPosition" );
			e.Handled = true;
		}

		/// <summary>
		/// Releasing the button ends a clip drag first, then a pan, and only otherwise counts a
		/// click.
		/// </summary>
		private void MouseLeftButtonUppped( object sender, MouseButtonEventArgs e )
		{
			if( HasEnabledOverlays() )
				return;
			if( iIEClipInitiator != null )
			{
				iIEClipInitiator = null;
				Mouse.Capture( null );
				e.Handled = true;
				return;
			}
			else if( bPanning == true )
			{
                Mouse.Capture( null );
                bPanning = false;
			}
            else if( thisMouseDowned )
            {
				thisMouseDowned = false;
				// A click while the timer runs is the second click of a double-click: it switches
				// to Fit, or calls PopState when already in Fit. Toggling IsEnabled afterwards
				// turns the timer off after a double-click and on after a first click; e.g. clicks
				// at 0 s and 0.3 s toggle the zoom, while a click at 0.7 s starts a new window.
				if( DblClickTimer.IsEnabled )
				{
					if( _MyModel.PnZ.ZoomMode != ZoomModes.Fit )
						_MyModel.PnZ.ZoomMode = ZoomModes.Fit;
					else
						_MyModel.PnZ.PopState();
				}
				DblClickTimer.IsEnabled = !DblClickTimer.IsEnabled;
            }
			SetCursor();
			e.Handled = true;
		}
		#endregion Panning

		private DispatcherTimer DblClickTimer;
		/// <summary>
		/// Disabling the timer on its first tick closes the double-click window after one 0.5 s
		/// interval.
		/// </summary>
		private void DblClickTimerTick( object sender, EventArgs e )
		{
			(sender as DispatcherTimer).IsEnabled = false;
		}

		private void MouseEntered( object sender, MouseEventArgs e )
		{
			if( HasEnabledOverlays() )
				return;
			byte[] pixel;
			GetPixel( e.GetPosition( this ), out pixel );
			_CurrentPixel = pixel;
			OnPropertyChanged( "CurrentPixel" );
			_CurrentPosition = GetPosition( e.GetPosition( this ) );
			OnPropertyChanged( "CurrentPosition" );
		}

		private void MouseLeaved( object sender, MouseEventArgs e )
		{
			if( HasEnabledOverlays() )
				return;
			_CurrentPixel = null;
			OnPropertyChanged( "CurrentPixel" );
			// (-1, -1) is the same value GetPosition returns for a point outside the image.
			_CurrentPosition = new Point( -1, -1 );
			OnPropertyChanged( "CurrentPosition" );
		}

		/// <summary>
		/// Holds the Timestamp of the last wheel event, in milliseconds.
		/// </summary>
		int _LastMouseWheelTimeStamp = 0;

		private void MouseWheeled( object sender, MouseWheelEventArgs e )
		{
			if( !_bAllowZoomingFeatureActive )
				return;

			if( HasEnabledOverlays() )
				return;
			// At zoom factor 1.0, an event less than 100 ms after the previous one is skipped; the
			// timestamp is stored even for skipped events. A standard notch of Delta 120 adds 0.1
			// to the factor, and the zoom point is the mouse in rImage coordinates shifted by the
			// PreviewCropRect origin.
			if( MyModel.PnZ.ZoomFactor != 1.0 || (e.Timestamp - _LastMouseWheelTimeStamp) > 100 )
			{
				Point MousePosition = Mouse.GetPosition( rImage );
				MousePosition.Offset( MyModel.PreviewCropRect.X, MyModel.PreviewCropRect.Y );
				double newFactor = MyModel.PnZ.ZoomFactor + (e.Delta / 1200.0);
				MyModel.PnZ.ZoomAroundPoint( newFactor, MousePosition );
			}
			_LastMouseWheelTimeStamp = e.Timestamp;
		}

		/// <summary>
		/// Sets hit testing on all overlays except one that holds mouse capture, and so decides
		/// whether this control's own mouse handlers run.
		/// </summary>
		public void EnableOverlays(bool bEnable)
		{
			if( overlays != null )
			{
				foreach( FrameworkElement overlay in overlays.Values )
				{
					if( overlay != null && !overlay.IsMouseCaptured )
						overlay.IsHitTestVisible = bEnable;
				}
			}
			SetCursor();
		}

		/// <summary>
		/// Returns true as soon as any overlay is hit-test visible.
		/// </summary>
		bool HasEnabledOverlays()
		{
			if( overlays != null && overlays.Count != 0 )
			{
				foreach( FrameworkElement overlay in overlays.Values )
				{
					if( overlay.IsHitTestVisible == true )
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Null when the mouse is over no image pixel.
		/// </summary>
		byte[] _CurrentPixel = null;
		public byte[] CurrentPixel
		{
			get { return (_CurrentPixel); }
		}
		/// <summary>
		/// Reads the split image first while it is visible; when that gives null, for example
		/// outside its clip, the main image is read instead.
		/// </summary>
		public void GetPixel( Point p, out byte[] pixel )
		{
			pixel = null;
			if( rSplitImage.Visibility == Visibility.Visible )
			{
				GetPixel( rSplitImage, p, out pixel );
			}
			if( pixel == null )
			{
				GetPixel( rImage, p, out pixel );
			}
		}

		/// <summary>
		/// Both rectangles are mapped with rImage's size, and the screen offset is scaled to bitmap
		/// pixels; e.g. with rImage 800 wide and a 1920-pixel bitmap, a point 400 px in maps to
		/// column 960.
		/// </summary>
		private void GetPixel( System.Windows.Shapes.Rectangle r, Point p, out byte[] pixel )
		{
			pixel = null;
			Rect rcImageScreen;
			if( r.Clip == null )
				rcImageScreen = new Rect( Canvas.GetLeft( r ), Canvas.GetTop( r ), rImage.ActualWidth, rImage.ActualHeight );
			else
			{
				Point newP = p;
				newP.Offset( -Canvas.GetLeft( r ), -Canvas.GetTop( r ) );
				// The clip is in the rectangle's local coordinates, so the point is shifted by its
				// canvas position before the hit test.
				if( r.Clip.FillContains( newP ) == true )
					rcImageScreen = new Rect( Canvas.GetLeft( r ), Canvas.GetTop( r ), rImage.ActualWidth, rImage.ActualHeight );
				else
					return;
			}
			if( rcImageScreen.Contains( p ) == true )
			{
				ImageBrush br = r.Fill as ImageBrush;
				if( br == null )
					return;
				BitmapSource bmpSrc = br.ImageSource as BitmapSource;
				if( bmpSrc == null )
					return;
				p.Offset( -rcImageScreen.Left, -rcImageScreen.Top );
				p.X = p.X * bmpSrc.PixelWidth / rImage.ActualWidth;
				p.Y = p.Y * bmpSrc.PixelHeight / rImage.ActualHeight;
				if( p.X < 0 || p.Y < 0 || p.X >= bmpSrc.PixelWidth || p.Y >= bmpSrc.PixelHeight )
					return;
				pixel = new byte[4];
				// One pixel of four bytes is copied with a stride of PixelWidth * 4; swapping
				// bytes 0 and 2 turns a 32-bit BGRA layout into R, G, B, A order.
				bmpSrc.CopyPixels( new Int32Rect( (int)p.X, (int)p.Y, 1, 1 ), pixel, bmpSrc.PixelWidth * 4, 0 );
				var swap = pixel[ 0 ];
				pixel[ 0 ] = pixel[ 2 ];
				pixel[ 2 ] = swap;
			}
		}

		Point _CurrentPosition = new Point( -1, -1 );

		public Point CurrentPosition
		{
			get { return (_CurrentPosition); }
		}

		/// <summary>
		/// Maps a control point to source coordinates: subtract the image's canvas position, divide
		/// by the zoom factor, then add the PreviewCropRect origin. Example: image left 50, zoom 2
		/// and crop X 100 map mouse X 250 to 200 / 2 + 100 = 200.
		/// </summary>
		private Point GetPosition( Point MousePos )
		{
			Rect rcImageScreen = new Rect( Canvas.GetLeft( rImage ), Canvas.GetTop( rImage ), rImage.ActualWidth, rImage.ActualHeight );
			if( rcImageScreen.Contains( MousePos ) == true && _MyModel != null && _MyModel.PnZ.IsInitialized == true )
			{
				MousePos.Offset( -rcImageScreen.Left, -rcImageScreen.Top );
				MousePos.X /= MyModel.PnZ.ZoomFactor;
				MousePos.Y /= MyModel.PnZ.ZoomFactor;
				MousePos.Offset( MyModel.PreviewCropRect.Left, MyModel.PreviewCropRect.Top );
				return (MousePos);
			}
			return (new Point( -1, -1 ));
		}
	}
}
