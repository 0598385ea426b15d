/*
 * Exposes a value property bag as a bindable WPF property on a user control whose layout comes
 * from XAML.
 */
using System.Windows;
using System.Windows.Controls;

using Braveren.AppFramework.WPF;

using Braveren.AppFramework;


namespace Braveren.RenroTia.EditorComponents.ControlPanelComponents
{
  /// <summary>
  /// Interaction logic for InspectorView.xaml
  /// </summary>
  public partial class InspectorViewControl : UserControl
  {
    /// <summary>
    /// Registered under the name PropertyBag so that XAML and bindings can set it; the wrapper
    /// below forwards to GetValue and SetValue.
    /// </summary>
    public static readonly DependencyProperty BagProperty = DependencyProperty.Register("PropertyBag", typeof(ValuePropertyBag), typeof(InspectorViewControl),new UIPropertyMetadata(new ValuePropertyBag()));
    public ValuePropertyBag PropertyBag
    {
      get { return (ValuePropertyBag)GetValue(BagProperty); }
      set { SetValue(BagProperty, value); }
    }

    public InspectorViewControl()
    {
      InitializeComponent();
    }
  }
}
