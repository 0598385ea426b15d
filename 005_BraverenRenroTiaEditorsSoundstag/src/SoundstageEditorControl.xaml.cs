/*
 * Code-behind for the soundstage editor's user control. It binds the time control to the model's
 * Duration and sends Space presses and double-clicks to the model's preview playback. On Loaded it
 * climbs the logical parent chain to the enclosing Window and adds a window-level Space binding
 * for TogglePreviewCommand. Unloaded removes that binding and attaches the Loaded handler again.
 * Every handler expects the DataContext to be a SoundstageEditorModel and does nothing otherwise.
 */
using Braveren.RenroTia.EditorComponents.Util;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;


namespace Braveren.RenroTia.Editors.SoundstageEditor
{
    /// <summary>
    /// Interaction logic for SoundstageEditorControl.xaml
    /// </summary>
    public partial class SoundstageEditorControl : UserControl
    {
        public SoundstageEditorControl()
        {
            InitializeComponent();
            // The time control shows the song's length and sets it.
            timeControl.SetBinding(TimeControl.TimeProperty, new Binding("Duration") { Mode = BindingMode.TwoWay });
            Loaded += new RoutedEventHandler(SoundstageEditorControl_Loaded);
            Unloaded += new RoutedEventHandler(SoundstageEditorControl_Unloaded);
        }

        private Window _bindingWindow;
        private KeyBinding _spaceBinding;

        private void SoundstageEditorControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs only once until Unloaded removes the binding; later Loaded events, such as after reparenting, would otherwise add
            // duplicate Space bindings to the window.
            this.Loaded -= new RoutedEventHandler(SoundstageEditorControl_Loaded);

            // The search starts at this control's parent and checks each element's own Parent for
            // a Window, following logical parents only; if none is found, no binding is added.
            FrameworkElement current = Parent as FrameworkElement;
            Window window = null;
            while (current != null)
            {
                window = current.Parent as Window;
                if (window != null)
                    break;
                else
                    current = current.Parent as FrameworkElement;
            }
            if (window != null)
            {
                SoundstageEditorModel model = DataContext as SoundstageEditorModel;
                // With no model, the handler returns without a binding. It has already detached
                // itself, and Unloaded only re-attaches it after removing a binding, so a later
                // Loaded does not retry.
                if (model == null)
                    return;
                _spaceBinding = new KeyBinding(model.TogglePreviewCommand, new KeyGesture(Key.Space, ModifierKeys.None));
                // The window and binding are kept so that Unloaded can remove exactly this binding
                // instance from exactly this window.
                _bindingWindow = window;
                window.InputBindings.Add(_spaceBinding);
            }
        }

        private void SoundstageEditorControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_bindingWindow != null && _spaceBinding != null)
            {
                _bindingWindow.InputBindings.Remove(_spaceBinding);
                _bindingWindow = null;
                _spaceBinding = null;
                // Re-attaching lets the next Loaded find the window again and add a fresh binding.
                this.Loaded += new RoutedEventHandler(SoundstageEditorControl_Loaded);
            }
        }

        /// <summary>
        /// A left double-click on the border starts playback through PlayPreview rather than
        /// toggling it.
        /// </summary>
        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                SoundstageEditorModel model = DataContext as SoundstageEditorModel;
                if (model == null)
                    return;
                model.PlayPreview();
            }
        }

        /// <summary>
        /// Space with no modifiers toggles the preview here. Every Space press, with or without
        /// modifiers, is marked handled, so the list box does not act on it and the press is not
        /// handled again further along the route.
        /// </summary>
        private void ListBoxPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                {
                    SoundstageEditorModel model = DataContext as SoundstageEditorModel;
                    if (model == null)
                        return;
                    model.TogglePreviewCommand.Execute(null);
                }
                e.Handled = true;
            }
        }
    }
}
