/*
 * Builds the view for a DVDChapterListModel. The factory matches that model type, and the view
 * wraps a DVDChapterListViewControl whose DataContext follows the view's Model and is released on
 * Shutdown.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.DVDEditorComponents
{
    public class DVDChapterListViewFactory : IViewFactory
    {
        public IView Create(IModel model, MvViewHint hint)
        {
            return new DVDChapterListView(model);
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            // Any DVDChapterListModel, subclasses included, ranks as an exact match and all other
            // models are rejected; Create itself performs no type check.
            if (!typeof(DVDChapterListModel).IsAssignableFrom(model.GetType()))
                return MvRanking.NoMatch;

            return MvRanking.ExactModelMatch;
        }
    }

    public class DVDChapterListView : View, IDVDChapterListView
    {
        private DVDChapterListViewControl _UserControl;

        public System.Windows.FrameworkElement OverlayDropControl
        {
            set
            {
                // Forwards to the track control named in the XAML, and the value is dropped if
                // that element is absent.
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
                return "DVD Chapter List View";
            }
        }

        #region override IView methods

        public override string ViewName
        {
            get
            {
                return "DVDChapterList";
            }
        }

        public override IModel Model
        {
            set
            {
                base.Model = value;
                // Pushes the new model to the control so its bindings re-evaluate against it.
                _UserControl.DataContext = this.Model;
            }
        }
        
        public override void Shutdown()
        {
            // Bindings are cleared before the DataContext is nulled and the control reference
            // dropped, so the control no longer refers to the model after shutdown.
            System.Windows.Data.BindingOperations.ClearAllBindings(_UserControl);
            _UserControl.DataContext = null;
            _UserControl = null;
            base.Shutdown();
        }

        public override FrameworkElement UIElement
        {
            get
            {
                return _UserControl as FrameworkElement;
            }
        }

        public override FrameworkElement GetElementByName(string name)
        {
            return null;
        }

        public override void Initialize(MVCInfo info)
        {
            base.Initialize(info);
        }

        #endregion

        public DVDChapterListView(IModel model)
            : base()
        {
            _UserControl = new DVDChapterListViewControl(model);
        }
    }
}
