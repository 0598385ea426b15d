using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// One of the pan-and-zoom player's two views: the source view (left) shows the whole frame
    /// with the current view's frame over it, the view mode inlay (right) shows what the view
    /// frame holds. The two are linked as Parent (source) and Child (view).
    /// </summary>
    public class PAZInlay : Grid
    {
        public Image mWPFImage;

        private IopBitmap mIopBitmap;

        private PAZPlayer mPlayer;

        private bool mViewMode;

        private PAZParameter mView = new PAZParameter();

        public event Action RefreshFramesEvent;

        public PAZInlay(PAZPlayer player, bool viewMode)
        {
            mPlayer = player;
            mViewMode = viewMode;
            this.UseLayoutRounding = true;
            this.SnapsToDevicePixels = true;
            mWPFImage = new Image();
            mWPFImage.SnapsToDevicePixels = true;
            mWPFImage.UseLayoutRounding = true;
            mWPFImage.Stretch = Stretch.Uniform;
            InitIopBitmap();
            this.Children.Add(mWPFImage);
        }

        public new PAZInlay Parent { get; set; }

        public PAZInlay Child { get; set; }

        public FrameworkElement UIElement
        {
            get { return this; }
        }

        /// <summary>
        /// Clears the picture to an empty frame.
        /// </summary>
        public void InitIopBitmap()
        {
            if (mIopBitmap != null)
            {
                mIopBitmap.Dispose();
            }
            mIopBitmap = new IopBitmap(480, 270, false);
            mWPFImage.Source = mIopBitmap.IoBitmap;
        }

        /// <summary>
        /// Takes a new view (the value at the player's position); the view mode inlay hands it on
        /// to the native player, the source view redraws its frames.
        /// </summary>
        public void UpdateView(PAZParameter param)
        {
            mView = param.Clone();
            if (mViewMode)
            {
                mPlayer.SetView(mView);
            }
            if (RefreshFramesEvent != null)
            {
                RefreshFramesEvent();
            }
        }

        public void SetView(PAZParameter param)
        {
            UpdateView(param);
        }

        public void Zoom(double zoom)
        {
            PAZParameter param = mView.Clone();
            param.Zoom = zoom;
            UpdateView(param);
        }

        public void Close()
        {
            InitIopBitmap();
        }
    }
}
