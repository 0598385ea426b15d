/*
 * Provides a date-range slider that picks how far back a media library filter reaches. The control
 * holds MinimumDate, MaximumDate and the chosen StartDate as dependency properties; the slider's
 * value and tooltip are bound in code to StartDate through two converters that read the control's
 * range. Moving StartDate away from MinimumDate marks the model's date range filter as applied,
 * returning to MinimumDate clears it, and disabling the filter resets StartDate to MinimumDate.
 * The slider uses a logarithmic scale so that recent dates take most of its travel, and the
 * tooltip shows the start date as a relative age.
 */
using Braveren.AppFramework.WPF;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Interaction logic for SimpleDateRangeControl.xaml
    /// </summary>
    public partial class SimpleDateRangeControl : UserControl
    {
        #region Dependency properties

        /// <summary>
        /// The default is today minus 1825 days, computed once when the type is initialised, so a
        /// long-running process keeps that first date unless the property is set.
        /// </summary>
        public static readonly DependencyProperty MinimumDateProperty =
            DependencyProperty.Register("MinimumDate",
            typeof(DateTime), typeof(SimpleDateRangeControl),
            new UIPropertyMetadata(DateTime.Today.Subtract(TimeSpan.FromDays(5 * 365))));
        public static readonly DependencyProperty MaximumDateProperty =
            DependencyProperty.Register("MaximumDate",
            typeof(DateTime), typeof(SimpleDateRangeControl),
            new UIPropertyMetadata(DateTime.Today));
        /// <summary>
        /// StartDate has the same default as MinimumDate, so a fresh control starts at the "All"
        /// position; the change callback keeps the model's applied flag in step.
        /// </summary>
        public static readonly DependencyProperty StartDateProperty =
            DependencyProperty.Register("StartDate",
            typeof(DateTime), typeof(SimpleDateRangeControl),
            new UIPropertyMetadata(DateTime.Today.Subtract(TimeSpan.FromDays(5 * 365)), OnStartDateChanged));
        public static readonly DependencyProperty EndDateProperty =
            DependencyProperty.Register("EndDate",
            typeof(DateTime), typeof(SimpleDateRangeControl),
            new UIPropertyMetadata(DateTime.Today));
        public static readonly DependencyProperty IsDateRangeFilterEnabledProperty =
            DependencyProperty.Register("IsDateRangeFilterEnabled",
            typeof(Boolean), typeof(SimpleDateRangeControl),
            new UIPropertyMetadata(false, OnIsDateRangeFilterEnabledChanged));

        public DateTime MinimumDate
        {
            get
            {
                return (DateTime)GetValue(MinimumDateProperty);
            }
            set
            {
                SetValue(MinimumDateProperty, value);
            }
        }

        public DateTime MaximumDate
        {
            get
            {
                return (DateTime)GetValue(MaximumDateProperty);
            }
            set
            {
                SetValue(MaximumDateProperty, value);
            }
        }

        public DateTime StartDate
        {
            get
            {
                return (DateTime)GetValue(StartDateProperty);
            }
            set
            {
                SetValue(StartDateProperty, value);
            }
        }

        public DateTime EndDate
        {
            get
            {
                return (DateTime)GetValue(EndDateProperty);
            }
            set
            {
                SetValue(EndDateProperty, value);
            }
        }

        public Boolean IsDateRangeFilterEnabled
        {
            get
            {
                return (Boolean)GetValue(IsDateRangeFilterEnabledProperty);
            }
            set
            {
                SetValue(IsDateRangeFilterEnabledProperty, value);
            }
        }
        public SimpleDateRangeControl()
        {
            InitializeComponent();

            // Binding (can't use binding in .xaml as DateTimeToSliderValueConverter needs to know the control)
            Binding sliderValueBinding = new Binding("StartDate");
            // The source is the control itself, so the path refers to its StartDate property
            // whatever the DataContext is.
            sliderValueBinding.Source = this;
            sliderValueBinding.Converter = new DateTimeToSliderValueConverter(this);
            m_Slider.SetBinding(BraverenSlider.ValueProperty, sliderValueBinding);

            Binding sliderToolTipBinding = new Binding("StartDate");
            sliderToolTipBinding.Source = this;
            // A second binding on the same property drives the tooltip text, so it updates
            // whenever StartDate changes.
            sliderToolTipBinding.Converter = new DateTimeToShortDateConverter(this);
            m_Slider.SetBinding(BraverenSlider.AutoToolTipContentProperty, sliderToolTipBinding);
        }

        #endregion
        void OnClickAll(object sender, RoutedEventArgs e)
        {
            // Setting StartDate to MinimumDate also clears the model's applied flag through
            // OnStartDateChanged.
            StartDate = MinimumDate;
        }

        void OnClickNewest(object sender, RoutedEventArgs e)
        {
            // Newest selects MaximumDate, which the tooltip shows as today when MaximumDate is
            // today.
            StartDate = MaximumDate;
        }

        public static void OnStartDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SimpleDateRangeControl control = (SimpleDateRangeControl)d;
            // Without a MediaLibraryModel in DataContext the new date is only kept on the control.
            MediaLibraryModel model = control.DataContext as MediaLibraryModel;
            if (model != null)
            {
                if ((DateTime)e.NewValue == control.MinimumDate)
                {
                    // Each flag is written only when it differs, so repeated slider moves do not
                    // set the same value again.
                    if (model.IsDateRangeFilterApplied)
                        model.IsDateRangeFilterApplied = false;
                }
                else
                {
                    if (!model.IsDateRangeFilterApplied)
                        model.IsDateRangeFilterApplied = true;
                }
            }
        }

        public static void OnIsDateRangeFilterEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SimpleDateRangeControl control = (SimpleDateRangeControl)d;
            // Only turning the filter off has an effect; turning it on leaves StartDate where it
            // is.
            if ((Boolean)e.NewValue == false)
            {
                // Resetting StartDate triggers OnStartDateChanged, which clears
                // IsDateRangeFilterApplied on the model.
                if (control.StartDate != control.MinimumDate)
                    control.StartDate = control.MinimumDate;
            }
        }

    }

    /// <summary>
    /// Maps a date to a slider position from 0 to 1 and back, using the range of the control passed
    /// to the constructor.
    /// </summary>
    public class DateTimeToSliderValueConverter : IValueConverter
    {
        #region Constructors
        public DateTimeToSliderValueConverter(SimpleDateRangeControl control)
        {
            m_Control = control;
        }
        #endregion Constructors

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Determine days range
            Double allDays = m_Control.MaximumDate.Subtract(m_Control.MinimumDate).TotalDays;

            // Determine current position
            Double currentDays = ((DateTime)value).Subtract(m_Control.MinimumDate).TotalDays;
            Double currentDaysRatiowise = currentDays / allDays;

            // We wish to widen major results at the beginning of the range, using linear-logarithmic interpolation
            currentDaysRatiowise = (Math.Pow(10, 3 * currentDaysRatiowise) - 1) / (999);  // x * 1000 has the range 1 to 1000, log10 thereof gives 0 to 3.

            // Worked example: a ratio of 0.5 gives (31.62 - 1) / 999, about 0.031, so the older
            // half of the range fills only about 3% of the slider and recent dates get the rest.
            return currentDaysRatiowise;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Value is actually a double value
            Double sliderValue = (Double)value;

            // Apply reverse logarothmic kompensation
            sliderValue = Math.Log10(sliderValue * 999 + 1) / 3;    // reverse the ( x - 1 ) / 999 stuff, then use log10 to kompensate for the antilog we did the other direction

            // A slider value of 0.5 becomes log10(500.5) / 3, about 0.9; with the default
            // five-year range of 1825 days this lands about 1643 days after MinimumDate, roughly
            // half a year before MaximumDate.
            DateTime minimumDate = m_Control.MinimumDate;
            DateTime maximumDate = m_Control.MaximumDate;
            Double allDays = maximumDate.Subtract(minimumDate).TotalDays;
            DateTime newDate = minimumDate.Add(TimeSpan.FromDays(allDays * sliderValue));
            // Clamping keeps the result inside the control's range when the slider value lies
            // outside 0 to 1.
            if (newDate < minimumDate)
                return minimumDate;
            else if (newDate > maximumDate)
                return maximumDate;
            return newDate;
        }

        #endregion IValueConverter Members

        #region MEMBER DATA
        SimpleDateRangeControl m_Control;
        #endregion MEMBER DATA
    }

    /// <summary>
    /// Turns StartDate into the slider's tooltip text, giving an age relative to today instead of a
    /// calendar date.
    /// </summary>
    public class DateTimeToShortDateConverter : IValueConverter
    {
        #region Constructors
        public DateTimeToShortDateConverter(SimpleDateRangeControl control)
        {
            m_Control = control;
        }
        #endregion Constructors

        #region IValueConverter Members

        // This is specifically to present a relative time instead of just the date
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            DateTime dateTime = (DateTime)value;
            // MinimumDate means no date filter, so it is shown as "All".
            if (dateTime == m_Control.MinimumDate)
                return "All";

            TimeSpan ageOfStartDate = DateTime.Today.Subtract(dateTime);
            int days = (int)ageOfStartDate.TotalDays;
            // Thresholds are checked from the largest down: more than 730 days gives years, 64 to
            // 730 days gives months, 11 to 63 days gives weeks, then come today, yesterday or
            // plain days. For example, 800 days gives 2 years, 100 days gives 3 months (100 / 30.5
            // truncated), and 30 days gives 4 weeks.
            if (days > 2 * 365)     // More than two years
                return string.Format(AppFramework.WPF.StringTranslator.GetString("dateRangeLastYearsString"), days / 365);
            else if (days > 2 * 31 + 1)   // More than two months
                return string.Format(AppFramework.WPF.StringTranslator.GetString("dateRangeLastMonthsString"), (int)(days / 30.5));
            else if (days > 10)          // More than 10 days
                return string.Format(AppFramework.WPF.StringTranslator.GetString("dateRangeLastWeeksString"), days / 7);
            else if (days == 0)          // Today
                return AppFramework.WPF.StringTranslator.GetString("dateRangeTodayString");
            else if (days == 1)          // Yesterday
                return AppFramework.WPF.StringTranslator.GetString("dateRangeYesterdayString");
            else
                return string.Format(AppFramework.WPF.StringTranslator.GetString("dateRangeLastDaysString"), days);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion IValueConverter Members

        #region MEMBER DATA
        SimpleDateRangeControl m_Control;
        #endregion MEMBER DATA
    }
}
