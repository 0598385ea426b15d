using Braveren.AppFramework.WPF;
using System.Windows;
using System.ComponentModel;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;
using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.EditorComponents.Util;

namespace Braveren.RenroTia.EditorComponents.Smart.Controls
{
    /// <summary>
    /// This wraps SmartTransportControlRuler as a framework view; PreviewWindow assigns the
    /// transport model to it and calls Initialize after construction.
    /// </summary>
    public class SmartTransportRulerView : View, Braveren.AppFramework.IPublicInterface
    {
        private SmartTransportControlRuler                      _userControl;
        private IProjectSettingsInspectorControlPanelModel      _projectSettings;

        /// <summary>
        /// Gets a brief description of the type of view this is.
        /// </summary>
        public string Description => "Smart Transport Ruler";

        /// <summary>
        /// Gets the name of the view.
        /// </summary>
        /// <value>The name of the view.</value>
        public override string ViewName => "Smart Transport Ruler";

        /// <summary>
        /// When overridden in a derived class, gets the user interface (UI) element.
        /// </summary>
        /// <value></value>
        public override FrameworkElement UIElement => _userControl;
        
        /// <summary>
        /// Shuts down this instance.
        /// </summary>
        public override void Shutdown()
        {
            // Clearing the DataContext releases the bindings back to this view, so the control no
            // longer updates from this view after shutdown.
            _userControl.DataContext = null;
        }

        #region IProjectSettings
        /// <summary>
        /// Gets the project settings.
        /// </summary>
        /// <value>The project settings.</value>
        public IProjectSettingsInspectorControlPanelModel ProjectSettings => _projectSettings; 
        #endregion

        public SmartTransportRulerView()
        {
            // Looked up once when the view is built; a settings model registered later is not
            // picked up.
            _projectSettings = Braveren.AppFramework.PublicInterface.Get<IProjectSettingsInspectorControlPanelModel>();
            _userControl = new SmartTransportControlRuler();
            // The control binds to this view itself, for example to ProjectSettings, rather than
            // to the transport model.
            _userControl.DataContext = this;
        }
    }
}
