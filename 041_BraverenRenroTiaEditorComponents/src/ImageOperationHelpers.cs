/*
 * Renders an image through an editing pipeline in stages, and writes a bitmap to disk for
 * debugging. A caller sets the source bitmap, the user and current operation lists, and the
 * preview scale and crop. It then calls TransformPreview or RenderBeforeImage and reads the frozen
 * result; both methods log the thread ID. TransformPreview keeps each stage's bitmap (UserImage,
 * PreviewImage, ResultImage), so a later call with a later StartPoint can reuse them instead of
 * redoing the user operations or the scaling. On OutOfMemoryException the source is halved in each
 * dimension and the preview is rendered again.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Effects;
using Braveren.AppFramework;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
	public class ImageViewer
	{
		/// <summary>
		/// Chooses the first pipeline stage to run. Values up to StartAtPreviewScaling redo the
		/// scale and crop; any later value reuses PreviewImage. RenderBeforeImage overwrites this
		/// field, and TransformPreview lowers it when the stage it would reuse has no bitmap yet.
		/// </summary>
		public ImageViewerStartPoint StartPoint;
		private BitmapSource _source;
		public BitmapSource Source { set { _source = value; } }

		private ImageOperations _UserOperations = new ImageOperations();
		/// <summary>
		/// Null resets this to an empty list. TransformPreview edits the held list in place,
		/// replacing or disabling entries that CurrentOperations also holds, so assign it again to
		/// start over from the caller's operations.
		/// </summary>
		public ImageOperations UserOperations
		{
			set
			{
				if (value == null)
				{
					_UserOperations = new ImageOperations();
				}
				else
				{
					_UserOperations = value.Clone();	// Clone, to avoid extenal changes during the work inside
				}
			}
		}
		private ImageOperations _CurrentOperations = new ImageOperations();
		/// <summary>
		/// Operations layered on top of the user's. TransformPreview removes the entries it moves
		/// into UserOperations, applies the geometric ones to the preview, and runs the rest as
		/// effects.
		/// </summary>
		public ImageOperations CurrentOperations
		{
			set
			{
				if (value == null)
				{
					_CurrentOperations = new ImageOperations();
				}
				else
				{
					_CurrentOperations = value.Clone();	// Clone, to avoid extenal changes during the work inside
				}
			}
		}

		private BitmapSource _UserImage;
		public BitmapSource UserImage { get { return _UserImage; } set { _UserImage = value; } }

		private ScaleTransform _scale;
		/// <summary>
		/// Freezing makes the transform read-only, and a frozen Freezable may be read from any
		/// thread. Null cannot be assigned, because Freeze is called on the value.
		/// </summary>
		public ScaleTransform PreviewScale { set { _scale = value; _scale.Freeze(); } }

		private Rect _PreviewCrop = new Rect(0, 0, 0, 0);
		/// <summary>
		/// A width of zero, the default, means no preview crop. Other values are truncated to whole
		/// pixels and clipped to the scaled image.
		/// </summary>
		public Rect PreviewCrop { set { _PreviewCrop = value; } }

		public Rect TargetRect = Rect.Empty;

		/// <summary>
		/// Passed to every GeometricProcessingHelper; RenderBeforeImage sets it back to true before
		/// use.
		/// </summary>
		public bool WantFinalClipping = true;

		private BitmapSource _PreviewImage;
		/// <summary>
		/// Set by TransformPreview after scaling and cropping. A caller may also supply it,
		/// together with a StartPoint past StartAtPreviewScaling, to skip those stages.
		/// </summary>
		public BitmapSource PreviewImage { get { return _PreviewImage; } set { _PreviewImage = value; } }

		private BitmapSource _ResultImage;
		public BitmapSource ResultImage { get { return _ResultImage; } }

		/// <summary>
		/// Builds a plain Bgr32 copy of the source after the user operations' geometric processing
		/// and the preview scale and crop. No effects and no CurrentOperations are applied. It
		/// always starts from the user operations and stores no UserImage or PreviewImage.
		/// </summary>
		public void RenderBeforeImage()
		{
			ResDebug.wPrintf(RD.User, RD.PIMMessage, "ImageViewer.RenderBeforeImage in thread " + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString() + "\n");

			if (Cancel)
			{
				ResDebug.wPrintf(RD.User, RD.PIMMessage, "ImageViewer.RenderBeforeImage cancelled.\n");
				return;
			}

			BitmapSource result = _source;

			StartPoint = ImageViewerStartPoint.StartAtUserOperations;
			WantFinalClipping = true;

			try
			{
				// User finish
				if (StartPoint == ImageViewerStartPoint.StartAtUserOperations)
				{
					ResDebug.wPrintf(RD.User, RD.PIMMessage, "ImageViewer.RenderBeforeImage: Apply geo \n");
					GeometricProcessingHelper g = new GeometricProcessingHelper(_UserOperations, new Size(result.PixelWidth, result.PixelHeight), WantFinalClipping);
					result = g.Apply(result);
				}

				// crop special for preview
				// Scale
				if (StartPoint <= ImageViewerStartPoint.StartAtPreviewScaling)
				{
					if (_scale != null)
					{
						if (_scale.ScaleX != 1 || _scale.ScaleY != 1)
						{
							// Scale factors as whole percentages, used only for the log; for
							// example, 0.5 gives 50.
							int ix = (int)(_scale.ScaleX * 100);
							int iy = (int)(_scale.ScaleY * 100);
							ResDebug.wPrintf(RD.User, RD.PIMMessage, "ImageViewer.RenderBeforeImage Preview Scale (" + ix.ToString() + "," + iy.ToString() + ")\n");
							result = new TransformedBitmap(result, _scale);
						}
					}

					// Crop
					if (_PreviewCrop.Width != 0)
					{
						ResDebug.wPrintf(RD.User, RD.PIMMessage, "ImageViewer.RenderBeforeImage Preview Crop (" + _PreviewCrop.X.ToString() + "," + _PreviewCrop.Y.ToString() + "," + _PreviewCrop.Width.ToString() + "," + _PreviewCrop.Height.ToString() + ")\n");
						Int32Rect rect = new Int32Rect((int)_PreviewCrop.X, (int)_PreviewCrop.Y, (int)_PreviewCrop.Width, (int)_PreviewCrop.Height);
						// Clamps the crop to the bitmap. On an 800-pixel-wide image, X 700 with
						// width 200 becomes width 100, so CroppedBitmap gets an area inside its
						// source.
						if (rect.Width + rect.X > result.PixelWidth)
							rect.Width = result.PixelWidth - rect.X;
						if (rect.Height + rect.Y > result.PixelHeight)
							rect.Height = result.PixelHeight - rect.Y;

						result = new CroppedBitmap(result, rect);
					}
					result.Freeze();
				}

				if (StartPoint > ImageViewerStartPoint.StartAtPreviewScaling)
					result = _PreviewImage;

				// create result image from Result rect
				ResDebug.wPrintf(RD.User, RD.PIMMessage, "ImageViewer.RenderBeforeImage Copy result\n");

				// The stride assumes 4 bytes per pixel to match Bgr32. A 640×480 result gives a
				// stride of 2560 and a buffer of 1,228,800 bytes.
				int stride = result.PixelWidth * 4;
				byte[] pixels = new byte[result.PixelHeight * stride];
				result.CopyPixels(pixels, stride, 0);

				// Creating a new bitmap from the copied pixels detaches the result from the chain
				// of transformed and cropped bitmaps.
				_ResultImage =
					BitmapSource.Create(result.PixelWidth, result.PixelHeight,
						result.DpiX, result.DpiY, PixelFormats.Bgr32, null, pixels, stride);

				_ResultImage.Freeze();
			}
			catch (System.OutOfMemoryException)
			{
				try
				{
					ResDebug.wPrintf(RD.User, RD.Error, "ImageViewer.RenderBeforeImage EXCEPTION OutOfMemory: reduce source image size\n");
					// Halves the source in both dimensions and keeps that smaller source for later
					// renders. It then renders again through TransformPreview, whose output
					// becomes ResultImage.
					ScaleTransform scaleT = new ScaleTransform(0.5, 0.5);
					_source = new TransformedBitmap(_source, scaleT);
					_source.Freeze();
					TransformPreview();
					result = ResultImage;
				}
				catch (Exception exception)
				{
					ResDebug.wPrintf(RD.User, RD.Error, "ImageViewer.RenderBeforeImage EXCEPTION while reducing source image size\n" + exception.ToString() + "\n");
				}
			}
			catch (Exception ex)
			{
				ResDebug.wPrintf(RD.User, RD.Error, "ImageViewer.RenderBeforeImage EXCEPTION " + ex.ToString() + "\n");
			}

			ResDebug.wPrintf(RD.User, RD.PIMMessage, "ImageViewer.RenderBeforeImage in thread " + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString() + " finished.\n");
		}
	

		/// <summary>
		/// Runs the pipeline from StartPoint. The user operations go into UserImage: extracted
		/// effects, then geometry, then the user's and current operations' remaining extracted
		/// effects. The preview scale and crop go into PreviewImage. The current operations'
		/// geometry and effects go into ResultImage. Each stage is frozen, so a later call can
		/// start at a later stage. Any failure other than a recovered OutOfMemoryException leaves
		/// ResultImage null.
		/// </summary>
		public void TransformPreview()
		{
			ResDebug.wPrintf(RD.User, RD.PIMMessage, "ImageViewer.TransformPreview in thread " + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString() + "\n");

			if (Cancel)
			{
				ResDebug.wPrintf(RD.User, RD.PIMMessage, "ImageViewer.TransformPreview cancelled.\n");
				return;
			}
			ResDebug.wPrintf(RD.User, RD.PIMMessage, "ImageViewer.TransformPreview StartPoint: " + StartPoint.ToString() + " \n");

			BitmapSource result = _source;
			try
			{
				// Without a stored UserImage there is nothing to reuse, so the run starts from the
				// user operations.
				if (_UserImage == null)
					StartPoint = ImageViewerStartPoint.StartAtUserOperations;

				// User finish
				if (StartPoint == ImageViewerStartPoint.StartAtUserOperations)
				{
					#region before geo processing
					ImageOperations extractedFinishNonGeo;
					extractedFinishNonGeo = _UserOperations.CreateExtractedNonGeoProcessing(true);

					// Walks CurrentOperations backwards so that RemoveAt does not shift entries
					// not yet visited. Take a current operation whose ID matches an ImageOperator
					// in UserOperations. If the latest such entry's index is below the count of
					// extracted operations, that entry is replaced by a clone and the operation
					// leaves CurrentOperations; otherwise that user entry is disabled.
					for (int i = _CurrentOperations.Count - 1; i >= 0; --i)
					{
						IImageOperator currIFO = _CurrentOperations[i];
						int iFind = _UserOperations.GetLatestInstanceIndex(currIFO.ID);
						if (iFind != -1 && _UserOperations[iFind] is ImageOperator)
						{
							if (iFind < extractedFinishNonGeo.Count)
							{
								_UserOperations[iFind] = currIFO.Clone();
								_CurrentOperations.RemoveAt(i);
							}
							else
							{
								_UserOperations[iFind].IsUserDisabled = true;
							}
						}
					}

					// Extracted again because the loop may have replaced entries of
					// UserOperations.
					extractedFinishNonGeo = _UserOperations.CreateExtractedNonGeoProcessing(true);
					if (extractedFinishNonGeo.Count != 0)
					{
						ResDebug.wPrintf(RD.User, RD.PIMMessage, "ImageViewer.TransformPreview RTFx before geo\n");
						Braveren.TaltaNia.RTFx2Wrapper _RTFx2Runner;
						_RTFx2Runner = new Braveren.TaltaNia.RTFx2Wrapper();
						_RTFx2Runner.InitJob();
						// Each extracted operation must be an RTFxImageOperator. For any other
						// type the as-cast yields null and the call throws, so the outer catch
						// leaves ResultImage null.
						foreach (ImageOperator effect in extractedFinishNonGeo)
						{
							_RTFx2Runner.AddEffectToJob((effect as RTFxImageOperator).GetRTFxEffect());
						}
						_RTFx2Runner.RunJob(result, ref result);
						_RTFx2Runner.CleanJob();
					}

					// Geometry uses the size of the effects' output, not of the original source.
					GeometricProcessingHelper g = new GeometricProcessingHelper(_UserOperations, new Size(result.PixelWidth, result.PixelHeight), WantFinalClipping);
					result = g.Apply(result);

					_UserImage = result;
					#endregion

					#region afer geo processing
					ImageOperations originalFinishNonGeo;
					originalFinishNonGeo = _UserOperations.CreateExtractedNonGeoProcessing(false);

					ImageOperations currentNonGeo;
					currentNonGeo = _CurrentOperations.CreateExtractedNonGeoProcessing(false, false);

					if (originalFinishNonGeo.Count + currentNonGeo.Count > 0)
					{
						ResDebug.wPrintf(RD.User, RD.PIMMessage, "ImageViewer.TransformPreview RTFx after geo\n");
						Braveren.TaltaNia.RTFx2Wrapper _RTFx2Runner;
						_RTFx2Runner = new Braveren.TaltaNia.RTFx2Wrapper();
						_RTFx2Runner.InitJob();
						foreach (ImageOperator effect in originalFinishNonGeo)
						{
							_RTFx2Runner.AddEffectToJob((effect as RTFxImageOperator).GetRTFxEffect());
						}
						foreach (ImageOperator effect in currentNonGeo)
						{
							_RTFx2Runner.AddEffectToJob((effect as RTFxImageOperator).GetRTFxEffect());
						}
						// Both effect sets run in one job on UserImage. UserImage is replaced only
						// when the job reports success; otherwise it keeps the geometric result.
						if (_RTFx2Runner.RunJob(_UserImage, ref result))
						{
							_UserImage = result;
						}
						_RTFx2Runner.CleanJob();
					}
					#endregion
				}
				// Frozen so it can serve as the starting bitmap on later calls and be read from
				// other threads.
				_UserImage.Freeze();
				result = _UserImage;

				// check start conditions
				if (_PreviewImage == null && StartPoint > ImageViewerStartPoint.StartAtPreviewScaling)
					StartPoint = ImageViewerStartPoint.StartAtPreviewScaling;

				// crop special for preview
				// Scale
				if (StartPoint <= ImageViewerStartPoint.StartAtPreviewScaling)
				{
					if (_scale != null)
					{
						if (_scale.ScaleX != 1 || _scale.ScaleY != 1)
						{
							int ix = (int)(_scale.ScaleX * 100);
							int iy = (int)(_scale.ScaleY * 100);
							ResDebug.wPrintf(RD.User, RD.PIMMessage, "ImageViewer.TransformPreview Preview Scale (" + ix.ToString() + "," + iy.ToString() + ")\n");
							result = new TransformedBitmap(result, _scale);
						}
					}

					// Crop
					if (_PreviewCrop.Width != 0)
					{
						ResDebug.wPrintf(RD.User, RD.PIMMessage, "ImageViewer.TransformPreview Preview Crop (" + _PreviewCrop.X.ToString() + "," + _PreviewCrop.Y.ToString() + "," + _PreviewCrop.Width.ToString() + "," + _PreviewCrop.Height.ToString() + ")\n");
						Int32Rect rect = new Int32Rect((int)_PreviewCrop.X, (int)_PreviewCrop.Y, (int)_PreviewCrop.Width, (int)_PreviewCrop.Height);
						if (rect.Width + rect.X > result.PixelWidth)
							rect.Width = result.PixelWidth - rect.X;
						if (rect.Height + rect.Y > result.PixelHeight)
							rect.Height = result.PixelHeight - rect.Y;

						result = new CroppedBitmap(result, rect);
					}
					// Stored and frozen for reuse by calls whose StartPoint is past the scaling
					// stage.
					_PreviewImage = result;
					_PreviewImage.Freeze();
				}

				// effekt nach crop / Scale auf vorschau zuschneiden
				result = _PreviewImage;

				GeometricProcessingHelper c;
				// Sized from the preview bitmap, not from UserImage, so the current geometry works
				// on the scaled and cropped image.
				c = new GeometricProcessingHelper(_CurrentOperations, new Size(result.PixelWidth, result.PixelHeight), WantFinalClipping);
				_ResultImage = c.Apply(result);

				result = _ResultImage;

				ImageOperations extractedCurrentNonGeo;
				extractedCurrentNonGeo = _CurrentOperations.CreateExtractedNonGeoProcessing(true, true);
				if (extractedCurrentNonGeo.Count > 0)
				{
					ResDebug.wPrintf(RD.User, RD.PIMMessage, "ImageViewer.TransformPreview RTFx CurrentOperation\n");
					Braveren.TaltaNia.RTFx2Wrapper _RTFx2Runner;
					_RTFx2Runner = new Braveren.TaltaNia.RTFx2Wrapper();
					_RTFx2Runner.InitJob();
					foreach (ImageOperator effect in extractedCurrentNonGeo)
					{
						_RTFx2Runner.AddEffectToJob((effect as RTFxImageOperator).GetRTFxEffect());
					}
					// Writes into ResultImage by ref, and result follows it only on success. The
					// assignment after the try makes ResultImage equal result in either case.
					if (_RTFx2Runner.RunJob(result, ref _ResultImage))
					{
						result = _ResultImage;
					}
					_RTFx2Runner.CleanJob();
				}
			}
			catch (System.OutOfMemoryException)
			{
				try
				{
					ResDebug.wPrintf(RD.User, RD.Error, "ImageViewer.TransformPreview EXCEPTION OutOfMemory: reduce source image size\n");
					ScaleTransform scaleT = new ScaleTransform(0.5, 0.5);
					_source = new TransformedBitmap(_source, scaleT);
					_source.Freeze();
					// A recursive retry: a repeated OutOfMemoryException inside it halves the
					// source again. The image keeps shrinking until a render succeeds or another
					// exception ends the retries.
					TransformPreview();
					result = ResultImage;
				}
				catch (Exception exception)
				{
					ResDebug.wPrintf(RD.User, RD.Error, "ImageViewer.TransformPreview EXCEPTION while reducing source image size\n" + exception.ToString() + "\n");
					result = null;
				}
			}
			catch (Exception ex)
			{
				ResDebug.wPrintf(RD.User, RD.Error, "ImageViewer.TransformPreview EXCEPTION " + ex.ToString() + "\n");
				result = null;
			}

			// Also runs after a caught exception. result is then null, so no partial stage is
			// kept as the result.
			_ResultImage = result;
			if (_ResultImage != null)
				_ResultImage.Freeze();

			ResDebug.wPrintf(RD.User, RD.PIMMessage, "ImageViewer.TransformPreview in thread " + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString() + " finished.\n");
		}

		/// <summary>
		/// Releases the bitmaps and Tag, while the operations, scale, crop and StartPoint stay set.
		/// A new Source must be assigned before rendering again, since both render paths read its
		/// pixel size.
		/// </summary>
		public void Clean()
		{
            ResDebug.wPrintf(RD.User, RD.PIMMessage, "ImageViewer.Clean\n");

			_source = null;
			_UserImage = null;
			_PreviewImage = null;
			_ResultImage = null;
			Tag = null;
		}
		public object Tag;

		/// <summary>
		/// Read only on entry to each render method, so a render already running is not stopped.
		/// </summary>
		public bool Cancel;
	}

	internal class DebugImageOut
	{
		/// <summary>
		/// Writes img as a BMP file, creating or overwriting filename; does nothing if either
		/// argument is null.
		/// </summary>
		public DebugImageOut(BitmapSource img, string filename)
		{
			if (img == null || filename == null)
				return;

			//save
			System.IO.FileStream   outStream   =   new   System.IO.FileStream(filename,   System.IO.FileMode.Create);
			BmpBitmapEncoder enc = new BmpBitmapEncoder();
			enc.Frames.Add(BitmapFrame.Create(img));
			enc.Save(outStream);
			outStream.Close();
		}
	}

}
