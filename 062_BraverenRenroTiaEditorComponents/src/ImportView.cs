/*
 * Builds the import screen in code as a DockPanel whose bindings resolve against whatever model is
 * set as its data context. When the model is an ImportModel with a task manager, the view listens
 * to that task manager's state changes and to the import manager's finish notice. Both arrive off
 * the UI thread and are queued onto the panel's dispatcher. The Model setter detaches from the old
 * model before attaching to the new one, and Shutdown clears the model so the handlers are
 * removed. The hosting window is looked up on Loaded and handed to the model's hook.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api.Import;
using Braveren.RenroTia.Api.Import.DeviceManagement;

namespace Braveren.RenroTia.EditorComponents.Import
{
    /// <summary>
    /// The import screen's view: the devices on the left, the current device's items (a folder's
    /// files, a disc's titles) in the middle with the files the last import left out below them,
    /// the import settings' target folders and action on the right, and one button under it all
    /// that starts or stops the task manager's task. The finish window follows the import
    /// manager's notice. SetCurrentImport switches its model to that import.
    /// </summary>
    public class ImportView : View
    {
        /// <summary>
        /// _items stays in a field because the action button reads its current selection when an
        /// import starts.
        /// </summary>
        private DockPanel _uiElement = new DockPanel();
        private ListBox _items = new ListBox();
        private Button _action = new Button();
        private ImportModel _importModel;

        public ImportView()
        {
            _action.Margin = new Thickness(4);
            _action.Click += OnActionClick;
            // DockPanel lays out children in the order they are added. The button comes first so
            // it spans the whole bottom edge, and the last child, the middle panel, fills whatever
            // space remains.
            DockPanel.SetDock(_action, Dock.Bottom);
            _uiElement.Children.Add(_action);

            ListBox devices = new ListBox();
            devices.MinWidth = 160;
            devices.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Devices"));
            // Two-way, so picking a device in the list writes the model's CurrentDevice, and a
            // device set by the model shows as selected.
            devices.SetBinding(Selector.SelectedItemProperty, new Binding("CurrentDevice") { Mode = BindingMode.TwoWay });
            DockPanel.SetDock(devices, Dock.Left);
            _uiElement.Children.Add(devices);

            StackPanel settings = new StackPanel();
            settings.MinWidth = 200;
            AddField(settings, "Video", "Settings.VideoFolder");
            AddField(settings, "Audio", "Settings.AudioFolder");
            AddField(settings, "Pictures", "Settings.PictureFolder");
            AddField(settings, "Projects", "Settings.ProjectFolder");
            ComboBox action = new ComboBox();
            // The combo offers only these two actions; choosing one writes it back to the
            // settings' ItemAction.
            action.ItemsSource = new ItemActions[] { ItemActions.COPY, ItemActions.Import };
            action.SetBinding(Selector.SelectedItemProperty, new Binding("Settings.ItemAction") { Mode = BindingMode.TwoWay });
            settings.Children.Add(action);
            DockPanel.SetDock(settings, Dock.Right);
            _uiElement.Children.Add(settings);

            DockPanel middle = new DockPanel();
            TextBox folder = new TextBox();
            // A TextBox text binding writes back when the box loses focus, not on every keystroke.
            folder.SetBinding(TextBox.TextProperty, new Binding("CurrentFolder") { Mode = BindingMode.TwoWay });
            DockPanel.SetDock(folder, Dock.Top);
            middle.Children.Add(folder);
            ListBox unimported = new ListBox();
            unimported.MaxHeight = 100;
            unimported.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("UnimportedFiles"));
            DockPanel.SetDock(unimported, Dock.Bottom);
            middle.Children.Add(unimported);
            // Extended selection lets several items be picked; the whole selection goes to Start
            // when the button is clicked.
            _items.SelectionMode = SelectionMode.Extended;
            _items.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("CurrentItems"));
            middle.Children.Add(_items);
            _uiElement.Children.Add(middle);

            // The window is looked up only on Loaded, because before the panel sits in a window's
            // tree there is no window to find.
            _uiElement.Loaded += OnLoaded;
        }

        public override FrameworkElement UIElement => _uiElement;

        public override string ViewName => "Import view";

        /// <summary>
        /// Set when the screen is shown inside the program's editor frame.
        /// </summary>
        public bool ElromexUIMode { get; set; }

        /// <summary>
        /// Replaces the model. Handlers on the old model's managers are removed first, so the old
        /// managers no longer call into this view. Setting null, as Shutdown does, only detaches
        /// and empties the button. A model that is not an ImportModel is still bound as data
        /// context, but no handlers are attached and the button gets no text.
        /// </summary>
        public override IModel Model
        {
            set
            {
                // This guard matches the subscribe condition below, so handlers are removed only
                // where they were added.
                if (_importModel != null && _importModel.TaskManager != null)
                {
                    _importModel.TaskManager.StateChanged -= OnTaskStateChanged;
                    _importModel.ImportManager.NotifyImportFinish -= OnNotifyImportFinish;
                }
                base.Model = value;
                // All bindings built in the constructor resolve against this data context, so they
                // switch to the new model here.
                _uiElement.DataContext = value;
                _importModel = value as ImportModel;
                if (_importModel != null && _importModel.TaskManager != null)
                {
                    _importModel.TaskManager.StateChanged += OnTaskStateChanged;
                    _importModel.ImportManager.NotifyImportFinish += OnNotifyImportFinish;
                }
                // Refreshes the button for the new model; with no task manager, its content and
                // tooltip become null.
                UpdateAction();
            }
        }

        public void SetCurrentImport(ImportMode mode)
        {
            // Reads the base Model; when it is not an IImportModel, the mode is left unchanged.
            IImportModel model = Model as IImportModel;
            if (model != null)
            {
                model.ActiveMode = mode;
            }
        }

        public override void Shutdown()
        {
            // The model is cleared before the base shutdown so the managers' events are detached
            // and can no longer reach this view.
            Model = null;
            base.Shutdown();
        }

        /// <summary>
        /// Adds a caption above a text box bound two-way to path, which is resolved against the
        /// panel's data context.
        /// </summary>
        private static void AddField(Panel panel, string label, string path)
        {
            panel.Children.Add(new TextBlock { Text = label });
            TextBox box = new TextBox();
            box.SetBinding(TextBox.TextProperty, new Binding(path) { Mode = BindingMode.TwoWay });
            panel.Children.Add(box);
        }

        /// <summary>
        /// The device detectors hear of devices coming and going through the window's messages.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Window window = Window.GetWindow(_uiElement);
            // The hook is given the window only when a window, a model and a hook all exist. A
            // model set after Loaded has fired does not get it.
            if (window != null && _importModel != null && _importModel.Hook != null)
            {
                _importModel.Hook.InitializeHwndSource(window);
            }
        }

        private void OnActionClick(object sender, RoutedEventArgs e)
        {
            if (_importModel == null)
            {
                return;
            }
            // One button toggles the task: while it runs, a click stops it; otherwise the click
            // starts an import of the selected items.
            if (_importModel.TaskManager.IsRunning)
            {
                _importModel.Stop();
            }
            else
            {
                _importModel.Start(_items.SelectedItems);
            }
        }

        /// <summary>
        /// The managers change state on their own threads.
        /// </summary>
        private void OnTaskStateChanged(object sender, EventArgs e)
        {
            // BeginInvoke queues the refresh on the UI thread and returns at once, so the
            // manager's thread is not held up.
            _uiElement.Dispatcher.BeginInvoke(new Action(UpdateAction));
        }

        private void UpdateAction()
        {
            // Text and tooltip both come from the task manager, so they follow its running state
            // after each change.
            _action.Content = _importModel != null && _importModel.TaskManager != null ? _importModel.TaskManager.ActionText : null;
            _action.ToolTip = _importModel != null && _importModel.TaskManager != null ? _importModel.TaskManager.GetActionTooltipText() : null;
        }

        private void OnNotifyImportFinish(ItemActions action, bool isImportCompleted)
        {
            // The action argument is not used; only whether the import completed is passed to the
            // finish window, which is run on the UI thread.
            _uiElement.Dispatcher.BeginInvoke(new Action(delegate { ImportFinishWindow.Run(isImportCompleted); }));
        }
    }
}
