using System.Windows.Media;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// One colour picked for a selective colour effect.
    /// </summary>
    public class SelectiveColorItem
    {
        public Color Color { get; set; }
    }
}
