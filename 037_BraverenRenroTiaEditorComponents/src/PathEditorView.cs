/*
 * Frame view of the path editor that shows one child editor at a time. CreateChildViews obtains a
 * view for each nested model and keeps the ones for the position and ease models. RefreshContent
 * swaps the shown content and title whenever PathEditType changes. The close button sets
 * IsPathEditorVisible to false on the model.
 */
using Braveren.AppFramework.WPF;
using System.ComponentModel;
using System.Windows;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    class PathEditorView : View
    {
        private PathEditorControl _userControl = null;
        private IView _pathPositionEditorView = null;
        private IView _easeEditorView = null;
        public PathEditorView()
        {
            _userControl = new PathEditorControl() { DataContext = this };

            _pathPositionEditorView = null;
            _easeEditorView = null;
            
        }
        /// <summary>
        /// This has to run before a child editor can appear; until then both child views are null
        /// and RefreshContent shows empty content.
        /// </summary>
        public override void CreateChildViews()
        {
            foreach (Model m in this.Model.NestedModels)
            {
                IView v = ModelViewManager.GetView(m, MvViewHint);
                if (v != null)
                {
                    if (m is PathPositionEditorModel)
                    {
                        _pathPositionEditorView = v;
                    }
                    if (m is EaseEditorModel)
                    {
                        _easeEditorView = v;
                    }
                    // Every obtained view is nested, including views for other model types,
                    // although only the two remembered ones can be shown.
                    AddNestedView(v);
                }
            }
            this.RefreshContent();
        }
        public override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnModelPropertyChanged(sender, e);
            string propName = e.PropertyName;
            if (propName == "PathEditType")
            {
                RefreshContent();
            }
        }

        public void ClosePathEditor()
        {
            PathEditorModel model = Model as PathEditorModel;
            if (model != null)
            {
                model.IsPathEditorVisible = false;
            }
        }

        /// <summary>
        /// Shows the child view matching PathEditType; a type other than the two handled cases
        /// leaves the content and title unchanged.
        /// </summary>
        private void RefreshContent()
        {
            PathEditorModel pathModel = Model as PathEditorModel;
            if (pathModel != null)
            {
                switch (pathModel.PathEditType)
                {
                    case PathEditorType.PositionEditor:
                        _userControl.content.Content = (_pathPositionEditorView == null) ? null : _pathPositionEditorView.UIElement;
                        // The title is taken only when the child view implements IPathEditorView;
                        // otherwise it is cleared.
                        _userControl.editorNameText.Text = (_pathPositionEditorView as IPathEditorView) == null ? null : (_pathPositionEditorView as IPathEditorView).PathEditorName;
                        break;
                    case PathEditorType.EaseEditor:
                        _userControl.content.Content = (_easeEditorView == null) ? null : _easeEditorView.UIElement;
                        _userControl.editorNameText.Text = (_easeEditorView as IPathEditorView) == null ? null : (_easeEditorView as IPathEditorView).PathEditorName;
                        break;
                }
            }

        }

        public override string ViewName
        {
            get { return "PathEditorView"; }
        }

        public override FrameworkElement UIElement
        {
            get { return _userControl; }
        }
    }
}
