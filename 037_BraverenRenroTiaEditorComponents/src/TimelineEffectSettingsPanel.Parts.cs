using System.Windows.Controls;
using System.Windows.Data;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// The panel's parts, made in code: pages of other assemblies put their own named elements
    /// into the panel, which a panel defined in XAML (with a name scope of its own) does not allow.
    /// </summary>
    public partial class TimelineEffectSettingsPanel
    {
        internal SettingsExpandersList Inspector;

        private void InitializeComponent()
        {
            Inspector = new SettingsExpandersList();
            Inspector.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("RegisterContainers") { Source = this });
            Content = Inspector;
        }
    }
}
