/*
 * Hosts a ColorThemeControl as this view's UI element and makes whatever model is assigned its
 * data context, so the control's bindings read the model's properties.
 */
using System.Windows;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

namespace Desktop.Control_Panel
{
    class ColorThemeView : View
    {
        FrameworkElement    _uiElement;

        public ColorThemeView()
        {
            _uiElement = new ColorThemeControl();
        }


        public override FrameworkElement UIElement
        {
            get { return _uiElement; }
        }

        public override string ViewName
        {
            get { return "Color Theme View";}
        }

        public override IModel Model
        {
            get
            {
                return base.Model;
            }
            set
            {
                base.Model  = value;
                // Assigning the data context here rebinds the control whenever a different model
                // is set.
                _uiElement.DataContext = value;
            }
        }
    }
}
