using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Media.Effects;
using Braveren.AppFramework;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    /// <summary>
    /// Control to serve as the small time line at the player and the timeline window control. May actually be flexible for further use.
    /// </summary>
    public class ZoomableSlider : Slider, INotifyPropertyChanged
    {

		/// <summary>
		/// control's width
		/// </summary>
		public double dSliderWidth;

		/// <summary>
		/// The four modes dependending on which button has been pressed
		/// </summary>
		/// <remarks>
		///  0=Off
		///  1=sliding
		///  2=Zoom  start
		///  3=Zoom End
		/// </remarks>
		public int ZoomMode;

		/// <summary>
		/// Stores to what extend the shrinking or expanding needs to be based on the distance between old and new mouse position
		/// </summary>
		public double Factor;

		/// <summary>
		/// Contains the last cursor position prior to zoom mode
		/// </summary>
		public double MouseStart;

		/// <summary>
		/// Contains visible time span prior to zoom mode
		/// </summary>
		public double SpanStart;



		/// <summary>
		/// constructor: construct a new ZoomableSlider control
		/// </summary>
		public ZoomableSlider()
		{
			// register events
			this.MouseMove += new MouseEventHandler(MouseMoveHandler);
		}


		/// <summary>
		/// handle the ArrangeOverride event (called when control's display size changes)
		/// trigger display update
		/// </summary>
		/// <param name="finalSize">control display size</param>
		/// <returns>event handled</returns>
		protected override Size ArrangeOverride(Size finalSize)
		{
			// Only a real width change re-derives state: the player marker pixels and ThumbWidth
			// both scale with dSliderWidth, so both are refreshed here.
			Size result = base.ArrangeOverride(finalSize);
			if (result.Width != dSliderWidth)
			{
				dSliderWidth = result.Width;
				UpdatePlayerPos();
				OnPropertyChanged("ThumbWidth");
			}
			return result;
		}

		/// <summary>
		/// handle the MouseMove event (called when the mouse moves over the control)
		/// </summary>
		/// <param name="sender">event sender</param>
		/// <param name="e">event parameters</param>
		private void MouseMoveHandler(object sender, MouseEventArgs e)
		{
			// Releasing the button is noticed on the next move, not on a mouse-up event; that move
			// ends the zoom or slide, drops the capture and clears IsScrolling.
			if (e.LeftButton != MouseButtonState.Pressed)
			{
				// end zoom/slide mode
				if (ZoomMode != 0)
				{
					ZoomMode = 0;
					this.ReleaseMouseCapture();
					this.IsScrolling = false;
                    DebugLog.Traceln(DebugLog.Mask.ClipEditorComponents, DebugLog.Level.Ultra, "Leave ZoomMode");
				}
				return;
			}

			// During slide we do not need anything
			if (ZoomMode == 1)
				return;


			// Check where the mouse is.   Is it over the thumb, or on the slider?
			double range = this.MaxValue - this.MinValue;
			// The Slider range is MaxValue - VisibleTimespan - MinValue; flooring it at 1 keeps
			// the division below finite.
			double dRange = Math.Max(1, this.Maximum - this.Minimum);
			// Left edge of the thumb in pixels: the travel beside the thumb scaled by Value's
			// share of the range. Width 600, thumb 60, Value - MinValue 50 and range 100 give 270.
			double ThumbPos = dRange < 1 ? 0 : ((this.dSliderWidth - this.ThumbWidth) * (this.Value - this.MinValue)) / dRange;
			double Start = 0;
			// Mouse offset inside the thumb, clamped to 0..ThumbWidth, so a press beside the thumb
			// counts as its nearest edge.
			double CurrPos = Math.Min(Math.Max(Start, e.GetPosition(this).X - ThumbPos), this.ThumbWidth);


			// start mode
			if (ZoomMode == 0)
			{
				// The outer 18 pixels at each end of the thumb are zoom grips. ThumbWidth is at
				// least 60, so at least 24 pixels in the middle remain for sliding.
				if (CurrPos < 18)
				{
					ZoomMode = 2; // zoom mode:  stretch left

					// calculate stretch depending on overall distance
					if (this.VisibleTimespan > range * 0.9)
					{
						// Near full range a fixed rate is used: twice the range per control width.
						// A range of 100 s over 500 px gives 0.4 s per pixel.
						this.Factor = range / this.dSliderWidth * 2;
					}
					else
					{
						// Chosen so that dragging the left grip to the control's left edge adds
						// exactly the hidden time. With range 100, visible 40 and the mouse at 150
						// px, this gives 0.4 s per pixel, and 150 px to the left adds 60 s.
						this.Factor = (range - this.VisibleTimespan) / Math.Max(1, e.GetPosition(this).X);
					}
				}
				else if (CurrPos > this.ThumbWidth - 18)
				{
					ZoomMode = 3; // zoom mode:  stretch right

					// calculate stretch depending on overall distance
					if (this.VisibleTimespan > range * 0.9)
					{
						// Negative, because growing from the right grip means moving right, which
						// makes MouseStart - X negative.
						this.Factor = -range / this.dSliderWidth * 2;
					}
					else
					{
						// Same rule, measured to the right edge: reaching it adds the hidden time.
						this.Factor = -(range - this.VisibleTimespan) / Math.Max(1, this.dSliderWidth - e.GetPosition(this).X);
					}
				}
				else
				{
					// The middle of the thumb is left to the base Slider's own dragging. No
					// capture is taken, and later moves return early until the button is released.
					ZoomMode = 1; // sliding
					return;
				}

				// Memorize the current mouse position & visible timespan.
				this.MouseStart = e.GetPosition(this).X;
				this.SpanStart = this.VisibleTimespan;
				// Capture keeps moves arriving while the pointer is outside the control during a
				// zoom drag.
				this.CaptureMouse();
				this.IsScrolling = true;

                DebugLog.Traceln(DebugLog.Mask.ClipEditorComponents, DebugLog.Level.Ultra, "Enter ZoomMode {0}", ZoomMode);
				return;
			}

			// change visible timespan
			double visibleTimespan = this.SpanStart + this.Factor * (this.MouseStart - e.GetPosition(this).X);
			// A span under 1 s is rejected by keeping the current span, so shrinking stops rather
			// than snapping to 1. Anything above the full range is clamped to it.
			if (visibleTimespan < 1)
				visibleTimespan = this.VisibleTimespan;
			if (visibleTimespan > range)
				visibleTimespan = range;
			// This set runs OnVisibleTimespanChanged through the property callback, which adjusts
			// Value, Maximum and the thumb width.
			this.VisibleTimespan = visibleTimespan;
		}


		/// <summary>
		/// notify dependent controls
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		// Create the OnPropertyChanged method to raise the event
		protected virtual void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// keep visible time span visible. adjust start time accordingly (player available fully)
		/// </summary>
		void OnVisibleTimespanChanged()
		{
			// Value is the start of the visible window. Pull it back so that start plus span stays
			// below MaxValue, with a 0.1 s margin.
			if (Value + VisibleTimespan > MaxValue)
				Value = MaxValue - VisibleTimespan - 0.1; // limit to maximum available
			// The Slider's Maximum is the last allowed start time, so the thumb cannot slide the
			// window past the end.
			Maximum = MaxValue - VisibleTimespan;
			OnPropertyChanged("ThumbWidth");
		}


		/// <summary>
		/// dependency properties visible timespan
		/// </summary>
		public static readonly DependencyProperty VisibleTimespanProperty = DependencyProperty.Register("VisibleTimespan",
																										typeof(double), typeof(ZoomableSlider), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender, OnVisibleTimespanChangedStat));
		/// <summary>
		/// dependency property player time
		/// </summary>
		public static readonly DependencyProperty PlayerPosProperty = DependencyProperty.Register("PlayerPos",
																									typeof(double), typeof(ZoomableSlider), new FrameworkPropertyMetadata(10.0, FrameworkPropertyMetadataOptions.None, OnPlayerPosChangedStat));


		/// <summary>
		/// render player marker
		/// </summary>
		public static readonly DependencyProperty PlayerPosPixProperty = DependencyProperty.Register("PlayerPosPix",
																									typeof(double), typeof(ZoomableSlider), new FrameworkPropertyMetadata(10.0, FrameworkPropertyMetadataOptions.AffectsRender, null));

		/// <summary>
		/// dependency property player marker visible
		/// </summary>
		public static readonly DependencyProperty PlayerPosVisiblityProperty = DependencyProperty.Register("PlayerPosVisiblity", typeof(Visibility), typeof(ZoomableSlider), new UIPropertyMetadata(Visibility.Visible));


		/// <summary>
		/// Minimum possible value to navigate to
		/// </summary>
		public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register("MinValue", typeof(double), typeof(ZoomableSlider),
																									new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender, OnMinValueChangedStat));

		/// <summary>
		/// Maximum value to navigate to
		/// </summary>
		public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register("MaxValue", typeof(double), typeof(ZoomableSlider),
																									new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender, OnMaxValueChangedStat));

		/// <summary>
		/// Indicates zoom or slide mode
		/// </summary>
		public static readonly DependencyProperty IsScrollingProperty = DependencyProperty.Register("IsScrolling", typeof(bool), typeof(ZoomableSlider),
																									new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None, null));


		/// <summary>
		/// Actual range to navigate to in seconds
		/// </summary>
		public double VisibleTimespan
		{
			// Bindings and styles set the property without going through this setter, so reactions
			// to it belong in the property callback.
			set { SetValue(VisibleTimespanProperty, value); }
			get { return (double)GetValue(VisibleTimespanProperty); }
		}

		/// <summary>
		/// Player time position in seconds
		/// </summary>
		public double PlayerPos
		{
			set { SetValue(PlayerPosProperty, value); }
			get { return (double)GetValue(PlayerPosProperty); }
		}

		/// <summary>
		/// Player marker position in pixels
		/// </summary>
		public double PlayerPosPix
		{
			set { SetValue(PlayerPosPixProperty, value); }
			get { return (double)GetValue(PlayerPosPixProperty); }
		}

		/// <summary>
		/// Visiblity of the player marker bar
		/// </summary>
		public Visibility PlayerPosVisiblity
		{
			set { SetValue(PlayerPosVisiblityProperty, value); }
			get { return (Visibility)GetValue(PlayerPosVisiblityProperty); }
		}

		/// <summary>
		/// Indicates start of timeline
		/// </summary>
		public double MinValue
		{
			set { SetValue(MinValueProperty, value); }
			get { return (double)GetValue(MinValueProperty); }
		}

		/// <summary>
		/// Indicates usually the Clip length or the Sequence length
		/// </summary>
		public double MaxValue
		{
			set { SetValue(MaxValueProperty, value); }
			get { return (double)GetValue(MaxValueProperty); }
		}

		/// <summary>
		/// THe width of the Timespan visible indicator, our slider
		/// </summary>
		public double ThumbWidth
		{
			get
			{
				double range = this.MaxValue - this.MinValue;
				// Zero when the range or the span is not positive, which leaves only the minimum
				// width.
				double Ratio = range > 0 && this.VisibleTimespan > 0 ? this.VisibleTimespan / range : 0;
				// Proportional width with a 60 px floor so that both 18 px grips fit. Width 600,
				// range 100 s and visible 25 s give 150 px.
				return Math.Max(60, this.dSliderWidth * Ratio);
			}
		}

		/// <summary>
		/// call when visible timespan changes
		/// </summary>
		/// <param name="d">ZoomableSlider, but as DependencyObject</param>
		/// <param name="e">property set</param>
		private static void OnVisibleTimespanChangedStat(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as ZoomableSlider).OnVisibleTimespanChanged();
		}


		/// <summary>
		/// update player marker (position depends on our control)
		/// </summary>
		private void UpdatePlayerPos()
		{
			double range = this.MaxValue - this.MinValue;
			// Position is relative to the whole range, not the visible window. Width 600, range
			// 100 and the player 25 s past MinValue give 150 px.
			double PosRatio = range > 0 ? (this.PlayerPos - this.MinValue) / range : 0;
			this.PlayerPosPix = this.dSliderWidth * PosRatio;
		}

		/// <summary>
		/// call when player marker position changes
		/// </summary>
		/// <param name="d">ZoomableSlider, but as DependencyObject</param>
		/// <param name="e">property set</param>
		private static void OnPlayerPosChangedStat(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ZoomableSlider slider = d as ZoomableSlider;
			slider.UpdatePlayerPos();
		}


		/// <summary>
		/// call when the minimum value changes - usually timeline start point
		/// </summary>
		/// <param name="d">ZoomableSlider, but as DependencyObject</param>
		/// <param name="e">property set</param>
		private static void OnMinValueChangedStat(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as ZoomableSlider).Minimum = (double)e.NewValue;
		}

		/// <summary>
		/// call when the maximum value changes - usually timeline end point
		/// </summary>
		/// <param name="d">ZoomableSlider, but as DependencyObject</param>
		/// <param name="e">property set</param>
		private static void OnMaxValueChangedStat(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as ZoomableSlider).OnVisibleTimespanChanged();
		}

		/// <summary>
		/// property Is scrolling -  a button is down, or slide mode
		/// </summary>
		public bool IsScrolling
		{
			set { SetValue(IsScrollingProperty, value); }
			get { return (bool)GetValue(IsScrollingProperty); }
		}


    }
}
