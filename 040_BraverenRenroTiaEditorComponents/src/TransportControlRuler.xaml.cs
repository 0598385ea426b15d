/*
 * Exposes the visible time window of a transport ruler as two doubles. VisibleStartTime and
 * VisibleTimespan are bound one-way, relative to the DataContext, to Model.Range_Start and
 * Model.Duration, and MTimeToDoubleConverter turns those MTime values into doubles. The bindings
 * are set in code before InitializeComponent loads the XAML, and TimelineRulerTopPresenter holds a
 * UIElement supplied from outside.
 */
#region using directives

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;

#endregion using directives

namespace Braveren.RenroTia.EditorComponents.Util
{
    public partial class TransportControlRuler : UserControl
    {
        #region DependencyProperties

        /// <summary>
        /// Metadata without a default keeps the double default of 0 until the binding delivers a
        /// value.
        /// </summary>
        public static readonly DependencyProperty VisibleStartTimeProperty =
            DependencyProperty.Register("VisibleStartTime", typeof(double), typeof(TransportControlRuler), new PropertyMetadata());

        public static readonly DependencyProperty VisibleTimespanProperty =
            DependencyProperty.Register("VisibleTimespan", typeof(double), typeof(TransportControlRuler), new PropertyMetadata());

        public double VisibleStartTime
        {
            get { return (double)GetValue(VisibleStartTimeProperty); }
            set { SetValue(VisibleStartTimeProperty, value); }
        }
                                                                                                                  
        /// <summary>
        /// Width of the visible window, fed from Model.Duration.
        /// </summary>
        public double VisibleTimespan
        {                                                                                                         
            get { return (double)GetValue(VisibleTimespanProperty); }                                             
            set { SetValue(VisibleTimespanProperty, value); }                                                     
        }        

        /// <summary>
        /// An element slot filled by whoever uses the control; nothing in this class reads it.
        /// </summary>
        public static readonly DependencyProperty TimelineRulerTopPresenterProperty = DependencyProperty.Register("TimelineRulerTopPresenter",
                                                                                                                typeof(UIElement), typeof(TransportControlRuler), new UIPropertyMetadata());
        public UIElement TimelineRulerTopPresenter
        {
            get { return (UIElement)GetValue(TimelineRulerTopPresenterProperty); }
            set { SetValue(TimelineRulerTopPresenterProperty, value); }
        }
        #endregion DependencyProperties

        #region IValueConverters

        /// <summary>
        /// A single static converter instance is shared by all rulers.
        /// </summary>
        private static readonly IValueConverter MTimeToDoubleConverter = new MTimeToDoubleConverter();

        #endregion IValueConverters

        #region Init and Setup

        private void InitBindings()
        {
            Binding binding;

            // The paths resolve against the inherited DataContext, so both properties keep their
            // default until that context has a Model with these members.
            binding = new Binding("Model.Range_Start")
            {
                Mode = BindingMode.OneWay,
                Converter = MTimeToDoubleConverter
            };
            // OneWay means the ruler reads from the model but never writes back to it.
            SetBinding(VisibleStartTimeProperty, binding);

            binding = new Binding("Model.Duration")
            {
                Mode = BindingMode.OneWay,
                Converter = MTimeToDoubleConverter
            };
            SetBinding(VisibleTimespanProperty, binding);
        }
        #endregion Init and Setup

        public TransportControlRuler()
        {
            InitBindings();

            InitializeComponent();
        }
    }
}
