/*
 * Draws a vertical value scale for keyframes: 21 tick marks along the right edge and labels for 1,
 * 0.75, 0.5, 0.25 and 0, from top to bottom. Each label is the value passed through the
 * DataContext SequenceModel's KeyframesValueConvert and then KeyframesTextConvert, with the whole
 * number used as a fallback. The element follows PropertyChanged on whichever SequenceModel
 * becomes its DataContext. It redraws when transparency or audio mixer expansion changes, but only
 * while the entire track head is shown and the element is visible. Nothing is drawn while
 * ValueConvert is null.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	public class ViewKeyframesHeader : FrameworkElement
	{
		public ValuePropertyDoubleConverter ValueConvert
		{
			get { return (ValuePropertyDoubleConverter)GetValue(ValueConvertProperty); }
			set { SetValue(ValueConvertProperty, value); }
		}

		public static DependencyProperty ValueConvertProperty = DependencyProperty.Register(
			"ValueConvert",
			typeof(ValuePropertyDoubleConverter),
			typeof(ViewKeyframesHeader),
			new PropertyMetadata(null));

		private int _graduationWidth = 4;
		private Pen _graduationPen = new Pen(new SolidColorBrush(Colors.White), 1);

		public ViewKeyframesHeader()
		{
			DataContextChanged += OnDataContextChanged;
		}

		private double ActiveAreaRadius
		{
			// For example, an ActualHeight of 70 gives 10.
			get { return ActualHeight / 7; }
		}

		private double DiamondRadius
		{
			// Clamped to the range 3 to 5: a height of 70 gives 10 / 2 = 5, and a height of 14
			// gives 1, which is raised to 3.
			get { return Math.Min(5, Math.Max(3, ActiveAreaRadius / 2)); }
		}

		private double RulerHeight
		{
			// Leaves a DiamondRadius margin at the top and bottom; with a height of 70 the ruler
			// spans 60.
			get { return ActualHeight - 2 * DiamondRadius; }
		}

		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Moves the PropertyChanged subscription from the old model to the new one, so a
			// replaced model no longer triggers redraws.
			SequenceModel oldModel = e.OldValue as SequenceModel;
			if (oldModel != null)
			{
				oldModel.PropertyChanged -= OnModelPropertyChanged;
			}

			SequenceModel newModel = e.NewValue as SequenceModel;
			if (newModel != null)
			{
				newModel.PropertyChanged += OnModelPropertyChanged;
			}
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			if (ValueConvert == null)
			{
				return;
			}
			
			// draw ruler

			for (int i = 0; i <= 20; i++)
			{
				// Ticks run from DiamondRadius down to ActualHeight - DiamondRadius. With a height
				// of 70 they fall at 5, 8, 11 and so on up to 65.
				double y = RulerHeight / 20 * i + DiamondRadius;
				double x0 = ActualWidth - _graduationWidth;
				drawingContext.DrawLine(_graduationPen, new Point(x0, y), new Point(ActualWidth, y));
			}

			// draw text

			FormattedText ft = new FormattedText(GetValueString(1), CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
					new Typeface(string.Empty), 11, new SolidColorBrush(Colors.White));

			// The labels use fixed fractions of ActualHeight rather than the ruler's inset
			// positions; the middle ones are raised by 7 and the bottom one sits 15 above the
			// bottom edge.
			drawingContext.DrawText(ft, new Point(0, 0));

			ft = new FormattedText(GetValueString(0.75), CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
					new Typeface(string.Empty), 11, new SolidColorBrush(Colors.White));

			drawingContext.DrawText(ft, new Point(0, ActualHeight / 4 - 7));

			ft = new FormattedText(GetValueString(0.5), CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
					new Typeface(string.Empty), 11, new SolidColorBrush(Colors.White));

			drawingContext.DrawText(ft, new Point(0, ActualHeight / 2 - 7));

			ft = new FormattedText(GetValueString(0.25), CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
					new Typeface(string.Empty), 11, new SolidColorBrush(Colors.White));

			drawingContext.DrawText(ft, new Point(0, ActualHeight / 4 * 3 - 7));

			ft = new FormattedText(GetValueString(0), CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
					new Typeface(string.Empty), 11, new SolidColorBrush(Colors.White));

			drawingContext.DrawText(ft, new Point(0, ActualHeight - 15));
		}

		private string GetValueString(double value)
		{
			SequenceModel sequenceModel = DataContext as SequenceModel;
			if (sequenceModel == null)
			{
				// Without a model the value is shown rounded to a whole number, so 0.75 shows as
				// "1" and 0.25 as "0".
				return string.Format("{0:0}", value);
			}
			
			// The first converter's result is cast to double, so any other returned type throws an
			// InvalidCastException here.
			object valueCoverted = sequenceModel.KeyframesTextConvert.Convert(
				(double)sequenceModel.KeyframesValueConvert.Convert(value,
					typeof(double), null, CultureInfo.CurrentCulture),
						typeof(string), null, CultureInfo.CurrentCulture);

			// When the text converter returns UnsetValue, the rounded number is shown instead.
			if (valueCoverted == DependencyProperty.UnsetValue)
			{
				return string.Format("{0:0}", value);
			}

			return (string)valueCoverted;
		}
		
		private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// No other property name triggers a redraw.
			if (e.PropertyName == "IsTransparencyExpanded" ||
				e.PropertyName == "IsAudioMixerExpanded")
			{
				SequenceModel sequenceModel = DataContext as SequenceModel;
				if (sequenceModel != null && sequenceModel.IsShowEntireTrackHead &&
					Visibility == System.Windows.Visibility.Visible)
				{
					InvalidateVisual();
				}
			}
		}
	}
}
