/*
 * Wraps a StartupSettingControl for the startup-page panel, handing it whatever model the
 * framework assigns as its DataContext.
 */
using System.Windows;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace Desktop.Control_Panel
{
    class StartupPageSettingView : View
    {
        private FrameworkElement _uiElement;

        public StartupPageSettingView()
        {
            _uiElement = new StartupSettingControl();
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
                return "Startup Page Setting View";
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
                // The control keeps no other reference to the model, so its bindings see a new
                // model only through this assignment.
                this._uiElement.DataContext = value;
            }
        }        
    }
}
