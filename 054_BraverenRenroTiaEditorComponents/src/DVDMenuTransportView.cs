/*
 * Transport view for DVD menus, built on CommonTransportView. It supplies its own control and
 * transport type. When child views are created, it adds a nested view for the generic preview
 * model, found with an expert-level "DVDTransport" hint, and stores it as the transport view.
 */
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;

namespace Braveren.RenroTia.EditorComponents.DVDEditorComponents
{
    public class DVDMenuTransportView : CommonTransportView
    {
        #region Consructors

        public DVDMenuTransportView()
        {
            // _userControl is a base-class field, so the base code shows this control.
            _userControl = new DVDMenuTransportControl();
        }

        #endregion Consructors

        #region Properties

        public override string ViewName
        {
            get { return "DVDMenuTransportView"; }
        }

        #endregion Properties

        #region Properties

        public override string TransportType { get { return "DVDMenu"; } }

        #endregion Properties

        #region Operations

        public override void CreateChildViews()
        {
            base.CreateChildViews();
            MvViewHint _configHint = new MvViewHint(MvExpertLevel.ExpertUser, "DVDTransport");
            // A null result means no factory offered a view for this hint; the transport view is
            // then left unset.
            IView view = ModelViewManager.GetView(GenericPreviewModel, _configHint);

            if (view != null)
            {
                AddNestedView(view);
                TransportView = view;
            }
        }

        #endregion Operations
    }
}
