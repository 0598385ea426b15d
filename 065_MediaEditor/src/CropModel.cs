/*
 * Acts as the overlay host model for the crop monitor. It holds the pan-and-zoom calculator, an
 * operation list with the single given crop operator, and the rectangle where the image is
 * displayed on screen. The original image size is read from the calculator. The image and
 * preview-crop members return null and an empty rectangle. DisplayScreenRect raises a change
 * notification only when its value actually changes.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Imaging;

using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.EditorComponents.Util;

namespace MediaEditor
{
    // This class keeps track of which operators apply to our effect and works as the Model for our Crop module's monitor control.
    public class CropModel : IImageOperatorOvelayControlHost, INotifyPropertyChanged
    {
        /// <summary>
        /// Readonly reference; the constructor adds the crop operator to it.
        /// </summary>
        private readonly ImageOperations _UserOperations = new ImageOperations();
        private PanAndZoomCalculator _PnZ;
        private Rect _DisplayScreenRect = new Rect(0.0d, 0.0d, 0.0d, 0.0d);

        public CropModel(ImageCrop __crop, PanAndZoomCalculator __PnZ)
        {
            _PnZ = __PnZ;

            // at the moment we list only the crop operator
            _UserOperations.Add(__crop);
        }
        #region IImageOperatorOvelayControlHost Members

        public PanAndZoomCalculator PnZ
        {
            get { return _PnZ; }
        }

        public Size OriginalImageSize
        {
            // Delegates to the calculator, so a model built with a null calculator throws here.
            get { return PnZ.OriginalContentSize; }
        }

        public Rect PreviewCropRect
        {
            get { return new Rect(0.0d, 0.0d, 0.0d, 0.0d); }
        }

        public BitmapSource OriginalImage
        {
            get { return null; }
        }

        public ImageOperations UserOperations
        {
            get { return _UserOperations; }
        }

        public BitmapSource UserImage
        {
            get { return null; }
        }

        public System.Windows.Rect DisplayScreenRect
        {
            get
            {
                return _DisplayScreenRect;
            }
            set
            {
                // An equal rectangle suppresses the notification, so bindings are not refreshed
                // when the same rectangle is set again.
                if (value != _DisplayScreenRect)
                {
                    _DisplayScreenRect = value;
                    OnPropertyChanged("DisplayScreenRect");
                }
            }
        }
        #endregion
        #region INotifyPropertyChanged members
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
