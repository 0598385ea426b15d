/*
 * Hosts the authoring-mode panel for the control panel. AuthoringModeViewFactory ranks this view
 * as an exact match only for AuthoringModeModel instances, and the view passes the model to an
 * AuthoringModeControl as its DataContext. The control's click handler flips the model's
 * EnabledAuthoringMode flag and then relabels its button from translated strings. When the control
 * loads, it disables the button and sets the tooltip-visibility flag if the desktop's current
 * editor is a DVD or export editor.
 */
using System.Windows;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace Desktop.Control_Panel
{
    class AuthoringModeView : View
    {
        private FrameworkElement _uiElement;

        public AuthoringModeView()
        {
            // The control is built once here, and UIElement returns this same instance on every
            // call.
            _uiElement = new AuthoringModeControl();

        }

        public override FrameworkElement UIElement
        {
            get
            {
                return _uiElement;
            }
        }

        public override string ViewName
        {
            get
            {
                return "Enabled Authoring Mode View";
            }
        }

        /// <summary>
        /// Gets or sets the model associated with this view.
        /// </summary>
        public override IModel Model
        {
            get
            {
                return base.Model;
            }

            set
            {
                base.Model = value;
                // The control's handlers cast DataContext to AuthoringModeModel, so if a model of
                // any other type is assigned here, clicking and relabelling do nothing.
                this._uiElement.DataContext = value;
            }
        }
    }

    class AuthoringModeViewFactory : IViewFactory
    {
        public IView Create(IModel model, MvViewHint hint)
        {
            return new AuthoringModeView();
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            // IsAssignableFrom also accepts subclasses of AuthoringModeModel; every other model
            // type is refused.
            if (!typeof(AuthoringModeModel).IsAssignableFrom(model.GetType()))
                return MvRanking.eUnsupported;

            return MvRanking.eExact;
        }
    }

    public partial class AuthoringModeControl : System.Windows.Controls.UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        private string _enableToolTip;
        private bool _isEnableToolTipVisible = false;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propName));
        }

        public AuthoringModeControl()
        {
            InitializeComponent();
        }

        private void EnableClicked(object sender, RoutedEventArgs e)
        {
            AuthoringModeModel panelModel = this.DataContext as AuthoringModeModel;
            if (panelModel != null)
            {
                // The model's setter raises HasPanelUnsavedChanges on a real change. The button
                // text is not derived from the model, so it must be refreshed by hand right after
                // the toggle.
                panelModel.EnabledAuthoringMode = !panelModel.EnabledAuthoringMode;
                UpdateEnableButtonContent();
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            IDesktop desktop = PublicInterface.Get<IDesktop>();

            // Either editor type being current locks the toggle, and the tooltip-visibility flag
            // is set to true; any other editor, including none, unlocks it.
            if ((desktop.CurrentEditor is IDVDEditorModel) || (desktop.CurrentEditor is IExportEditorModel))
            {
                EnableButton.IsEnabled = false;
                IsEnableToolTipVisible = true;
            }
            else
            {
                EnableButton.IsEnabled = true;
                IsEnableToolTipVisible = false;
            }

            // If DataContext has not been set by load time, UpdateEnableButtonContent returns
            // early and the button keeps whatever content it already had.
            UpdateEnableButtonContent();
        }

        private void UpdateEnableButtonContent()
        {
            AuthoringModeModel panelModel = this.DataContext as AuthoringModeModel;

            if (panelModel == null)
            {
                return;
            }

            // When the mode is on, the button offers to disable it, and when off, to enable it,
            // with a matching tooltip for each.
            if (panelModel.EnabledAuthoringMode)
            {
                EnableButton.Content = StringTranslator.GetString("Braveren.RenroTia.EditorComponents.WatchFolderEditor.Watchfolders.Disable");
                EnableToolTip = StringTranslator.GetString("Braveren.RenroTia.EditorComponents.WatchFolderEditor.Watchfolders.DisableToolTip");
            }
            else
            {
                EnableButton.Content = StringTranslator.GetString("Braveren.RenroTia.EditorComponents.WatchFolderEditor.Watchfolders.Enable");
                EnableToolTip = StringTranslator.GetString("Braveren.RenroTia.EditorComponents.WatchFolderEditor.Watchfolders.EnableToolTip");
            }
        }

        public string EnableToolTip
        {
            get
            {
                return _enableToolTip;
            }
            set
            {
                // Notification fires only on an actual change, so reassigning the same text leaves
                // bindings untouched.
                if (_enableToolTip != value)
                {
                    _enableToolTip = value;
                    OnPropertyChanged("EnableToolTip");
                }
            }
        }

        public bool IsEnableToolTipVisible
        {
            get
            {
                return _isEnableToolTipVisible;
            }
            set
            {
                // As with EnableToolTip, assigning the current value raises no PropertyChanged.
                if (_isEnableToolTipVisible != value)
                {
                    _isEnableToolTipVisible = value;
                    OnPropertyChanged("IsEnableToolTipVisible");
                }
            }
        }
    }
}
