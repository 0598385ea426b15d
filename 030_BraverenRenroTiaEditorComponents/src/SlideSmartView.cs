/*
 * Slide-mode view that names itself "SlideSmartView" and exposes its model as SlideSmartModel,
 * which is null for any other model type; Initialize and Shutdown only defer to SmartView.
 */
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.Smart
{
  public class SlideSmartView : SmartView
  {
    public override string ViewName
    {
      get
      {
        return "SlideSmartView";
      }
    }

    public SlideSmartModel SlideSmartModel
    {
      get
      {
        return Model as SlideSmartModel;
      }
    }

    public override void Initialize(MVCInfo info)
    {
      base.Initialize(info);
    }

    public override void Shutdown()
    {
      base.Shutdown();
    }
  }
}
