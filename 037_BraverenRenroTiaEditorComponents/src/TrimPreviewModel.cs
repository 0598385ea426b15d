/*
 * A preview model for one side of trim editing that adds trim state to GenericPreviewModel,
 * raising a change notification for each property that changes. TrimType drives IsOverTrimPoint
 * and the stored frame flag, and ShowTrimModeFrame also requires IsTrimMode. TrimmedTime is
 * exposed as a rounded frame count whose getter also writes that count into the left or right
 * index on JalreVia.
 */
using System;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;
using Braveren.RenroTia.ElromexTools;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	internal class TrimPreviewModel : GenericPreviewModel, ITrimPreviewModel
	{
		#region Fields

		private uint _trackIndex;
		private MTime _trimmedTime;
		private MTime _trimMonitorPosition;
		private ID _trimObjectId;
		private TrimType _trimType;
		private bool _showTrimModeFrame;
		
		#endregion
		
		
		#region Init
		
		public TrimPreviewModel()
		{
			TrimType = TrimType.None;
		}

		#endregion

		
		#region ShowTrimModeFrame

		protected override void OnPropertyChanged(string PropName) {
			base.OnPropertyChanged(PropName);
			// ShowTrimModeFrame depends on IsTrimMode, so a change to IsTrimMode must also notify
			// ShowTrimModeFrame.
			if (PropName == "IsTrimMode")
				OnPropertyChanged("ShowTrimModeFrame");
		}

		public override bool ShowTrimModeFrame {
			get { return _showTrimModeFrame && this.IsTrimMode; }
		}

		protected void SetShowTrimModeFrame(bool value)
		{
			_showTrimModeFrame = value;
			OnPropertyChanged("ShowTrimModeFrame");
		}

		#endregion
		
		
		#region Properties
		
		public uint TrackIndex
		{
			get { return _trackIndex; }
			set
			{
				if (_trackIndex != value)
				{
					_trackIndex = value;
					OnPropertyChanged("TrackIndex");
				}
			}
		}
		
		public MTime TrimMonitorPosition
		{
			get { return _trimMonitorPosition; }
			set
			{
				if (_trimMonitorPosition != value)
				{
					_trimMonitorPosition = value;
					OnPropertyChanged("TrimMonitorPosition");
				}
			}
		}

		public TrimType TrimType
		{
			get { return _trimType; }
			set
			{
				if (_trimType != value)
				{
					_trimType = value;
					OnPropertyChanged("TrimType");
					OnPropertyChanged("IsOverTrimPoint");
					// The stored frame flag follows whether a trim point is hovered, so it becomes
					// true for any TrimType other than None.
					SetShowTrimModeFrame(IsOverTrimPoint);
				}
			}
		}


		public bool IsOverTrimPoint
		{
			get { return TrimType != TrimType.None; }
		}	
			
		public ID TrimObjectId
		{
			get { return _trimObjectId; }
			set
			{
				if (_trimObjectId != value)
				{
					_trimObjectId = value;
					OnPropertyChanged("TrimObjectId");
				}
			}
		}

		public MTime TrimmedTime
		{
			get { return _trimmedTime; }
			set
			{
				if (_trimmedTime != value)
				{
					_trimmedTime = value;
					OnPropertyChanged("TrimmedTime");
					// Changing the time also notifies TrimmedFrames, which makes bound readers
					// call its getter again.
					OnPropertyChanged("TrimmedFrames");
				}
			}
		}

		public int TrimmedFrames
		{
			get
			{
				// Rounds to the nearest frame: a time of 2.6 frame lengths gives floor(3.1) = 3.
				// An unassigned time gives 0.
				int trimIndex = (TrimmedTime.IsAssigned)
									? (int)Math.Floor((TrimmedTime / VideoFormat.FrameLength) + 0.5f)
									: 0;
				// Reading this property has a side effect: the static JalreVia.leftOrRight flag
				// chooses whether the count goes to trimLeftIndex or trimRightIndex.
				if (Braveren.RenroTia.ElromexTools.JalreVia.leftOrRight)
				{
					Braveren.RenroTia.ElromexTools.JalreVia.trimLeftIndex = (int)trimIndex;
				}
				else
				{
					Braveren.RenroTia.ElromexTools.JalreVia.trimRightIndex = (int)trimIndex;
				}
				return trimIndex;	
			}
		}
		
		#endregion
	}
}
