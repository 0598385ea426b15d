/*
 * Detects regions of interest in an image by running the base analysis with the region-of-interest
 * metadata type and turning the engine's numbers into rectangles. Its metadata is the ROIList
 * itself: availability means a non-empty list, and clearing availability drops the list, which
 * each settings setter does. Analyze clears the list, runs the base analysis unless the type is
 * None, and reports whether Infer produced at least one rectangle.
 */
using System.Collections.Generic;
using System.Windows;

namespace Braveren.TaltaNia
{
	//********************************************************************
	//	ImageROIDetector - Computes regions of interest in the image
	//********************************************************************
	public class ImageROIDetector : ContentAnalyzer, IImageROIDetector
	{
		///---Construction/Destruction
		public ImageROIDetector()
			: base(__id, __name, __description, __contentType)
		{
			_roiType = ROIDetectionType.None;
			_timeInterval = MTime.Zero;
			_frameAspect = 1.0;
			_roiList = null;
		}

		//---Deconstructors
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		//---Data members
		private static ContentAnalyzerIdentifier __id = ContentAnalyzerIdentifier.ImageROIDetector;
		private static string __name = "Image ROI Detector";
		private static string __description =
				"Analyzes Image to detect Region of Interest" +
				" Face Detection & Complexity changes";
		private static ContentType __contentType = ContentType.Image;

		///---Implements IImageROIDetector
		public virtual ROIDetectionType ROIType
		{
			get { return _roiType; }
			set
			{
				// Changing any setting drops the current regions so they are not taken as results
				// of the new settings.
				IsMetadataAvailable = false;
				_roiType = value;
			}
		}

		public virtual MTime TimeInterval
		{
			get { return _timeInterval; }
			set
			{
				IsMetadataAvailable = false;
				_timeInterval = value;
			}
		}

		public virtual double FrameAspect
		{
			get { return _frameAspect; }
			set
			{
				IsMetadataAvailable = false;
				_frameAspect = value;
			}
		}

		public override bool IsMetadataAvailable
		{
			// Availability is derived from the list; setting it true has no effect, and setting it
			// false nulls the list.
			get { return ROIList != null && ROIList.Count > 0; }
			protected set
			{
				if (!value)
					ROIList = null;
			}
		}

		public virtual IList<Rect> ROIList
		{
			get { return _roiList; }
			set { _roiList = value; }
		}

		public override bool Analyze()
		{
			// The base Analyze result is ignored; the answer is read back from ROIList, which
			// Infer fills on the analysis thread.
			IsMetadataAvailable = false;

			// With None nothing runs and the result is always false.
			if (ROIType != ROIDetectionType.None)
				base.Analyze();

			return IsMetadataAvailable;
		}

		public override bool SetContent(string mediaFilePath)
		{
			// Setting the type before binding resets the source processor if it was made for
			// another metadata type.
			MetadataType = SourceProcessorWrapper.RegionOfInterestMetadataType;
			return _SetContentFile(mediaFilePath);
		}

		protected override bool CreateReferenceInnerXMLFromFilePath(string mediaFilePath)
		{
			return CreateFileReferenceInnerXML(mediaFilePath);
		}

		protected override unsafe bool Configure(IUnknown* pSettings)
		{
			return true;
		}

		/// <summary>
		/// The engine gives each region as x, y, width and height, normalized to the frame.
		/// </summary>
		protected override unsafe bool Infer(IUnknown* pMetadata)
		{
			if (pMetadata == null)
				return false;

			List<Rect> roiList = new List<Rect>();
			// Values are taken in groups of four and a trailing partial group is dropped: 10
			// values give two rectangles, and the last two values are ignored.
			for (int i = 0; i + 3 < pMetadata->Count; i += 4)
				roiList.Add(new Rect(pMetadata->Values[i], pMetadata->Values[i + 1], pMetadata->Values[i + 2], pMetadata->Values[i + 3]));
			ROIList = roiList;
			return IsMetadataAvailable;
		}

		//---Data Members
		private ROIDetectionType _roiType;
		private MTime _timeInterval;
		private double _frameAspect;
		private IList<Rect> _roiList;
	}
}
