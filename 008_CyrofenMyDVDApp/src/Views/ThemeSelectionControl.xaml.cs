using System.Windows.Controls;

namespace Cyrofen.MyDVDApp.Views
{
    /// <summary>
    /// The MagicDVD page's themes (ThemeSelectionControlViewModel): the menu style and its themes;
    /// the theme picked is applied to the project.
    /// </summary>
    public partial class ThemeSelectionControl : UserControl
    {
        public ThemeSelectionControl()
        {
            InitializeComponent();
        }
    }
}
