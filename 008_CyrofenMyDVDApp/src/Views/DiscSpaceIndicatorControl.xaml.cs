using System.Windows.Controls;

namespace Cyrofen.MyDVDApp.Views
{
    /// <summary>
    /// The disc space indicator (DiscSpaceIndicatorControlViewModel): the disc size chosen and the
    /// project's share of it.
    /// </summary>
    public partial class DiscSpaceIndicatorControl : UserControl
    {
        public DiscSpaceIndicatorControl()
        {
            InitializeComponent();
        }
    }
}
