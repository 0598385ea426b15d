/*
 * Configures the shared SmartModel for slideshow mode. It registers with TAUManager as
 * "SlideSmartModel" from Initialize until Shutdown, accepts only picture assets, reports the
 * SmartSlide bar tool mode, targets the slideshow generator and supplies its own localized
 * wrong-sources message.
 */
using Braveren.AppFramework.WPF;
using Braveren.LocalizationTools;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;
using System.Windows;
using Braveren.TaltaNia.AssetDb;
using IDbObject = Braveren.TaltaNia.AssetDb.IDbObject;

namespace Braveren.RenroTia.EditorComponents.Smart
{
  public class SlideSmartModel : SmartModel, ISlideSmartModel
  {
    public override void Initialize(MVCInfo info)
    {
      TAUManager.RegisterObject("SlideSmartModel", this);

      base.Initialize(info);
    }

    public override bool Shutdown()
    {
      TAUManager.UnregisterObject("SlideSmartModel");

      return base.Shutdown();
    }

    public override bool GraphicFitWithMode(IDbObject dbObject)
    {
      DbRecord record = dbObject.Record;
      // Video assets are rejected here, unlike in the movie mode.
      return record.AssetType == PictureAssetType;
    }

    public override BarTool.Mode Mode
    {
      get
      {
        return BarTool.Mode.SmartSlide;
      }
    }

    public override void InitTransformerTargetType()
    {
      SetTargetType(SmartGeneratorDefines.SlideshowTarget);
    }

    public override string GetWrongSourcesMessage()
    {
      return LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.SmartSlide.WrongSourcesMessage");
    }
  }
}
