/*
 * Wraps a ColorPickerViewControl as a framework view and gives it the model as its DataContext,
 * both at construction and whenever a different model is set. Shutdown clears the control's
 * bindings and DataContext and drops the reference before the base shutdown runs.
 */
using Braveren.RenroTia.Api;
using System.Windows;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using System.ComponentModel;

// ReSharper disable CheckNamespace
namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    public class ColorPickerView : View, IColorPickerView
    {
        public string Description => "Color Picker View";

        public override string ViewName => "ColorPicker";

        private ColorPickerViewControl _userControl;

        public override FrameworkElement UIElement => _userControl;

        public override IModel Model
        {
            set
            {
                // Setting the same model again does nothing, so the DataContext is not reassigned.
                if (Model == value)
                {
                    return;
                }

                base.Model = value;

                _userControl.DataContext = Model;

            }
        }

        public override void Shutdown()
        {
            MemDebug.ShouldCollect(this , "TitleEditorModel" , typeof(ColorPickerView).Name + " View");
            MemDebug.ShouldCollect(_userControl , "TitleEditorModel" , typeof(ColorPickerView).Name + " Control");

            if (_userControl != null)
            {
                System.Windows.Data.BindingOperations.ClearAllBindings(_userControl);
                _userControl.DataContext = null;
                _userControl = null;
            }

            base.Shutdown();
        }

        /// <summary>
        /// The constructor sets only the control's DataContext and does not set base.Model.
        /// </summary>
        public ColorPickerView(IModel model)
        {
            _userControl = new ColorPickerViewControl();
            _userControl.DataContext = model;
        }

        public override void Initialize(MVCInfo info)
        {
            base.Initialize(info);
        }
    }
}
