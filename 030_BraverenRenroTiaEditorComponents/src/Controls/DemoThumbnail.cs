/*
 * Passes a source to the inherited image creation only when it implements IImageSource; for any
 * other source object it returns null, so no image is created.
 */
using System.Windows;
using System.Windows.Media;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.Smart.Controls
{
  public class DemoThumbnail : Braveren.RenroTia.EditorComponents.Util.DelayLoadedMrThumbnail
  {
    protected override ImageSource CreateImageSource(object imgSrc, DelayImageLoadOptions loadOptions, ImageSource delayLoadDefault)
    {
      if (imgSrc is Braveren.TaltaNia.IImageSource)
      {
        return base.CreateImageSource(imgSrc,loadOptions, delayLoadDefault);
      }
      return null;
    }
  }
}
