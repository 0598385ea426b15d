using System.Windows;

namespace Cyrofen.MyDVDApp.Views
{
    /// <summary>
    /// The program settings dialog (SettingWindowViewModel): the 3D render mode.
    /// </summary>
    public partial class SettingWindow : Window
    {
        public SettingWindow()
        {
            InitializeComponent();
        }
    }
}
