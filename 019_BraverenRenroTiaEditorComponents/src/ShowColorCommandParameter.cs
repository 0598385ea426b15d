/*
 * Carries the inputs for ColorPickerModel.Show for a solid color: the starting Color, where null
 * makes Show use opaque white, both callbacks, the caption, and ShowAlpha, which defaults to true.
 * When IsNeedRefresh is true, Show resets it to false and takes only the callbacks.
 */
using Braveren.RenroTia.Api;
using Braveren.AppFramework;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    internal class ShowColorCommandParameter : IShowColorCommandParameter , IColorPickerCallBacks
    {
        public ISolidColorBrushParameterValue Color { get; set; }

        bool _showAlpha = true;
        public bool ShowAlpha
        {
            get
            {
                return _showAlpha;
            }
            set
            {
                _showAlpha = value;
            }
        }
        public bool IsNeedRefresh { get; set; }

        public ColorChangedHandler ColorChangedCallBack { get; set; }

        public GradientChangeHandler GradientChangedCallBack { get; set; }

        public string Caption { get; set; }

        public string Description => "Show Color Command Parameter";
    }
}
