/*
 * Exposes LowerLibraryControl as a framework view: the control is created on the first UIElement
 * read, with the view's model as DataContext, and later reads return that same instance.
 */
using System.Windows;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    class LowerLibraryView : View, ILowerLibraryView
    {
        LowerLibraryControl _viewControl;

        public override string ViewName
        {
            get { return "LowerLibraryView"; }
        }

        public override FrameworkElement UIElement
        {
            get
            {
                if (_viewControl == null)
                {
                    _viewControl = new LowerLibraryControl();
                    _viewControl.DataContext = Model;
                }
                return _viewControl;
            }
        }

        /// <summary>
        /// Goes straight to the control, so UIElement must be read first; before that _viewControl
        /// is null and both accessors throw.
        /// </summary>
        public int VisibleRows
        {
            get
            {
                return _viewControl.VisibleRowCount;
            }
            set
            {
                _viewControl.VisibleRowCount = value;
            }
        }

        public LowerLibraryView(IModel model)
        {
            Model = model;
        }
    }
}
