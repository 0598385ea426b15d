/*
 * Wraps a ChapterMarkerControl as a framework view. The constructor builds the control around the
 * model, the Model setter keeps the control's data context in step, and Shutdown releases the
 * control. OverlayDropControl forwards to the control's chapter track, and the other overrides
 * return fixed values.
 */
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api.MovieEditor;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class ChapterMarkerView : View, IChapterMarkerView
    {
        //! View Overrides
        public override IModel Model
        {
            set
            {
                // The base stores the model first, and reading Model back then hands that stored
                // value to the control.
                base.Model = value;
                _UserControl.DataContext = Model;
            }
        }
        public override void Shutdown()
        {
            // Bindings and the data context are cleared before the control is dropped, so the
            // model stops feeding it. UIElement and OverlayDropControl must not be used after
            // this.
            BindingOperations.ClearAllBindings(_UserControl);
            _UserControl.DataContext = null;
            _UserControl = null;
            base.Shutdown();
        }

        public override FrameworkElement UIElement
        {
            get
            {
                return _UserControl;
            }
        }

        public override FrameworkElement GetElementByName(string name)
        {
            // No named elements are exposed, so every name gives null.
            return null;
        }

        public override void Initialize(MVCInfo info)
        {
            base.Initialize(info);
        }

        public FrameworkElement OverlayDropControl
        {
            set
            {
                // The value is passed on only when the control has its chapter track child.
                if (_UserControl.chapterTrackViewControl != null)
                {
                    _UserControl.chapterTrackViewControl.OverlayDropControl = value;
                }
            }
        }

        public string Description
        {
            get
            {
                return "Chapter Marker View";
            }
        }

        public override string ViewName
        {
            get
            {
                return "ChapterMarkerView";
            }
        }


        //! Private implementation
        public ChapterMarkerView(IModel model)
        {
            _UserControl = new ChapterMarkerControl(model);
        }


        //! private members
        private ChapterMarkerControl _UserControl = null;
    }
}
