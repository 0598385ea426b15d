using System.ComponentModel;
using System.Windows;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.Export.Settings.ExportFormat;

namespace Braveren.RenroTia.EditorComponents.Export.Settings.PresetFormat
{
    /// <summary>
    /// PresetFormatView
    /// </summary>
    public class PresetFormatView : View, IViewEnableState
    {
        /// <summary>
        /// ViewId
        /// </summary>
        public const string ViewId = "PresetFormatView";
        /// <summary>
        /// _isViewEnabled
        /// </summary>
        private bool _isViewEnabled = true;
        /// <summary>
        /// _userControl
        /// </summary>
        private PresetFormatControl _userControl;
        /// <summary>
        /// Contructor
        /// </summary>
        public PresetFormatView()
        {
            _userControl = new PresetFormatControl();
        }

        /// <summary>
        /// To track visibility of Container
        /// </summary>
        public FrameworkElement AdvanceSettings { get; set; }
        /// <summary>
        /// Property to determine the enable/disable state of the view
        /// </summary>
        public bool IsViewEnabled
        {
            get
            {
                return _isViewEnabled;
            }
            set
            {
                if (value != _isViewEnabled)
                {
                    _isViewEnabled = value;
                    OnPropertyChanged("IsViewEnabled");
                }
            }
        }
        /// <summary>
        /// Property to hold the Export module
        /// </summary>
        public PresetFormatModel PresetFormatModel => Model as PresetFormatModel;

        /// <summary>
        /// Property of view which return this view name
        /// </summary>
        public override string ViewName => ViewId;

        /// <summary>
        /// Override the UIElement property.
        /// </summary>
        public override FrameworkElement UIElement => _userControl;

        /// <summary>
        /// Initialize called by Libero framework
        /// </summary>
        /// <param name="info">Contextual information for the view</param>
        public override void Initialize(MVCInfo info)
        {
            // Subscribed here and removed in Shutdown; every Initialize needs a matching Shutdown
            // or the model keeps this view alive.
            PresetFormatModel.PropertyChanged += OnPresetFormatModelPropertyChanged;
            _userControl.DataContext = this;
            // The details view and the advanced format view must already exist when this runs; a
            // missing one gives null and the next dereference throws.
            var _presetFormatView = FindParentView(typeof(ExportView))
                .FindView("AdvancedExportFormatDetailsView", false);
            _userControl.PresetDetails.Content = _presetFormatView.UIElement;
            var formatSettingsview = FindRootView().FindView("AdvancedExportFormatView", true) as ExportFormatView;
            // Takes a shared resource from the format view and sets its DataContext, so both views
            // point at the same element instance.
            AdvanceSettings = formatSettingsview.UIElement.FindResource("preprocessingAnd3DSetGrid") as FrameworkElement;
            AdvanceSettings.DataContext = formatSettingsview;
            _userControl.descriptionGrid.DataContext = _presetFormatView;
            // Runs once here for the current bag; later bag changes arrive only through the
            // PropertyChanged handler.
            UpdateSettingsView();
            // Base initialization runs last, after the control content and data contexts are set.
            base.Initialize(info);
        }

        /// <summary>
        /// To remove binding during close/Shutdown
        /// </summary>
        /// <remarks>
        /// To remove the binding as changing queue is creating a memory leak
        /// </remarks>
        public override void Shutdown()
        {
            // Must mirror the subscription in Initialize exactly.
            PresetFormatModel.PropertyChanged -= OnPresetFormatModelPropertyChanged;
            base.Shutdown();
        }

        /// <summary>
        /// CreateChildViews
        /// </summary>
        public override void CreateChildViews()
        {
            base.CreateChildViews();
        }

        /// <summary>
        /// Update Settings view
        /// </summary>
        private void UpdateSettingsView()
        {
            // A null bag still hides the inspector below; PropertyBag itself must be non-null or
            // this throws.
            _userControl.settingsView.Bag = PresetFormatModel.PropertyBag.TheBag;
            var visble = PresetFormatModel.PropertyBag.TheBag != null;
            // Exactly one of the two areas is visible: with a bag the inspector grid shows,
            // without one the preset details show.
            _userControl.PresetDetails.Visibility = visble ? Visibility.Collapsed : Visibility.Visible;
            _userControl.settingviewgrid.Visibility = visble ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Property changed event handler for Export Model
        /// </summary>
        /// <param name="sender">object that raised the event</param>
        /// <param name="e">PropertyChanged event args</param>
        private void OnPresetFormatModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change to PropertyBag redraws; other model property changes are ignored.
            if (e.PropertyName == "PropertyBag")
                UpdateSettingsView();
        }
    }
}
