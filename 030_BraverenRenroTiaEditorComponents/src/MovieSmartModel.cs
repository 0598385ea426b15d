/*
 * Configures the shared SmartModel for movie mode. For its lifetime it registers itself with
 * TAUManager under a fixed name, which Shutdown removes. It accepts video and picture assets,
 * reports the SmartMovie bar tool mode, targets the movie generator and supplies the localized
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
  public class MovieSmartModel : SmartModel, IMovieSmartModel
  {
    public override void Initialize(MVCInfo info)
    {
      TAUManager.RegisterObject("MovieSmartModel", this);

      base.Initialize(info);
    }

    public override bool Shutdown()
    {
      TAUManager.UnregisterObject("MovieSmartModel");

      return base.Shutdown();
    }

    public override bool GraphicFitWithMode(IDbObject dbObject)
    {
      DbRecord record = dbObject.Record;
      // Both video and picture assets fit here, whereas the slide mode accepts pictures only.
      return record.AssetType == VideoAssetType || record.AssetType == PictureAssetType;
    }

    public override BarTool.Mode Mode
    {
      get
      {
        return BarTool.Mode.SmartMovie;
      }
    }

    public override void InitTransformerTargetType()
    {
      SetTargetType(SmartGeneratorDefines.MovieTarget);
    }

    public override string GetWrongSourcesMessage()
    {
      return LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.SmartMovie.WrongSourcesMessage");
    }
  }
}
