/*
 * A dialog window that hosts an IView's UIElement inside viewBorder, with OK, Cancel and Apply
 * buttons. The constructor picks which buttons show and which is the default. It shows Apply only
 * when the title equals the translated "ControlPanel Title". It also subscribes to property
 * changes on the model and its nested models, and starts a one-second timer that polls
 * JalreVia.SelectedPresetNumberChanges. Apply becomes enabled when a nested model reports unsaved
 * changes or the flag is set. On closing, an OK result applies the changes, and any other result
 * cancels them; the view is then shut down.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.ComponentModel;
using System.Threading;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.ElromexTools
{
    /// <summary>
    /// Interaction logic for ViewDlgWindow.xaml
    /// </summary>
    public partial class ViewDlgWindow : BraverenWindow
    {
        private IView _view;
        private System.Threading.Timer _timer;

        public ViewDlgWindow() : this(null, null, ViewDlgWindowButtons.OkCancel, ViewDlgWindowDefaultButton.Cancel)
        {
        }

        public ViewDlgWindow(
            IView view,
            string windowTitle,
            ViewDlgWindowButtons buttons,
            ViewDlgWindowDefaultButton defaultButton) : this(view, windowTitle, buttons, Size.Empty, defaultButton)
        {

        }

        public ViewDlgWindow(
            IView view,
            string windowTitle,
            ViewDlgWindowButtons buttons,
            Size minSize,
            ViewDlgWindowDefaultButton defaultButton)
        {
            InitializeComponent();

            // Size.Empty is the "no minimum" marker, so the parameterless path leaves the XAML
            // minimums in place.
            if (minSize != Size.Empty)
            {
                base.MinWidth = minSize.Width;
                base.MinHeight = minSize.Height;
            }

            if (view != null)
            {
                this.View = view;
            }

            if (base.Title != null)
            {
                base.Title = windowTitle;
            }

            // Making the main window the owner keeps the dialog above it.
            base.Owner = Application.Current.MainWindow;

            // buttons is a flag set. Example: OkCancel with default Cancel shows both buttons and
            // makes Cancel the default and focused one. A default choice is ignored for a button
            // that is hidden.
            if ((buttons & ViewDlgWindowButtons.Ok) == 0)
            {
                okButton.Visibility = Visibility.Collapsed;
            }
            else if (defaultButton == ViewDlgWindowDefaultButton.Ok)
            {
                okButton.IsDefault = true;
                okButton.Focus();
            }

            if ((buttons & ViewDlgWindowButtons.Cancel) == 0)
            {
                cancelButton.Visibility = Visibility.Collapsed;
            }
            else if (defaultButton == ViewDlgWindowDefaultButton.Cancel)
            {
                cancelButton.IsDefault = true;
                cancelButton.Focus();
            }

            //通过Control Panel菜单来进入control panel窗口
            if (!StringTranslator.GetString("ControlPanel Title").Equals(windowTitle))
            {
                applyButton.Visibility = Visibility.Collapsed;
            }

            // The casts require the model and every nested model to implement
            // INotifyPropertyChanged, or an InvalidCastException is thrown here.
            if (_view != null && _view.Model != null)
            {
                foreach (var item in _view.Model.NestedModels)
                {
                    ((INotifyPropertyChanged)item).PropertyChanged += OnItemControlPanelChanges;
                }

                ((INotifyPropertyChanged)_view.Model).PropertyChanged += new PropertyChangedEventHandler(OnModelPropertyChanged);
            }

            // Apply starts disabled even when it is visible, until a change is reported.
            applyButton.IsEnabled = false;

            // Clearing the flag here keeps a change made before the dialog opened from enabling
            // Apply.
            JalreVia.SelectedPresetNumberChanges = false;
            // A due time of 0 makes the first poll run at once, then every 1000 ms on a
            // thread-pool thread.
            _timer = new Timer(new TimerCallback(Excute), null, 0, 1000);
        }

        /// <summary>
        /// Runs on a timer thread, so the button is changed through the dispatcher. Invoke blocks
        /// until the change is done, and the flag is then cleared so that each set enables Apply
        /// once.
        /// </summary>
        private void Excute(object o)
        {
            if (JalreVia.SelectedPresetNumberChanges)
            {
                Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new System.Windows.Threading.DispatcherOperationCallback(delegate
                    {
                        applyButton.IsEnabled = true;
                        return null;
                    }), null);
                JalreVia.SelectedPresetNumberChanges = false;
            }
        }
        /// <summary>
        /// These handlers only ever enable Apply. Only OnApply disables it again.
        /// </summary>
        private void OnItemControlPanelChanges(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "HasUnsavedChanges" || e.PropertyName == "HasPanelUnsavedChanges")
            {
                applyButton.IsEnabled = true;
            }
        }


        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The model can close the dialog by raising a change notification for "CloseWindow".
            if (e.PropertyName == "CloseWindow")
            {
                Close();
            }
        }
        public IView View
        {
            get
            {
                return _view;
            }
            set
            {
                _view = value;

                if (value == null)
                {
                    viewBorder.Child = null;
                }
                else
                {
                    // The view's UIElement must be a WPF UIElement for this cast to succeed.
                    viewBorder.Child = (UIElement)_view.UIElement;
                }
            }
        }

        private void OnOk(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window, and OnClosing then applies the changes.
            DialogResult = true;
        }

        private void OnApply(object sender, RoutedEventArgs e)
        {
            // The view itself is preferred as the apply target, with its model as the fallback.
            IApplyCancel ac = _view as IApplyCancel;

            if (ac == null && _view != null)
            {
                ac = _view.Model as IApplyCancel;
            }

            if (ac != null)
            {
                ac.ApplyChanges();
            }
            // ApplyChanges' result is not checked here, so Apply is disabled even if applying
            // fails.
            applyButton.IsEnabled = false;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (_timer != null)
            {
                // Stops the preset-flag polling before the view is shut down.
                _timer.Dispose();
            }
            IApplyCancel ac = _view as IApplyCancel;
            if (ac == null && _view != null)
            {
                ac = _view.Model as IApplyCancel;
            }

            if (ac != null)
            {
                // DialogResult is true only after OK. Closing with Cancel or the window frame
                // leaves it false or null, which leads to CancelChanges.
                if (DialogResult == true)
                {
                    if (!ac.ApplyChanges())
                    {
                        // A failed apply keeps the window open and skips the view shutdown.
                        e.Cancel = true;
                        return;
                    }
                }
                else
                {
                    ac.CancelChanges();
                }
            }

            if (_view != null)
            {
                _view.Shutdown();
            }
        }
    }
}
