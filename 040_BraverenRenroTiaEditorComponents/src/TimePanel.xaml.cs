/*
 * Code-behind for a user control that exposes two groups of bindable values, one for a duration
 * and one for a position, each with a frame rate, times, a seek command and visibility settings.
 * Every value is a plain dependency property with a default and no change callback, so the code
 * here runs no logic when they change and never reads them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.Util
{
  /// <summary>
  /// Interaction logic for TimePanel.xaml
  /// </summary>
  public partial class TimePanel : UserControl
  {
    public TimePanel()
    {
      // Builds the control's visual tree from its XAML.
      InitializeComponent();
    }

    #region Duration Properties
    /// <summary>
    /// Duration defaults: visible, frame rate 0.0, no seek command, not editable but enabled, and
    /// both DurMinTime and DurTime at MTime.Zero. The duration group has a minimum but no maximum
    /// property.
    /// </summary>
    static DependencyProperty DurVisibilityProperty = DependencyProperty.Register("DurVisibility", typeof(Visibility), typeof(TimePanel), new PropertyMetadata(Visibility.Visible));
    static DependencyProperty DurFrameRateProperty = DependencyProperty.Register("DurFrameRate", typeof(double), typeof(TimePanel), new PropertyMetadata(0.0));
    static DependencyProperty DurSeekCommandProperty = DependencyProperty.Register("DurSeekCommand", typeof(ICommand), typeof(TimePanel), new PropertyMetadata(null));
    static DependencyProperty DurIsEditableProperty = DependencyProperty.Register("DurIsEditable", typeof(bool), typeof(TimePanel), new PropertyMetadata(false));
    static DependencyProperty DurIsEnabledProperty = DependencyProperty.Register("DurIsEnabled", typeof(bool), typeof(TimePanel), new PropertyMetadata(true));
    static DependencyProperty DurMinTimeProperty = DependencyProperty.Register("DurMinTime", typeof(MTime), typeof(TimePanel), new PropertyMetadata(MTime.Zero));
    static DependencyProperty DurTimeProperty = DependencyProperty.Register("DurTime", typeof(MTime), typeof(TimePanel), new PropertyMetadata(MTime.Zero));


    /// <summary>
    /// The wrappers only call GetValue and SetValue. WPF bindings and styles set the property
    /// directly and skip these accessors, so logic added here would not run for them.
    /// </summary>
    public Visibility DurVisibility
    {
      get { return (Visibility)GetValue(DurVisibilityProperty); }
      set { SetValue(DurVisibilityProperty, value); }
    }
    public double DurFrameRate
    {
      get { return (double)GetValue(DurFrameRateProperty); }
      set { SetValue(DurFrameRateProperty, value); }
    }
    /// <summary>
    /// Starts as null, and this class never invokes it itself.
    /// </summary>
    public ICommand DurSeekCommand
    {
      get { return (ICommand)GetValue(DurSeekCommandProperty); }
      set { SetValue(DurSeekCommandProperty, value); }
    }
    public bool DurIsEditable
    {
      get { return (bool)GetValue(DurIsEditableProperty); }
      set { SetValue(DurIsEditableProperty, value); }
    }
    public bool DurIsEnabled
    {
      get { return (bool)GetValue(DurIsEnabledProperty); }
      set { SetValue(DurIsEnabledProperty, value); }
    }
    /// <summary>
    /// Nothing here keeps DurTime at or above DurMinTime; the two values are stored independently.
    /// </summary>
    public MTime DurMinTime
    {
      get { return (MTime)GetValue(DurMinTimeProperty); }
      set { SetValue(DurMinTimeProperty, value); }
    }
    public MTime DurTime
    {
      get { return (MTime)GetValue(DurTimeProperty); }
      set { SetValue(DurTimeProperty, value); }
    }
    #endregion

    #region Position Properties
    /// <summary>
    /// Position defaults: frame rate 0.0; PosTime, PosMinTime and PosMaxTime all at MTime.Zero; and
    /// both visibilities Visible. PosVisibility and PosTextVisibility are independent values.
    /// </summary>
    static DependencyProperty PosFrameRateProperty = DependencyProperty.Register("PosFrameRate", typeof(double), typeof(TimePanel), new PropertyMetadata(0.0));
    static DependencyProperty PosTimeProperty = DependencyProperty.Register("PosTime", typeof(MTime), typeof(TimePanel), new PropertyMetadata(MTime.Zero));
    static DependencyProperty PosSeekCommandProperty = DependencyProperty.Register("PosSeekCommand", typeof(ICommand), typeof(TimePanel), new PropertyMetadata(null));
    static DependencyProperty PosMinTimeProperty = DependencyProperty.Register("PosMinTime", typeof(MTime), typeof(TimePanel), new PropertyMetadata(MTime.Zero));
    static DependencyProperty PosMaxTimeProperty = DependencyProperty.Register("PosMaxTime", typeof(MTime), typeof(TimePanel), new PropertyMetadata(MTime.Zero));
    static DependencyProperty PosVisibilityProperty = DependencyProperty.Register("PosVisibility", typeof(Visibility), typeof(TimePanel), new PropertyMetadata(Visibility.Visible));
    static DependencyProperty PosTextVisibilityProperty = DependencyProperty.Register("PosTextVisibility", typeof(Visibility), typeof(TimePanel), new PropertyMetadata(Visibility.Visible));

    public Visibility PosVisibility
    {
      get { return (Visibility)GetValue(PosVisibilityProperty); }
      set { SetValue(PosVisibilityProperty, value); }
    }
    public Visibility PosTextVisibility
    {
      get { return (Visibility)GetValue(PosTextVisibilityProperty); }
      set { SetValue(PosTextVisibilityProperty, value); }
    }
    public double PosFrameRate
    {
      get { return (double)GetValue(PosFrameRateProperty); }
      set { SetValue(PosFrameRateProperty, value); }
    }
    public MTime PosTime
    {
      get { return (MTime)GetValue(PosTimeProperty); }
      set { SetValue(PosTimeProperty, value); }
    }
    public ICommand PosSeekCommand
    {
      get { return (ICommand)GetValue(PosSeekCommandProperty); }
      set { SetValue(PosSeekCommandProperty, value); }
    }
    /// <summary>
    /// No coercion ties PosTime to the range from PosMinTime to PosMaxTime, and the minimum and
    /// maximum both start at MTime.Zero.
    /// </summary>
    public MTime PosMinTime
    {
      get { return (MTime)GetValue(PosMinTimeProperty); }
      set { SetValue(PosMinTimeProperty, value); }
    }
    public MTime PosMaxTime
    {
      get { return (MTime)GetValue(PosMaxTimeProperty); }
      set { SetValue(PosMaxTimeProperty, value); }
    }
    #endregion


  }
}
