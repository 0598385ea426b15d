/*
 * Hosts the editor content while full screen and reports when the user leaves. Its IsFullScreen
 * value is pushed into the data context, so pressing Escape writes false back to the same
 * IsFullScreen source that InlayEditorControl reads.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Braveren.RenroTia.Editors.InlayEditor {
    /// <summary>
    /// Interaction logic for FullScreenWindow.xaml
    /// </summary>
    public partial class FullScreenWindow : Window {
        public FullScreenWindow() {
            this.InitializeComponent();
            Binding b = new Binding("IsFullScreen");
            // OneWayToSource means the window never reads the source. When a DataContext arrives,
            // the default true is written to it, and each later change, such as the one made on
            // Escape, is written in the same way.
            b.Mode = BindingMode.OneWayToSource;
            this.SetBinding(FullScreenWindow.IsFullScreenProperty, b);
        }

        private void FullScreenWin_KeyDown(object sender, KeyEventArgs e) {
            if(e.Key == Key.Escape) {
                IsFullScreen = false;
            }
        }

        /// <summary>
        /// The default of true matches the window's purpose: it exists only while full screen is
        /// on.
        /// </summary>
        public static readonly DependencyProperty IsFullScreenProperty = DependencyProperty.Register("IsFullScreen", typeof(bool), typeof(FullScreenWindow), new UIPropertyMetadata(true));
        public bool IsFullScreen {
            get { return (bool)GetValue(IsFullScreenProperty); }
            set { SetValue(IsFullScreenProperty, value); }
        }
    }
}
