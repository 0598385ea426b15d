/*
 * Code-behind for a small panel, collapsed by default, that shows the red, green and blue bytes of
 * one pixel and an X/Y position as text; a click switches the visibility of the two grids that
 * hold them.
 */
using System.Windows;
using System.Windows.Input;

namespace MediaEditor
{
    /// <summary>
    /// Interaction logic for MediaEditorRGBPanel.xaml
    /// </summary>
    public partial class MediaEditorRGBPanel
    {
        // ====================================================================
        //  Construtor
        // ====================================================================
        public MediaEditorRGBPanel()
        {
            InitializeComponent();

            // The panel starts collapsed; callers have to set Visibility themselves to show it.
            this.Visibility = Visibility.Collapsed;
        }

        // ====================================================================
        //  Pixel accessors
        // ====================================================================
        public byte[] CurrentPixel
        {
            get
            { return _CurrentPixel; }

            set
            {
                // Change only if value is not the same
                if ((null != value) && (4 != value.Length))
                    return;

                // The comparison is by reference, so changing bytes inside the array already shown
                // does not refresh the labels; a new array must be assigned.
                if (value != _CurrentPixel)
                {
                    _CurrentPixel = value;

                    if (null == _CurrentPixel)
                    {
                        // Clear text fields
                        lbRed.Text = "-";
                        lbGreen.Text = "-";
                        lbBlue.Text = "-";
                    }
                    else
                    {
                        // Update text fields
                        lbRed.Text = _CurrentPixel[0].ToString();
                        lbGreen.Text = _CurrentPixel[1].ToString();
                        lbBlue.Text = _CurrentPixel[2].ToString();
                    }
                }
            }
        }

        byte[] _CurrentPixel;

        public Point CurrentPosition
        {
            get
            { return _CurrentPosition; }

            set
            {
                // Change only if value is not the same
                if (value != _CurrentPosition)
                {
                    _CurrentPosition = value;
                    // A negative coordinate shows '-', matching the initial (-1, -1) position;
                    // other values are truncated, so 12.7 shows as 12.
                    lbX.Text = (_CurrentPosition.X >= 0) ? ((int)_CurrentPosition.X).ToString() : "-";
                    lbY.Text = (_CurrentPosition.Y >= 0) ? ((int)_CurrentPosition.Y).ToString() : "-";
                }
            }
        }

        Point _CurrentPosition = new Point(-1.0, -1.0);

        void Clicked(object sender, MouseButtonEventArgs e)
        {
            // Each grid flips on its own between Visible and Hidden, so they alternate only if the
            // XAML starts them in opposite states.
            RGBGrid.Visibility = (RGBGrid.Visibility == Visibility.Visible) ? Visibility.Hidden : Visibility.Visible;
            PosGrid.Visibility = (PosGrid.Visibility == Visibility.Visible) ? Visibility.Hidden : Visibility.Visible;
        }
    }
}
