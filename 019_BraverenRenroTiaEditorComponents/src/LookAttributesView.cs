/*
 * Supplies the WPF view for a LookAttributesModel. The factory claims that model type and builds
 * either the keyframe detail view or this view, which wraps a LookAttributesViewControl and keeps
 * its DataContext on the current model. Shutdown detaches the control, and a MediaRequire model
 * change is passed up the visual tree to open the media asset picker.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using System.ComponentModel;
using System.Windows;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    public class LookAttributesViewFactory : IViewFactory
    {
        public IView Create(IModel model, MvViewHint hint)
        {
            // Only a config equal to keyframe selects the keyframe view; null and any other text
            // give the normal view.
            if((string)hint.config == "keyframe")
            {
                return new LookAttributesDetailKeyframeView();
            }

            return new LookAttributesView(model);
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            if(model is LookAttributesModel)
            {
                return MvRanking.Match;
            }

            return MvRanking.None;
        }
    }

    public class LookAttributesView : View, ILookAttributesView
    {
        public string Description
        {
            get
            {
                return "Look Attributes View";
            }
        }

        public override string ViewName
        {
            get
            {
                return "LookAttributes";
            }
        }

        public override FrameworkElement UIElement
        {
            get
            {
                return _UserControl;
            }
        }

        public override IModel Model
        {
            set
            {
                base.Model = value;

                // Reads the model back through the base getter so the control binds to whatever
                // the base class stored.
                _UserControl.DataContext = Model;
            }
        }

        public override void Shutdown()
        {
            MemDebug.ShouldCollect(this, "TitleEditorModel", typeof(LookAttributesView).Name + " View");
            MemDebug.ShouldCollect(_UserControl, "TitleEditorModel", typeof(LookAttributesView).Name + " Control");

            // Bindings are cleared and the DataContext is dropped before the control is released.
            // After this, UIElement returns null.
            System.Windows.Data.BindingOperations.ClearAllBindings(_UserControl);
            _UserControl.DataContext = null;

            _UserControl = null;

            base.Shutdown();
        }

        public override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnModelPropertyChanged(sender, e);

            if(e.PropertyName == "MediaRequire")
            {
                // The search climbs from the control to the nearest parent implementing
                // ITitleEditorParent. If the control is not hosted in one, the request is dropped.
                DependencyObject Editor = VisualTree.FindParentInterface(_UserControl, typeof(ITitleEditorParent)) as DependencyObject;

                if(Editor != null)
                {
                    (Editor as ITitleEditorParent).RequireOpenAssetPicker(AssetPickerType.Media);
                }
            }
        }

        public LookAttributesView(IModel model)
        {
            _UserControl = new LookAttributesViewControl(model);
        }

        private LookAttributesViewControl _UserControl;
    }
}
