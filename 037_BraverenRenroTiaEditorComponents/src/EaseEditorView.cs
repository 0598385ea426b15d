/*
 * Presents the ease editor. The view creates its control and sets itself as the control's
 * DataContext, so the control's Apply reaches it, and it forwards Apply to its EaseEditorModel. A
 * PointList change from the model refreshes the control's monitor, and the title comes from the
 * string table.
 */
using System.Text;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using System.Windows;
using System.ComponentModel;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    class EaseEditorView : View, IPathEditorView
    {
        private EaseEditorControl _userControl = null;
        public EaseEditorView()
        {
            _userControl = new EaseEditorControl();
            _userControl.DataContext = this;
        }

        public override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnModelPropertyChanged(sender, e);
            string propName = e.PropertyName;
            if (propName == "PointList")
            {
                _userControl.monitor.Refresh();
            }
        }

        public void Apply(PathPointCollection pointList)
        {
            EaseEditorModel m = Model as EaseEditorModel;
            if (m != null)
            {
                m.Apply(pointList);
            }
        }

        public override string ViewName
        {
            get { return "EaseEditorView"; }
        }

        public override FrameworkElement UIElement
        {
            get { return _userControl; }
        }


        public string PathEditorName
        {
            get { return StringTranslator.GetString("EaseEditor.Title"); }
        }
    }
}
