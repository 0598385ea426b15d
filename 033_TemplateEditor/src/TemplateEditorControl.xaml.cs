/*
 * Code-behind for the template editor's user control, which TemplateEditorView creates and sets
 * itself as the DataContext of. It exposes a View dependency property and raises its own
 * PropertyChanged event. It also turns Home and End key presses in the viewer into model commands.
 */
using System.Windows;
using System.Windows.Controls;
using Braveren.RenroTia.Api;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.ElromexTools;
using System.ComponentModel;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using System.Windows.Input;

namespace TemplateEditor
{
    /// <summary>
    /// Interaction logic for TemplateEditorControl.xaml
    /// </summary>
    public partial class TemplateEditorControl : UserControl
    {
        public static readonly DependencyProperty ViewProperty = DependencyProperty.Register("View", typeof(IView), typeof(TemplateEditorControl));

        public IView View
        {
            get { return (IView)GetValue(ViewProperty); }
            set { SetValue(ViewProperty, value); }
        }

        public TemplateEditorControl()
        {
            InitializeComponent();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when a handler is attached, so calling it with no listeners
        /// does nothing.
        /// </summary>
        private void OnPropertyChanged(string PropName)
        {
            if (PropertyChanged != null)
            { PropertyChanged(this, new PropertyChangedEventArgs(PropName)); }
        }


        public void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        public void Shutdown()
        {
        }

        /// <summary>
        /// Raises a TimelineView change once the control has loaded, so that listeners of this
        /// control's PropertyChanged re-read that property.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            OnPropertyChanged("TimelineView");
        }

        /// <summary>
        /// Only Home and End are intercepted; all other keys pass through unchanged.
        /// </summary>
        private void OnViewerPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.End || e.Key == Key.Home)
            {
                // Marking the event handled stops the default Home/End handling from also running.
                // The key goes to CommandRegistry instead, with "-2" as the argument for Home and
                // "2" for End.
                e.Handled = true;
                CommandRegistry.FireModelCommandFromKeys(this, e.Key, ModifierKeys.None, e.Key == Key.Home ? "-2" : "2");
            }
        }

    }
}
