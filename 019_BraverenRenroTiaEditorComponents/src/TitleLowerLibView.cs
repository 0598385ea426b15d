using Braveren.RenroTia.EditorComponents.Util;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Braveren.TaltaNia;
using System.Windows.Input;
using System.Collections;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    /// <summary>
    /// View for the lower effects-library panel; it hosts a horizontal library view and reports
    /// mouse presence to the model.
    /// </summary>
    public class TitleLowerLibView : Braveren.AppFramework.WPF.View, ITitleLowerLibView
    {
        #region Private vars
        private TitleLowerLibViewControl _UserControl;
        private TitleLowerLibModel _model;
        #endregion

        #region Public Interface
        public string Description
        {
            get { return "Title Lower Library View"; }
        }

        #endregion

        #region Construction and initialization
        /// <summary>
        /// Creates the view and its control for the given model
        /// </summary>
        public TitleLowerLibView (IModel model)
        {
            _UserControl = new TitleLowerLibViewControl (model);
        }


        /// <summary>
        /// Returns the view's name. This value must always match the name used to 
        /// register the view with the ModelViewManager
        /// </summary>
        public override string ViewName
        {
            get { return "TitleLowerLib"; }
        }


        /// <summary>
        /// The model that will be set once the view is instanciated
        /// </summary>
        public override IModel Model
        {
            set
            {
                base.Model = value;

                // Set the DataContext of the control to the new _model
                _UserControl.DataContext = Model;
                // Stays null when the model is not a TitleLowerLibModel; Initialize, Shutdown and
                // the mouse handlers then dereference it.
                _model = Model as TitleLowerLibModel;
            }
        }

        /// <summary>
        /// Initialize
        /// </summary>
        public override void Initialize (MVCInfo info)
        {
            base.Initialize (info);

            // Asks strictly for the "horizontal" variant of the library view.
            IView view = ModelViewManager.GetView(_model.LowerLibraryModel, new MvViewHint(MvExpertLevel.Strict, "horizontal"));

            if (view is IHorizontalNavigatorView)
                (view as IHorizontalNavigatorView).SupportDragAndDrop = false;

            FrameworkElement el = view.UIElement;
            _UserControl.LowerLibraryControlBorder.Child = el as UIElement;
            _UserControl.LowerLibraryPanel.MouseEnter += OnMouseEnterLowerLibrary;
            _UserControl.LowerLibraryPanel.MouseLeave += OnMouseLeaveLowerLibrary;
            _UserControl.LowerLibraryView = view;
            
            if (_model != null && _UserControl != null)
            {
                // The category lists come from the control's resources, so the model cannot fill
                // them until the control exists.
                _model.LooksCategoriesList = _UserControl.FindResource("TitleEditor_Looks_FxCategoriesList") as ArrayList;
                _model.MotionsCategoriesList = _UserControl.FindResource("TitleEditor_Motions_FxCategoriesList") as ArrayList;
                _model.ButtonsCategoriesList = _UserControl.FindResource("TitleEditor_Buttons_FxCategoriesList") as ArrayList;
            }
        }


        /// <summary>
        /// Shutdown
        /// </summary>
        public override void Shutdown ()
        {
            // Flags the view and its control as objects expected to be garbage collected once
            // shutdown completes.
            MemDebug.ShouldCollect (this,"TitleEditorModel",typeof (TitleLowerLibView).Name + " View");
            MemDebug.ShouldCollect (this._UserControl,"TitleEditorModel",typeof (TitleLowerLibView).Name + " Control");

            // Set Bindings to null
            if (_UserControl != null)
            {
                BindingOperations.ClearAllBindings (_UserControl);
                // Handlers are removed so the panel no longer references this view after shutdown.
                _UserControl.LowerLibraryPanel.MouseEnter -= OnMouseEnterLowerLibrary;
                _UserControl.LowerLibraryPanel.MouseLeave -= OnMouseLeaveLowerLibrary;
                _UserControl.DataContext = null;
            }

            _UserControl = null;     
            // Runs after _UserControl has been cleared and needs _model to be non-null.
            _model.LooksCategoriesList = null;
            _model.MotionsCategoriesList = null;
            _model.ButtonsCategoriesList = null;
            base.Shutdown ();
        }

        /// <summary>
        /// Returns the ui control
        /// </summary>
        public override FrameworkElement UIElement
        {
            get
            {
                return _UserControl;
            }
        }

        /// <summary>
        /// Return the view's child element with the specified name.
        /// </summary>
        public override FrameworkElement GetElementByName (string name)
        {
            return null;
        }
        #endregion


        #region Contextual area
        /// <summary>
        /// Occurs when the mouse leaves the library control
        /// </summary>
        private void OnMouseLeaveLowerLibrary (object sender, System.Windows.Input.MouseEventArgs e)
        {
            _model.SetMouseInLowerLibrary(false);
        }

        /// <summary>
        /// Occurs when the mouse enters the library control
        /// </summary>
        private void OnMouseEnterLowerLibrary (object sender, System.Windows.Input.MouseEventArgs e)
        {
            _model.SetMouseInLowerLibrary (true);
        }

        #endregion

    }
}
