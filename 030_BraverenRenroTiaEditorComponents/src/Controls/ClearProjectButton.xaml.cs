namespace Braveren.RenroTia.EditorComponents.Smart.Controls
{
    /// <summary>
    /// The smart editor's button that clears the project; a tab stop of the editor's focus zones
    /// like VideoSettingsButton.
    /// </summary>
    public partial class ClearProjectButton : TabSelectionControl
    {
        public ClearProjectButton()
        {
            InitializeComponent();
        }
    }
}
