/*
 * Draws a vertical ruler: tick marks along the right edge and five labels from 0 to 100 percent,
 * each label optionally mapped to an absolute value by a converter. All positions come from
 * ActualHeight through ActiveAreaRadius, DiamondRadius and RulerHeight, and OnRender recomputes
 * them on each pass.
 */
namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    using System;
    using System.Windows;
    using System.Windows.Media;
    using Braveren.AppFramework;
    using Braveren.TaltaNia;
    using System.Runtime.Remoting;
    using Braveren.AppFramework.WPF;
    using System.Globalization;
    
    public class ViewKeyframeHeader : FrameworkElement
    {
        /// <summary>
        /// Number of intervals between ticks: 20 gives 21 tick lines.
        /// </summary>
        private int _rulerGranularity = 20;

        /// <summary>
        /// Number of intervals between labels: 4 gives labels at 0, 25, 50, 75 and 100.
        /// </summary>
        private int _textGranularity = 4;

        /// <summary>
        /// Tick length in pixels, measured leftward from the right edge.
        /// </summary>
        private int _graduationWidth = 4;

        #region dependence property

        public static DependencyProperty ValueProperty =
           DependencyProperty.Register("Value", typeof(ValuePropertyDouble), typeof(ViewKeyframeHeader),
           new PropertyMetadata(null));

        /// <summary>
        /// None of these properties is registered with render-affecting metadata, so setting
        /// ValueConvert or Unit does not by itself cause OnRender to run again.
        /// </summary>
        public static DependencyProperty ValueConvertProperty =
           DependencyProperty.Register("ValueConvert", typeof(ValuePropertyDoubleConverter), typeof(ViewKeyframeHeader),
           new PropertyMetadata(null));

        public static DependencyProperty UnitProperty =
           DependencyProperty.Register("Unit", typeof(string), typeof(ViewKeyframeHeader),
           new PropertyMetadata(string.Empty));

        #endregion

        public ValuePropertyDouble Value
        {
            get
            {
                return (ValuePropertyDouble)GetValue(ValueProperty);
            }

            set
            {
                this.SetValue(ValueProperty, value);
            }
        }

        public ValuePropertyDoubleConverter ValueConvert
        {
            get
            {
                return (ValuePropertyDoubleConverter)GetValue(ValueConvertProperty);
            }

            set
            {
                this.SetValue(ValueConvertProperty, value);
            }
        }

        public string Unit
        {
            get
            {
                return (string)GetValue(UnitProperty);
            }

            set
            {
                this.SetValue(UnitProperty, value);
            }
        }

        private Pen _graduationPen = new Pen(new SolidColorBrush(Colors.White), 1);

        #region private来计算相对程度的值

        private double ActiveAreaRadius
        {
            get
            {
                return this.ActualHeight / 7;
            }
        }

        /// <summary>
        /// Half the active radius, clamped to the range 3 to 5. Example: height 70 gives 10 / 2 =
        /// 5, and height 28 gives 4 / 2 = 2, raised to 3.
        /// </summary>
        private double DiamondRadius
        {
            get
            {
                return Math.Min(5.0, Math.Max(3.0, this.ActiveAreaRadius / 2.0));
            }
        }

        /// <summary>
        /// The ticks are inset by DiamondRadius at the top and bottom, so the ruler spans the
        /// height minus two radii.
        /// </summary>
        private double RulerHeight
        {
            get
            {
                return (this.ActualHeight - (DiamondRadius * 2));
            }
        }

        #endregion


        protected override void OnRender(DrawingContext drawingContext)
        {
            #region 标尺渲染
            for (int i = 0; i <= this._rulerGranularity; i++)
            {
                // Example at height 70: radius 5, ruler 60, spacing 60 / 20 = 3, so the ticks run
                // from y = 5 to y = 65.
                double y = RulerHeight / this._rulerGranularity * i + DiamondRadius;
                double startX = this.ActualWidth - this._graduationWidth;
                drawingContext.DrawLine(this._graduationPen, new Point(startX, y), new Point(this.ActualWidth, y));
            }
            #endregion

            #region 文本渲染
            // With 4 intervals the step is 25, and the label values are multiples of it.
            double textIncrement = 100.0 / (double)(this._textGranularity);
            for (int i = 0; i <= this._textGranularity; i++)
            {
                string valueString = this.GetValueString(textIncrement * i);
                FormattedText text = new FormattedText(valueString, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(string.Empty), 11, new SolidColorBrush(Colors.White));
                // Label i is drawn at (height minus text height) * (4 - i) / 4, so 0 sits at the
                // bottom and 100 is drawn at y = 0.
                drawingContext.DrawText(text, new Point(0, (this.ActualHeight - text.Height) * (this._textGranularity - i) / this._textGranularity));
            }
            #endregion
        }

        /// <summary>
        /// 把相对量转化为绝对量
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private string GetValueString(double value)
        {
            // Without a converter, the label is the relative number plus Unit. For example, 25
            // with unit "%" gives "25%".
            if (this.ValueConvert == null)
            {
                return value.ToString() + this.Unit;
            }
            else
            {
                // ConvertBack maps the relative value to an absolute one. If it returns
                // UnsetValue, the label falls back to the relative number with no decimals and no
                // unit.
                object result = this.ValueConvert.ConvertBack(value, typeof(double), null, CultureInfo.CurrentCulture);
                if (result == DependencyProperty.UnsetValue)
                {
                    return string.Format("{0:0}", value);
                }
                else
                {
                    return result.ToString() + this.Unit;
                }
            }
        }
    }
}
