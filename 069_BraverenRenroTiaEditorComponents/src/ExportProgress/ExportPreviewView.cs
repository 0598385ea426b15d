using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using System.Runtime.InteropServices;
using System.Windows.Threading;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.AppFramework.WPF.Shell;
using Braveren.TaltaNia;
using Braveren.RenroTia.EditorComponents.Export.Tools;

namespace Braveren.RenroTia.EditorComponents.Export.ExportProgress
{
    /// <summary>
    /// This class implements the display of the export preview image.
    /// </summary>
    public class ExportPreviewView : View
    {
        #region Members
        /// <summary>
        /// Defines the view id for export progress view.
        /// </summary>
        public const string ViewId = "ExportPreviewView";
        /// <summary>
        /// Holds the user control responsible for drawing the ui.
        /// </summary>
        private ExportPreviewControl _userControl;
        /// <summary>
        /// Holds the render object to display the preview image.
        /// </summary>
        private IopBitmap _bitmap = null;
        /// <summary>
        /// Keeps the desing dispatcher operation reference.
        /// </summary>
        private DispatcherOperation _previewDispatcherOperation = null;
        #endregion

        #region DLLImport
        /// <summary>
        /// Deletes a handle to a gdi object. (native method)
        /// </summary>
        /// <param name="hObject">has to be a gdi handle.</param>
        /// <returns>returns true if successul otherwise false.</returns>
        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);
        #endregion

        #region Constructors
        /// <summary>
        /// Initialize a new instance of the ExportPreviewView class.
        /// </summary>
        public ExportPreviewView()
        {
            _userControl = new ExportPreviewControl();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the unique name for the view.
        /// </summary>
        public override String ViewName
        {
            get { return ViewId; }
        }
        /// <summary>
        /// Gets the user interface element associated with the view.
        /// </summary>
        public override FrameworkElement UIElement
        {
            get { return _userControl; }
        }
        /// <summary>
        /// Gets the export progress model.
        /// </summary>
        public IExportProgressModel ExportProgressModel
        {
            get { return Model as IExportProgressModel; }
        }
        #endregion

        #region Functions

        #region Event Handling
        /// <summary>
        /// Show bitmap preview image.
        /// </summary>
        /// <param name="bitmapData">The bitmap data.</param>
        private void ShowImage(BitmapData bitmapData)
        {
            // Errors are only logged, because this runs as a background dispatcher operation and
            // an exception there would reach the UI thread.
            try
            {
                // A null frame clears the preview and releases the bitmap, so the next allocation
                // starts from scratch.
                if (bitmapData == null)
                {
                    _userControl.PreviewImage.Source = null;

                    if (_bitmap != null)
                    {
                        _bitmap.Dispose();
                        _bitmap = null;
                    }
                }
                else
                {
                    // A non-square pixel aspect is folded into the width only; e.g. DpiX 96 and
                    // DpiY 72 turn a width of 720 into 960 while the height stays as given.
                    double pixelRatio = bitmapData.DpiX / bitmapData.DpiY;

                    int sizeToDisplayX = (int)(bitmapData.Width * pixelRatio);
                    int sizeToDisplayY = bitmapData.Height;

                    // The bitmap's buffer was already filled through the pointer handed out in
                    // BitmapBufferAlloc, so marking it invalid is enough to make WPF redraw it
                    // without creating a new source.
                    if (_bitmap != null)
                    {
                        _bitmap.IoBitmap.Invalidate();
                    }

                    // The image is sized to the smaller of the display size and the parent border,
                    // so the preview never grows past its container; this assumes the image's
                    // parent is a Border.
                    Border border = (_userControl.PreviewImage.Parent as Border);
                    _userControl.PreviewImage.Width = (border.ActualWidth > sizeToDisplayX) ? sizeToDisplayX : border.ActualWidth;
                    _userControl.PreviewImage.Height = (border.ActualHeight > sizeToDisplayY) ? sizeToDisplayY : border.ActualHeight;
                }
            }
            catch (Exception ex)
            {
                ExportDebug.Write(ExportDebugLevel.Error, String.Format("Message: {0} /n StackTrace: {1}/n",
                    ex.Message,
                    ex.StackTrace));
            }
        }

        private delegate void BitmapPreviewAction(BitmapData bitmapData);

        /// <summary>
        /// Bitmap buffer allocation
        /// </summary>
        /// <param name="e">Query bitmap buffer event args</param>
        private delegate void BitmapBufferAllocAction(QueryBitmapBufferEventArgs e);

        /// <summary>
        /// Bitmap buffer allocation
        /// </summary>
        /// <param name="e">Query bitmap buffer event args</param>
        private void BitmapBufferAlloc(QueryBitmapBufferEventArgs e)
        {
            try
            {
                BitmapData bitmapData = e.BitmapData;
                double pixelRatio = bitmapData.DpiX / bitmapData.DpiY;

                int sizeToDisplayX = (int)(bitmapData.Width * pixelRatio);
                int sizeToDisplayY = bitmapData.Height;

                // The bitmap is recreated only when the requested buffer no longer fits into the
                // current one; a smaller or equal frame reuses the existing memory.
                if (_bitmap == null || (_bitmap != null && bitmapData.BufferLength > _bitmap.Stride * _bitmap.Height))
                {
                    _bitmap = new IopBitmap(bitmapData.Width,
                        bitmapData.Height,
                        bitmapData.PixelFormat);
                    _userControl.PreviewImage.Source = _bitmap.IoBitmap;
                }

                // The exporter writes the next frame straight into this buffer, so it must point
                // at the bitmap that is currently shown.
                e.BitmapBuffer = _bitmap.RawData;
            }
            catch (Exception ex)
            {
                ExportDebug.Write(ExportDebugLevel.Error, String.Format("Message: {0} /n StackTrace: {1}/n",
                    ex.Message,
                    ex.StackTrace));
            }
        }

        /// <summary>
        /// Called when the export progress model [QueryBitmapBuffer] stimmulated.
        /// </summary>
        /// <param name="sender">Owner sender of this event.</param>
        /// <param name="e">The query bitmap buffer event args.</param>
        void OnExportProgressModelQueryBitmapBuffer(object sender, QueryBitmapBufferEventArgs e)
        {
            // Invoke is synchronous so that e.BitmapBuffer is set before the exporter's event call
            // returns; with BeginInvoke the exporter would see no buffer.
            _userControl.Dispatcher.Invoke(new BitmapBufferAllocAction(BitmapBufferAlloc), new object[] { e });

        }

        /// <summary>
        /// Called when the property changed [PropertyChanged] event occurred.
        /// </summary>
        /// <param name="sender">Owner sender of this event.</param>
        /// <param name="e">The property change event args.</param>
        void OnExportProgressModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "BitmapData")
            {
                BitmapData bitmapData = this.ExportProgressModel.BitmapData;

                // A new frame is queued only once the previous one has been drawn, so slow drawing
                // drops frames instead of piling them up; a null frame is always queued so the
                // preview still gets cleared.
                if (_previewDispatcherOperation == null
                    || (_previewDispatcherOperation != null
                    && _previewDispatcherOperation.Status == DispatcherOperationStatus.Completed)
                    || bitmapData == null)
                {
                    // Background priority keeps preview drawing behind input and layout work.
                    _previewDispatcherOperation = _userControl.Dispatcher.BeginInvoke(
                        new BitmapPreviewAction(ShowImage),
                        DispatcherPriority.Background,
                        new object[] { bitmapData });
                }
            }
        }
        #endregion

        #region IView implementation

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        /// <param name="info">The model, view creation info and URI handler.</param>
        /// <remarks>Only called after a model is created, while the view is being created. Once the 
        /// view is provided to a Popup they are not necessary.</remarks>
        public override void Initialize(MVCInfo info)
        {
            // Initialize the ui elements for the service settings model
            ExportProgressModel.PropertyChanged +=
                OnExportProgressModelPropertyChanged;

            // Both handlers are removed again in Shutdown; every subscription added here needs a
            // matching removal there.
            ExportProgressModel.QueryBitmapBuffer +=
                OnExportProgressModelQueryBitmapBuffer;

            // The control binds to the view itself, not to the model.
            _userControl.DataContext = this;

            // Call the base class to do the rest of the initialize.
            base.Initialize(info);
        }

        /// <summary>
        /// Called to Shutdown this instance.
        /// </summary>
        /// <remarks>Only called when the view is being destroyed.</remarks>
        public override void Shutdown()
        {
            ExportProgressModel.PropertyChanged -=
                OnExportProgressModelPropertyChanged;

            ExportProgressModel.QueryBitmapBuffer -=
                OnExportProgressModelQueryBitmapBuffer;

            // Call the base class to do the rest of the shutdown.
            base.Shutdown();
        }

        /// <summary>
        /// Creates the child views which this view may want to create.
        /// </summary>
        /// <remarks>Generally called by an IFramework so that the child views are definitely
        /// created before any other framework type logic is called.</remarks>
        public override void CreateChildViews()
        {
            // Call the base class to do the rest of the create child views
            base.CreateChildViews();
        }
        #endregion

        #endregion
    }
}
