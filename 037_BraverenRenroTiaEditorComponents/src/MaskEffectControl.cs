using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// The mask editor's Effect tab: the settings panel of the mask's effects, showing the editor
    /// model it is given as DataContext.
    /// </summary>
    public class MaskEffectControl : UserControl
    {
        public MaskEffectControl()
        {
            Content = new MaskEffectSettingsPanel();
        }
    }
}
