/*
 * Draws a time ruler. OnRender checks the visible window, then stores the drawing context and a
 * one-pixel pen built from RulerBrush in fields. OnPaint then walks tick positions across the
 * width. Tick spacing is a power of ten seconds, chosen so that ticks sit at least five pixels
 * apart. Every tenth tick is drawn taller and labelled with a timecode. Every property is
 * registered with AffectsRender, so any change redraws the ruler.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
	public class ClipRuler : FrameworkElement
	{
		#region DependencyProperties
		public static readonly DependencyProperty VisibleStartTimeProperty = DependencyProperty.Register("VisibleStartTime",
															typeof(double), typeof(ClipRuler), new FrameworkPropertyMetadata(0.0,FrameworkPropertyMetadataOptions.AffectsRender));
		public double VisibleStartTime
		{
			set { SetValue(VisibleStartTimeProperty, value); }
			get { return (double)GetValue(VisibleStartTimeProperty); }
		}

		/// <summary>
		/// Seconds spread across the full ActualWidth, so the scale is ActualWidth /
		/// VisibleTimespan pixels per second.
		/// </summary>
		public static readonly DependencyProperty VisibleTimespanProperty = DependencyProperty.Register("VisibleTimespan",
													typeof(double), typeof(ClipRuler), new FrameworkPropertyMetadata(10.0, FrameworkPropertyMetadataOptions.AffectsRender));
		public double VisibleTimespan
		{
			set { SetValue(VisibleTimespanProperty, value); }
			get { return (double)GetValue(VisibleTimespanProperty); }
		}
		
		public static readonly DependencyProperty RulerBrushProperty = DependencyProperty.Register("RulerBrush", 
													typeof(System.Windows.Media.Brush),typeof(ClipRuler),new FrameworkPropertyMetadata(Brushes.White, FrameworkPropertyMetadataOptions.AffectsRender));	
		public System.Windows.Media.Brush RulerBrush
		{
			set { SetValue(RulerBrushProperty, value); }
			get { return (System.Windows.Media.Brush)GetValue(RulerBrushProperty); }
		}


		public static readonly DependencyProperty RulerFontProperty = DependencyProperty.Register("RulerFont", 
													typeof(System.Windows.Media.Typeface),typeof(ClipRuler),new FrameworkPropertyMetadata(new Typeface("Verdana"), FrameworkPropertyMetadataOptions.AffectsRender));
		public System.Windows.Media.Typeface RulerFont
		{
			set { SetValue(RulerFontProperty, value); }
			get { return (System.Windows.Media.Typeface)GetValue(RulerFontProperty); }
		}
		#endregion //DependencyProperties


		private void DrawLine(double x1, double y1, double x2, double y2)
		{
			_dc.DrawLine(_pen, new System.Windows.Point(x1, y1), new System.Windows.Point(x2, y2));
		}

		private void DrawTimecode(double Seconds, double x, double y)
		{
			// Rounds to whole seconds and scales by 10,000,000 ticks per second, so 83.6 becomes
			// 84 s and prints as 00:01:24.
			TimeSpan ts = new TimeSpan((long)(Math.Round(Seconds, 0) * 10000000) );		
			FormattedText fmttext = new FormattedText(ts.ToString(), System.Globalization.CultureInfo.GetCultureInfo("en-us"), System.Windows.FlowDirection.LeftToRight, RulerFont, 8, RulerBrush);
			_dc.DrawText(fmttext, new Point(x - (fmttext.Width/2), y));
		}

		/// <summary>
		/// Both fields are set by OnRender just before OnPaint runs; DrawLine and DrawTimecode
		/// depend on them.
		/// </summary>
		private DrawingContext _dc;
		private Pen _pen;

		protected override void OnRender(DrawingContext dc)
		{
			if (VisibleStartTime > 24.0*60*60*60) // more than 60 days
				return;

			if (ActualWidth < 1.0)	// avoid divide by zero
				return;

			_dc = dc;
			_pen = new Pen(RulerBrush, 1.0);
			OnPaint();
		}

		protected void OnPaint()
		{
			double h2 = ActualHeight / 4;
			double h3 = ActualHeight / 2;

			double m = 1.0f;

			// Example: 1000 s over 500 px gives 0.5 px per 1 s step, so m grows to 10 (5 px per
			// tick).
			while (m/ VisibleTimespan * ActualWidth < 5) // we do not need the detail when ticks are really tight
				m *= 10;

			// The first tick starts 20 px worth of time left of the view and is snapped to a
			// multiple of m, so ticks partly off the left edge still draw.
			double m9 = VisibleStartTime;
			m9 -= 20 / ActualWidth * VisibleTimespan;
			m9 = Math.Round(m9 / m, 0) * m;


			//draw a scale
			for (double m1 = m9; ; m1 += m)
			{
				double x = (m1 - VisibleStartTime) / VisibleTimespan * ActualWidth;
				double h;
				if (x > ActualWidth + 20) // still some afterburn on the right
					break;

				// A tick whose index m1/m is a multiple of ten is a major tick at half height; the
				// others are a quarter of the height. All ticks rise from the bottom edge.
				if ((m1/m) % 10 == 0)
				{               
					h = h3;
				}
				else
				{
					h = h2;
				}

                this.DrawLine(x, ActualHeight, x, ActualHeight - h);
                
                if (h == h3)
				{                 
					// The label is centred horizontally on the tick at the top edge.
					DrawTimecode(m1, x, 0);   
				}

			}
		}
	}
}
