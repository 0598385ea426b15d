/*
 * Creates the metadata control and binds it to the view's model, so the control's bindings reach
 * model members directly rather than the view's.
 */
using System.Windows;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.Export.Settings.Metadata
{
  public class MetadataView : View
  {
    public const string ViewId = "MetadataView";
    private MetadataControl _userControl;
    private MetadataModel _metadataModel;

    public MetadataView()
    {
      _userControl = new MetadataControl();
    }

    public override string ViewName
    {
      get { return ViewId; }
    }

    public override FrameworkElement UIElement
    {
      get { return _userControl; }
    }

    public override void Initialize(MVCInfo info)
    {
      // DataContext is set before base initialization runs.
      _userControl.DataContext = Model;
      base.Initialize(info);
    }

    public override void CreateChildViews()
    {
      base.CreateChildViews();
    }
  }
}
