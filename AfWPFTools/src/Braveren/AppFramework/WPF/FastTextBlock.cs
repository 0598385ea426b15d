using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// The one-line text element of the item thumbnails' labels: a text block that is not split
    /// into inlines.
    /// </summary>
    public class FastTextBlock : TextBlock
    {
        public FastTextBlock()
        {
            TextTrimming = System.Windows.TextTrimming.CharacterEllipsis;
            TextWrapping = System.Windows.TextWrapping.NoWrap;
        }
    }
}
