using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// One of the 360-degree player's two views: the source view (left, with the view finder)
    /// and the view mode inlay (right) that shows the picture at the current angle. The two are
    /// linked as Parent (source) and Child (view).
    /// </summary>
    public class PanoramaInlay : Grid
    {
        public Image mWPFImage;

        private IopBitmap mIopBitmap;

        private PanoramaPlayer mPlayer;

        private bool mViewMode;

        private PanoramaAngle mAngle = new PanoramaAngle(0.0, 0.0, 120.0);

        public PanoramaInlay(PanoramaPlayer player, bool viewMode)
        {
            mPlayer = player;
            mViewMode = viewMode;
            this.UseLayoutRounding = true;
            this.SnapsToDevicePixels = true;
            mWPFImage = new Image();
            mWPFImage.SnapsToDevicePixels = true;
            mWPFImage.UseLayoutRounding = true;
            mWPFImage.Stretch = Stretch.Uniform;
            mIopBitmap = new IopBitmap(480, 270, false);
            mWPFImage.Source = mIopBitmap.IoBitmap;
            this.Children.Add(mWPFImage);
        }

        public new PanoramaInlay Parent { get; set; }

        public PanoramaInlay Child { get; set; }

        public FrameworkElement UIElement
        {
            get { return this; }
        }

        public PanoramaAngle Angle
        {
            get { return mAngle; }
        }

        /// <summary>
        /// Takes a new angle; the view mode inlay hands it on to the native player.
        /// </summary>
        public void UpdateView(PanoramaAngle angle)
        {
            mAngle = new PanoramaAngle(angle.Pan, angle.Tilt, angle.Fov);
            if (mViewMode)
            {
                mPlayer.SetView(mAngle);
            }
        }

        public void SetView(PanoramaAngle angle)
        {
            UpdateView(angle);
        }

        /// <summary>
        /// Takes the angle read from the keyframes, with the field of view held to 30 to 165
        /// degrees as the view allows; the caller reads the held value back.
        /// </summary>
        public void UpdateNewView(ref PanoramaAngle angle)
        {
            angle.Fov = Math.Max(30.0, Math.Min(165.0, angle.Fov));
            UpdateView(angle);
            if (Child != null)
            {
                Child.SetView(angle);
            }
        }

        public void Zoom(double fov)
        {
            UpdateView(new PanoramaAngle(mAngle.Pan, mAngle.Tilt, fov));
        }
    }
}
