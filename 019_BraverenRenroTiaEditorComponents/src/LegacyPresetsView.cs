/*
 * Wraps a LegacyPresetsControl as a framework view, and sets the view itself, not the model passed
 * in, as the control's DataContext. The model argument is not stored, and model property changes
 * are ignored. Shutdown clears the control's bindings and DataContext before releasing it.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    public class LegacyPresetsView : View
    {
        public override void Shutdown()
        {
            BindingOperations.ClearAllBindings(_UserControl);

            _UserControl.DataContext = null;
            // From here on, UIElement returns null.
            _UserControl = null;

            base.Shutdown();
        }

        LegacyPresetsControl _UserControl;

        public LegacyPresetsView(IModel model)
        {
            _UserControl = new LegacyPresetsControl();

            _UserControl.DataContext = this;
        }

        public override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {

        }

        public string Description
        {
            get { return "Legacy Presets View"; }
        }

        public override string ViewName
        {
            get { return "LegacyPresets"; }
        }

        public override FrameworkElement UIElement
        {
            get
            {
                return _UserControl;
            }
        }

    }
}
