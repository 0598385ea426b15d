using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.Util
{
    #region PlaybackSwitcherControl
    /// <summary>
    /// Interaction logic for PlaybackSwitcherControl.xaml - the code hosting the playback mode switcher
    /// </summary>
    public partial class PlaybackSwitcherControl : UserControl
    {
        /// <summary>
        /// Markup holds just an empty ComboBox named ModeSwitcherComboBox.
        /// </summary>
        public PlaybackSwitcherControl()
        {
            InitializeComponent();
        }
    }
    #endregion
}
