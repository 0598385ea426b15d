/*
 * Previews a Video360Model: when the data context changes it detaches from the old model and
 * attaches to the new one. It hosts the model's preview base-player view in InlayGrid and its
 * preview transport view in ButtonsHolder. It tracks the transport Position to expose TimeStr. On
 * resize the canvas is fitted into CanvasGrid at 4:3 for standard formats or 16:9 otherwise.
 * CalcImageFrame then sizes and places the image and time text on that canvas, and changes to
 * PreviewFrame or PanormamParameter redo that layout.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;

using _MEC = Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using System;
using _NGAP = Braveren.RenroTia.Api;
using _PS = Braveren.TaltaNia;
using System.Windows.Media;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.TaltaNia;
using static System.Windows.Forms.VisualStyles.VisualStyleElement;
using System.Drawing;
using DataObject = System.Windows.Forms.DataObject;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using Braveren.RenroTia.ElromexTools;

namespace MediaEditor
{
	public partial class Video360PreviewControl : UserControl, INotifyPropertyChanged
	{

		/// <summary>
		/// Holds the model currently attached, so the next DataContext change can remove exactly
		/// these handlers.
		/// </summary>
		private Video360Model _model = null;
		/// <summary>
		/// Reset to 0 on every context change and set again in SetSource from Width and Height.
		/// </summary>
		private double _windowRatio = 0;

		/// <summary>
		/// The nested views are kept so the base view can be taken out of InlayGrid when the model
		/// changes.
		/// </summary>
		private IView _V_BaseCE1 = null;
		private IView _V_Buttons = null;

		public event PropertyChangedEventHandler PropertyChanged;

		void OnPropertyChanged(string property)
		{
			if (this.PropertyChanged != null)
				this.PropertyChanged(this, new PropertyChangedEventArgs(property));
		}
		#region Member variables
		/// <summary>
		/// Last position reported by the preview transport, shown through TimeStr; it starts at
		/// zero.
		/// </summary>
		_PS.MTime pos = (_PS.MTime)0;
		/// <summary>
		/// Starts at 0.25 and can only be lowered by the cap in SetSource; nothing raises it again.
		/// </summary>
		double _displayFactor = 0.25;
		#endregion Member variables

		#region Initializing

		public Video360PreviewControl()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// CloseViews only drops the view references; event handlers are removed only in
		/// OnDataContextChanged.
		/// </summary>
		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			CloseViews();
		}

		/// <summary>
		/// The old model is detached before the new one is attached, so handlers are never doubled
		/// when the context switches.
		/// </summary>
		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Clear old model if one exists.
			if (this._model != null)
			{
				(((IModel)this._model.M_PreviewBaseCE) as INotifyPropertyChanged).PropertyChanged -= OnBasePlayerPropertyChanged;
				(this._model.PreviewTransportModel as INotifyPropertyChanged).PropertyChanged -= OnTransportPropertyChanged;
				// The old base view is removed from InlayGrid before CloseViews drops its
				// reference.
				if (_V_BaseCE1 != null)
					InlayGrid.Children.Remove(_V_BaseCE1.UIElement);
				CloseViews();
				this._model.PropertyChanged -= OnModelPropertyChanged;
			}
			_windowRatio = 0;

			// Get new model.
			this._model = e.NewValue as Video360Model;
			if (this._model != null)
			{
				// Inlay canvas for trim flags
				{
					_NGAP.IBasePlayerModel m = _model.M_PreviewBaseCE;
					(((IModel)m) as INotifyPropertyChanged).PropertyChanged += OnBasePlayerPropertyChanged;
					// The base-player view is looked up with a default hint, while the transport
					// view below uses the Inlay hint.
					_V_BaseCE1 = ModelViewManager.GetView((IModel)m, default(MvViewHint));
					if (_V_BaseCE1 != null)
						InlayGrid.Children.Add(_V_BaseCE1.UIElement);
				}

				{
					// show Inlay Transport Controls
					IModel m = _model.PreviewTransportModel;
					(m as INotifyPropertyChanged).PropertyChanged += OnTransportPropertyChanged;
					_V_Buttons = ModelViewManager.GetView(m, new MvViewHint(MvExpertLevel.Inlay, "TransportControls"));
					if (_V_Buttons != null)
					{
						// The button set is forced only for views that implement ITransportView.
						if (_V_Buttons is _NGAP.ITransportView)
							(_V_Buttons as _NGAP.ITransportView).Elements = _NGAP.TransportElements.StepBackward |
							_NGAP.TransportElements.Play |
							_NGAP.TransportElements.Stop |
							_NGAP.TransportElements.StepForward |
							_NGAP.TransportElements.StopAtEnds |
							_NGAP.TransportElements.ShowTimeDisplay;

						FrameworkElement uiElem = _V_Buttons.UIElement;
						if (uiElem != null)
						{
							ButtonsHolder.Child = uiElem;
						}
					}
				}


				// SetSource runs before the first CalcImageFrame so the display factor reflects
				// the new format.
				this.SetSource();
				// Listen for model change events.
				_model.PropertyChanged += OnModelPropertyChanged;
				// This may return early when the control is not yet laid out; OnSizeChanged
				// repeats the layout later.
				this.CalcImageFrame();
			}
		}
		#endregion Initializingk

		#region Resizing

		/// <summary>
		/// The sender check ignores Position events from any transport other than the current
		/// model's.
		/// </summary>
		private void OnTransportPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Position" && _model != null && ReferenceEquals(sender, _model.PreviewTransportModel))
			{
				this.pos = _model.PreviewTransportModel.Position;
				OnPropertyChanged("TimeStr");
			}
		}

		private void OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
			// Ignore if the model is not set.
			if (_model == null)
				return;

			// MainGrid is resized and laid out first, so that CanvasGrid.ActualWidth and
			// ActualHeight already hold the new size when read below.
			MainGrid.Width = ActualWidth;
			MainGrid.Height = ActualHeight;
			MainGrid.UpdateLayout();

			//
			// Resize the video window to fit in this control.
			// Calculate the scale for each dimension, and scale uniformly in both dimensions.
			//

			bool SDProject = VideoFormatPresets.IsStandard(_model.SequenceVideoFormat);
			// Only the ratio of these references matters; for example a 800x600 CanvasGrid gives
			// 800/16=50 and 600/9≈66.7, the minimum 50 yields an 800x450 canvas, while an SD
			// format gives 1.25 both ways and an 800x600 canvas.
			var RefWidth = SDProject ? 640 : 16;
			var RefHeight = SDProject ? 480 : 9;

			// Calculate scaling factor for each dimension.
			double ScaleFactorWidth = CanvasGrid.ActualWidth / RefWidth;
			double ScaleFactorHeight = CanvasGrid.ActualHeight / RefHeight;

			// Throw the larger scaling factor away to scale uniformly. Fill width or height,
			// we'll just show the image in the middle of the black canvas with black bars at top & bottom or on left & right.
			var ScaleFactor2 = System.Math.Min(ScaleFactorWidth, ScaleFactorHeight);

			// Calculate the new width and height given the scaling factor.
			TheCanvas.Width = RefWidth * ScaleFactor2;
			TheCanvas.Height = RefHeight * ScaleFactor2;

			CalcImageFrame();
		}


		#endregion Resizing

		private void SetSource()
		{
			// Ignore if the model is not set.
			if (_model == null)
				return;
			// Skipped when PixelY is zero, which leaves both the factor and the ratio unchanged.
			if (_model.SequenceVideoFormat.PixelY != 0)
			{
				double pixelAspect;



				pixelAspect = _model.SequenceVideoFormat.PixelAspect.Value;


				// Caps the scaled width at 230: with PixelX 1920, aspect 1.0 and factor 0.25 the
				// width is 480, so the factor becomes 230/1920≈0.12.
				if (_model.SequenceVideoFormat.PixelX.Value * _displayFactor * pixelAspect > 230.0)
					_displayFactor = 230.0 / (_model.SequenceVideoFormat.PixelX.Value * pixelAspect);
				_windowRatio = this.Width / this.Height;

			}
		}

		/// <summary>
		/// Maps a zoom value to a scale: 0 gives 1, 50 gives 100/54.5≈1.83, and -50 gives
		/// 100/155≈0.65.
		/// </summary>
		private double GetZoomSize(double inZoom)
		{
			if (inZoom >= 0)
				return 100 / (100 - inZoom * .91);
			else
				return 100 / (-inZoom * 1.1 + 100);
		}


		/// <summary>
		/// Returns early without a model or frame, or before the control has a size; OnSizeChanged
		/// and the model events call it again later.
		/// </summary>
		private void CalcImageFrame()
		{
			if (_model == null || (_model.PreviewFrame == null) || this.ActualWidth == 0 || this.ActualHeight == 0)
				return;

			double canvasWidth = TheCanvas.Width;
			double canvasHeight = TheCanvas.Height;

			double frameOffietsX = 0;
			double frameOffietsY = 0;
			double frameZoom = 1;
			double frameRotation = 0;

			// The percent offsets are turned into display pixels, rotated by frameRotation
			// (degrees to radians), then turned back into percent, so they shift the image in
			// rotated space.
			System.Windows.Point displayOffsets = new System.Windows.Point(-frameOffietsX / 100 * canvasWidth * frameZoom, -frameOffietsY / 100 * canvasHeight * frameZoom);
			displayOffsets = _MEC.SequenceHelper.RotationPoint(displayOffsets, (frameRotation / 180) * Math.PI);
			frameOffietsX = -displayOffsets.X * 100 / (canvasWidth) / frameZoom;
			frameOffietsY = -displayOffsets.Y * 100 / (canvasHeight) / frameZoom;

			// Create canvas
			System.Windows.Size canvasSize = new System.Windows.Size(canvasWidth, canvasHeight);
			System.Windows.Size frameSize = new System.Windows.Size(canvasSize.Width * frameZoom, canvasSize.Height * frameZoom);

			// Create frame
			System.Windows.Point framePoint = new System.Windows.Point(canvasWidth / 2, canvasHeight / 2);
			// Centers the frame; with zoom 1 and no offsets an 800x450 canvas gives (400,225)
			// minus (400,225), which is the top-left corner (0,0).
			framePoint.Offset(-frameSize.Width / 2, -frameSize.Height / 2);
			framePoint.Offset(frameOffietsX / 100 * canvasWidth * frameZoom, frameOffietsY / 100 * canvasHeight * frameZoom);

			// Assign
			TheImage.Width = frameSize.Width;
			TheImage.Height = frameSize.Height;

			Canvas.SetLeft(TheImage, framePoint.X);
			Canvas.SetTop(TheImage, framePoint.Y);

			// The time text is pinned to the image's top-left corner, so it moves together with
			// the frame.
			Canvas.SetLeft(timeStr, framePoint.X);
			Canvas.SetTop(timeStr, framePoint.Y);
		}

		// ------------------------------------------------------------
		// Property Methods
		// ------------------------------------------------------------
		#region Property Methods
		public double RotationAngle
		{
			// Fixed at 0; the RotationAngle notification in OnModelPropertyChanged makes bindings
			// read it again.
			get { return 0; }
		}
		public string TimeStr { get { return pos.ToString(); } }
		#endregion Property Methods

		#region PropertyListeners

		/// <summary>
		/// A PanormamParameter change only redoes the layout, while a PreviewFrame change also
		/// reruns SetSource first.
		/// </summary>
		private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "PanormamParameter")
			{
				this.CalcImageFrame();
				OnPropertyChanged("RotationAngle");
				return;
			}
			if (e.PropertyName == "PreviewFrame")
			{
				this.SetSource();
				this.CalcImageFrame();
			}
		}

		private void OnBasePlayerPropertyChanged(object sender, PropertyChangedEventArgs e)

		{
			switch (e.PropertyName)
			{
				case "IsFullScreen":
					break;
			}

		}
		#endregion PropertyListeners
		#region ModelEventHandlers


		public Grid InlayGrid
		{
			// Looked up by key in this control's resources; the as-cast yields null if that
			// resource is not a Grid.
			get { return this.Resources["InlayGrid"] as Grid; }
		}
		#endregion ModelEventHandlers


		// ------------------------------------------------------------
		// Private Methods
		// ------------------------------------------------------------
		#region Private Methods
		private void CloseViews()
		{
			// Only the references are cleared; the base view's element is taken out of InlayGrid
			// in OnDataContextChanged.
			if (_V_BaseCE1 != null)
			{
				_V_BaseCE1 = null;
			}
			if (_V_Buttons != null)
			{
				_V_Buttons = null;
			}
		}

		#endregion Private Methods

	}
}
