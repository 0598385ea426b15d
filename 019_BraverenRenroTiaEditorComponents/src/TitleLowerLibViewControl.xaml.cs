/*
 * Code-behind for the lower library panel. It hides the motions button when the motion-editor
 * feature is off, and lets the user resize the library by dragging a grip. Pressing the mouse
 * captures it, each move more than 50 pixels beyond the grip adds or removes one visible row, and
 * releasing the mouse ends the drag. Resizing works only when LowerLibraryView, set by the owning
 * view, implements ILowerLibraryView.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Braveren.RenroTia.ElromexTools;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    /// <summary>
    /// TitleLowerLibViewControl.xaml
    /// </summary>
    public partial class TitleLowerLibViewControl : UserControl
    {
        #region Private vars
        /// <summary>
        /// Set from outside through LowerLibraryView; the grip handlers read it on every event.
        /// </summary>
        private IView _lowerLibraryView;
        private Point drag_startpos;
        private int drag_startrows;
        private bool drag_isdragging;
        /// <summary>
        /// Drag threshold in pixels, measured from the grip: Y = 60 adds a row, Y = -60 removes
        /// one, and anything between -50 and 50 changes nothing.
        /// </summary>
        private int drag_pixelsstep = 50;

        #endregion

        #region Construction and initialization
        public TitleLowerLibViewControl (Braveren.AppFramework.WPF.IModel model)
        {
            DataContext = model;
            InitializeComponent ();

            // The feature is checked once at construction, so the button stays as set here.
            if (!PublicInterface.Get<IPixieHandler> ().IsFeatureEnabled (PixieFeatureenum.TITLE_MOTION_EDITOR))
            {
                MotionsButton.Visibility = Visibility.Collapsed;
            }
        }


        /// <summary>
        /// Accessor to the library stat view control
        /// </summary>
        public IView LowerLibraryView
        {
            get { return _lowerLibraryView; }
            set { _lowerLibraryView = value; }
        }

        #endregion

        #region Library size grip resizing methods

        /// <summary>
        /// Occurs when Mouse Left button is down over the Library Grip
        /// </summary>
        private void ResizeGrip_MouseLeftButtonDown (object sender, MouseButtonEventArgs e)
        {
            ILowerLibraryView llv = LowerLibraryView as ILowerLibraryView;
            if (llv != null)
            {
                drag_startrows = llv.VisibleRows;
                drag_startpos = e.GetPosition (LowerLibraryControlBorder);
                // Dragging starts only when capture succeeds, and not at all when the library view
                // is not an ILowerLibraryView.
                drag_isdragging = (sender as UIElement).CaptureMouse ();
            }
        }

        /// <summary>
        /// Occurs when Mouse Left button is up over the Library Grip
        /// </summary>
        private void ResizeGrip_MouseLeftButtonUp (object sender, MouseButtonEventArgs e)
        {
            (sender as UIElement).ReleaseMouseCapture ();
            // Cleared on every release, whether or not a drag was running.
            drag_isdragging = false;
        }

        /// <summary>
        /// Occurs on Mouse move over the library grip
        /// </summary>
        private void ResizeGrip_MouseMove (object sender, MouseEventArgs e)
        {
            ILowerLibraryView llv = LowerLibraryView as ILowerLibraryView;
            if (drag_isdragging)
            {
                Point dragPos = e.GetPosition (sender as UIElement);
                // Each move event past the threshold changes the count by one, so moving on keeps
                // adding or removing rows.
                if (dragPos.Y > drag_pixelsstep)
                {
                    if (llv != null)
                        llv.VisibleRows++;
                }
                else if (dragPos.Y < -drag_pixelsstep)
                {
                    // The count never drops below 1; removing rows stops once VisibleRows is 1.
                    if (llv != null && llv.VisibleRows > 1)
                        llv.VisibleRows--;
                }
            }
        }
        #endregion
    }
}
