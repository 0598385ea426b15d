using System.Windows;

namespace PSWatcher
{
    /// <summary>
    /// The startup window of App.xaml: the watcher runs without a visible window.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
