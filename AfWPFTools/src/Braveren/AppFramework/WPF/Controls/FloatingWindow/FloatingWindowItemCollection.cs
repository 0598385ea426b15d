using System.Collections.ObjectModel;

namespace Braveren.AppFramework.WPF.Controls.FloatingWindow
{
    /// <summary>
    /// The floating windows of a control, declared as a resource.
    /// </summary>
    public class FloatingWindowItemCollection : Collection<FloatingWindowItem>
    {
    }
}
