using System.Windows.Data;
using Braveren.RenroTia.EditorComponents.Util;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// The thumbnail of a clip item: a thumbnail-cache image whose source is the ImgSource of the
    /// item it shows (its DataContext), loaded at the size it is shown at.
    /// </summary>
    public class ClipThumbnail : DelayLoadedMrThumbnail
    {
        public ClipThumbnail()
        {
            SetBinding(SourceObjectProperty, new Binding("ImgSource"));
        }
    }
}
