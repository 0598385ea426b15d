/*
 * Wraps a SyncConflictViewControl, created lazily on first UIElement access, and makes the model
 * its DataContext so the control can reach it.
 */
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.WatchFolderEditor
{
  internal class SyncConflictView : View
  {
    private SyncConflictViewControl _viewControl;
    public override string ViewName { get { return "SyncConflictView"; } }
    public override System.Windows.FrameworkElement UIElement
    {
      get
      {
        if (_viewControl == null)
        {
          _viewControl = new SyncConflictViewControl();
        }

        return _viewControl;
      }
    }

    public override IModel Model
    {
      set
      {
        base.Model = value;
        this.UIElement.DataContext = value;
      }
    }

    public SyncConflictView(IModel model)
    {
      // Going through the Model setter here creates the control and sets its DataContext.
      this.Model = model;
    }
  }
}
