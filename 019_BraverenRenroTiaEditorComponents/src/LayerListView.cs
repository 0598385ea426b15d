/*
 * Provides the layer list view for the app framework's model-view system and the factory that
 * offers it only for LayerListModel instances. The constructor creates the LayerListViewControl,
 * so UIElement is available before Initialize. Initialize links the control back to the view and
 * looks up the project settings model, and the Model setter keeps the control's DataContext equal
 * to the model. Shutdown clears bindings and references before the base shutdown runs, so
 * UIElement returns null afterwards.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    public class LayerListViewFactory : IViewFactory
    {
        public IView Create(IModel model, MvViewHint hint)
        {
            // Create does not check the model type and relies on GetRanking to filter it first.
            return new LayerListView(model);
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            // IsAssignableFrom also accepts subclasses of LayerListModel. Any other model ranks
            // Nil so that other factories are chosen.
            if (!(typeof(LayerListModel).IsAssignableFrom(model.GetType())))
            {
                return MvRanking.Nil;
            }

            return MvRanking.Default;  //For now, we'll just use the default here, since we have only one type of EdModel...
        }
    }
    public class LayerListView : View, ILayerListView
    {
        private LayerListViewControl _UserControl = null;
        private IProjectSettingsInspectorControlPanelModel _projectsettings = null;
        public IProjectSettingsInspectorControlPanelModel ProjectSettings
        {
            get
            {
                return _projectsettings;
            }
        }

        #region IDescription Members

        public string Description
        {
            get { return "Layer List View"; }
        }
        #endregion

        #region IView Members

        public override string ViewName
        {
            get
            {
                return "LayerList";
            }
        }

        public override IModel Model
        {
            set
            {
                // The base is set first so that the Model getter returns the new value that
                // becomes the DataContext.
                base.Model = value;
                _UserControl.DataContext = Model;
            }
        }

        public override void Shutdown()
        {
            // The view and control are registered with MemDebug before their references are
            // cleared.
            MemDebug.ShouldCollect(this, "TitleEditorModel", typeof(LayerListView).Name + " View");
            MemDebug.ShouldCollect(_UserControl, "TitleEditorModel", typeof(LayerListView).Name + " Control");

            // Bindings are removed while the DataContext is still set, and only then are the
            // references dropped.
            BindingOperations.ClearAllBindings(_UserControl);
            _projectsettings = null;
            // Initially message controller with null and then remove the reference.
            _UserControl.View = null;
            _UserControl.DataContext = null;
            _UserControl = null;

            base.Shutdown();
        }

        public override FrameworkElement UIElement
        {
            get { return _UserControl; }
        }

        // Not Implemented
        public override FrameworkElement GetElementByName(string name)
        {
            return null;
        }

        public override void Initialize(MVCInfo info)
        {
            _projectsettings = PublicInterface.Get<IProjectSettingsInspectorControlPanelModel>();
            // The control gets its view reference before the base initialization runs.
            _UserControl.View = this;

            base.Initialize(info);
        }

        public override void CreateChildViews()
        {
            base.CreateChildViews();
        }

        public LayerListView(IModel model)
        {
            // The control receives the model at construction, before the Model setter assigns it
            // as DataContext.
            _UserControl = new LayerListViewControl(model);
        }

        #endregion

    }
}
