/*
 * Places the trim handles of one timeline track: arrows at a clip's in or out point, gap arrows
 * and fade markers, each with a bound x position and visibility. Update reads the track's trim
 * selection and keeps only selected clips inside the visible time range. It turns their record
 * times into x positions with GetXFromTime, then raises change notices so bindings fetch the
 * handle brushes again. Those brushes come from application resources and depend on trim mode,
 * edit mode and the clip's ignore-trim flags. Size, visibility, time and model changes all lead to
 * Update.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using System.Windows.Media;
using System.Windows.Markup;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	/// <summary>
	/// This code-behind matches the partner xaml, thus the warning suppression
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1303", Justification = "The control is Microsoft's and does not have the needed support for localization")]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2239", Justification = "Not all properties are serialized")]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1726", Justification = "Other property is used as value")]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822", Justification = "False positive issue with incorrect detection of non-static member being marked as static")]
	public partial class TrimArrowsControl : BasicScrollControl, IBasicControlInfo
	{
		// Members
		Brush _trimHandleTrimBrushRight;
		Brush _trimHandleTrimFocusBrushRight;
		Brush _trimHandleAdjustBrushRight;
		Brush _trimHandleTrimBrushLeft;
		Brush _trimHandleTrimFocusBrushLeft;
		Brush _trimHandleAdjustBrushLeft;
		Brush _trimHandleIgnoreAdjustBrushLeft;
		Brush _trimHandleIgnoreAdjustBrushRight;
		/// <summary>
		/// Set by Update from the selected clip's ignore-trim flags and read only by the brush
		/// getters in trim-move mode. They keep their last value while no clip on that side is
		/// selected in view.
		/// </summary>
		bool _ignoreTrimIn;
		bool _ignoreTrimOut;
		/// <summary>
		/// Positions from GetXFromTime; they keep their last value while the matching handle is
		/// collapsed.
		/// </summary>
		double _arrowLeftX = 0.0;
		double _arrowRightX = 0.0;
		double _leftFadeX = 0.0;
		double _rightFadeX = 0.0;
		/// <summary>
		/// These start Hidden, but Update only ever switches them between Visible and Collapsed.
		/// </summary>
		Visibility _arrowLeftGapVisible = Visibility.Hidden;
		Visibility _arrowLeftVisible = Visibility.Hidden;
		Visibility _arrowRightVisible = Visibility.Hidden;
		Visibility _arrowRightGapVisible = Visibility.Hidden;
		Visibility _leftFadeVisible = Visibility.Hidden;
		Visibility _rightFadeVisible = Visibility.Hidden;

		public TrimArrowsControl ()
		{
			IsWantRefreshHandler = true;
			InitializeComponent();
            // The as cast turns a missing key or a non-brush resource into a null field, so the
            // handle bound to it gets no brush.
            _trimHandleTrimBrushRight = Application.Current.Resources["Skin02_TLTrimhandleRight_Brush"] as Brush;
            _trimHandleTrimFocusBrushRight = Application.Current.Resources["Skin02_TLTrimhandleFocusRight_Brush"] as Brush;
            _trimHandleTrimBrushLeft = Application.Current.Resources["Skin02_TLTrimhandleLeft_Brush"] as Brush;
            _trimHandleTrimFocusBrushLeft = Application.Current.Resources["Skin02_TLTrimhandleFocusLeft_Brush"] as Brush;
            _trimHandleAdjustBrushRight = Application.Current.Resources["Skin02_TLAdjusthandleRight_Brush"] as Brush;
            _trimHandleAdjustBrushLeft = Application.Current.Resources["Skin02_TLAdjusthandleLeft_Brush"] as Brush;
            _trimHandleIgnoreAdjustBrushLeft = Application.Current.Resources["Skin02_TLIgnoreAdjusthandleLeft_Brush"] as Brush;
            _trimHandleIgnoreAdjustBrushRight = Application.Current.Resources["Skin02_TLIgnoreAdjusthandleRight_Brush"] as Brush;
            _ignoreTrimOut = _ignoreTrimIn = false;
         }

		protected override void OnTimeSpanChanged()
		{
			Update();
		}

		protected override void OnStartTimeChanged()
		{
			Update();
		}

		protected override void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Only becoming visible triggers Update; hiding leaves the handle properties as they
			// were.
			if (IsVisible)
			{
				Update();
			}
		}

		protected override void OnSequenceModelChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnSequenceModelChanged(e);
			Update();
		}

		protected override void OnTrackStructureChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnTrackStructureChanged(e);
			Update();
		}

		protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
		{
			base.OnRenderSizeChanged(sizeInfo);
			Update();
		}

		protected override void OnSequenceModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnSequenceModelPropertyChanged(sender, e);
			// Of the model's property changes only IsTrimMode leads to Update, since it switches
			// which brush set the getters return.
			if (e.PropertyName == "IsTrimMode")
			{
				Update();
			}
		}


		//IRefreshHandler
		public override void Refresh(IList<Braveren.TaltaNia.ObjectChangedInfo> changeInfos, ViewChangeStates viewChangeState, bool bForceRefresh)
		{
			// Nothing is refreshed without all three references or while the track structure is
			// inactive. Otherwise Update runs only when the change list touches this control's
			// sequence.
			if (Sequence == null || TrackStructure == null || SequenceModel == null)
				return;
			if (!TrackStructure.IsActive)
                return;

			//update to match sequence
			if (RefreshDetection.IsSequenceInChangedInfos(Sequence, changeInfos))
			{
				Update();
            }
        }


		/// <summary>
		/// Picks the brush for an in-side handle of the kind typ. Without a model the adjust brush
		/// is used. In trim mode the focus brush is returned only when the sequence's trim focus is
		/// on this track, at the In position, and shares a bit with typ. For example, a Rec focus
		/// at In highlights the Rec arrow but not the fade marker. Outside trim mode, trim-move
		/// shows the ignore brush when the clip ignores its trim, trim-roll shows the adjust brush,
		/// and any other mode shows the plain trim brush.
		/// </summary>
		Brush GetLeftBrush(TrimType typ)
        {
			if (SequenceModel == null)
				return _trimHandleAdjustBrushLeft;
			if ((SequenceModel as ITimelineModel).IsTrimMode)
			{
				uint trackIndex;
				uint clipIndex;
				TrimType type;
				TrimPosition position;
				Sequence.GetTrimFocus(out trackIndex, out clipIndex, out type, out position);
				if (trackIndex == TrackStructure.TrackIndex
					&& position == TrimPosition.In
					&& (type & typ) > 0)
				{
					return _trimHandleTrimFocusBrushLeft;
				}
				return _trimHandleTrimBrushLeft;
			}
			// In/Out points change from triangle to semicircle when you place the cursor over the controls
			switch ((SequenceModel as ITimelineModel).TimelineEditModes)	
			{
				case TimelineEditModes.trimMove:
					if (_ignoreTrimIn)
						return _trimHandleIgnoreAdjustBrushLeft;
					else
						return _trimHandleAdjustBrushLeft;
				case TimelineEditModes.trimRoll:
					return _trimHandleAdjustBrushLeft;
				default:
					return _trimHandleTrimBrushLeft;
			}				
        }

		/// <summary>
		/// Mirrors GetLeftBrush for the out side: it matches TrimPosition.Out and reads
		/// _ignoreTrimOut.
		/// </summary>
		Brush GetRightBrush(TrimType typ)
		{
			if (SequenceModel == null)
				return _trimHandleAdjustBrushRight;
			if ((SequenceModel as ITimelineModel).IsTrimMode)
			{
				uint trackIndex;
				uint clipIndex;
				TrimType type;
				TrimPosition position;
				Sequence.GetTrimFocus(out trackIndex, out clipIndex, out type, out position);
				if (trackIndex == TrackStructure.TrackIndex
					&& position == TrimPosition.Out
					&& (type & typ) > 0)
				{
					return _trimHandleTrimFocusBrushRight;
				}
				return _trimHandleTrimBrushRight;
			}

			// In/Out points change from triangle to semicircle when you place the cursor over the controls
			switch ((SequenceModel as ITimelineModel).TimelineEditModes)
			{
				case TimelineEditModes.trimMove:
					if (_ignoreTrimOut)
						return _trimHandleIgnoreAdjustBrushRight;
					else
						return _trimHandleAdjustBrushRight;
				case TimelineEditModes.trimRoll:
					return _trimHandleAdjustBrushRight;
				default:
					return _trimHandleTrimBrushRight;
			}	
		}

		/// <summary>
		/// The six brush properties have no backing field. Each read recomputes the brush from the
		/// current mode, focus and ignore flags.
		/// </summary>
		public Brush TrimhandleBrushLeft
		{
			get { return GetLeftBrush(TrimType.Rec); }
		}

		public Brush TrimhandleFadeBrushLeft
		{
			get { return GetLeftBrush(TrimType.Fade); }
		}

		public Brush TrimhandleGapBrushLeft
		{
			get { return GetLeftBrush(TrimType.Gap); }
		}

		public Brush TrimhandleBrushRight
		{
			get { return GetRightBrush(TrimType.Rec); }
		}

		public Brush TrimhandleFadeBrushRight
		{
			get { return GetRightBrush(TrimType.Fade); }
		}

		public Brush TrimhandleGapBrushRight
		{
			get { return GetRightBrush(TrimType.Gap); }
		}

		void Update()
		{
            // With no track, or an empty or reversed visible range, nothing is placed and every
            // handle property keeps its previous value.
            if (Track == null || VisibleStartTime >= VisibleEndTime)
				return;

			bool trimOut = false;
			double trimTimeOut = 0;
			bool trimIn = false;
			double trimTimeIn = 0;
			bool gapOut = false;
			bool gapIn = false;
			bool fadeIn = false;
			double fadeTimeIn = 0;
			bool fadeOut = false;
			double fadeTimeOut = 0;

			// do not use GetSurroundingClipIndices!
			// because of trimming between a clip and the slug after the last clip
			// the function returns the last clip that is before visible end time!
			uint clipIndexBegin;
			uint clipIndexEnd;
			// The checks below treat clipIndexBegin as inclusive and clipIndexEnd as exclusive.
			// With a range of 3 to 7, a selection on clip 7 gets no handle.
			Track.GetRange(VisibleStartTime, VisibleEndTime, out clipIndexBegin, out clipIndexEnd);
			// Decide whether arrows/fades need to be displayed


			bool hasTransition;
			uint trimInClipIdx;
			TrimType trimInType;
			uint trimOutClipIdx;
			TrimType trimOutType;
			// These ref values are shared by both transition lookups below, so the out-side call
			// starts from whatever the in-side call left in them.
			double transitionRule = 0.0;
			double transitionCenter = 0.0;
			double transitionOffsetDb = 0.0;
			bool transitionInEdit = false;

			// When there is no trim selection, every flag stays false and all handles are
			// collapsed below.
			if (Track.Trim_GetSelection(out trimInClipIdx, out trimInType, out trimOutClipIdx, out trimOutType))
			{
				if (clipIndexBegin <= trimInClipIdx && trimInClipIdx < clipIndexEnd)
				{

					// The fade bit is tested on its own, so one selection can show a fade marker
					// and an arrow together. Gap is tested before Rec, so a type with both bits
					// shows only the gap arrow.
					if ((trimInType & TrimType.Fade) > 0) 
					{
						fadeIn = true;

						double fadeTime = Track.GetRecFadeIn(trimInClipIdx);
						if (Track.GetClipTransitionIn(trimInClipIdx, ref transitionRule,
							ref transitionCenter, ref transitionOffsetDb, ref transitionInEdit))
						{
							// A transition shifts the fade marker by its rule plus center. A fade
							// at 10.0 with rule 1.5 and center 0.5 is placed at 12.0.
							fadeTimeIn = fadeTime + transitionRule + transitionCenter;
						}
						else
						{
							fadeTimeIn = fadeTime;
						}
					}

					if ((trimInType & TrimType.Gap) > 0)
					{
						gapIn = true;
						// An in-side gap arrow sits at the clip's end, record in plus duration,
						// and uses the clip's ignore-trim-out flag because that edge is the one
						// being moved.
						trimTimeIn = Track.GetRecIn(trimInClipIdx) + Track.GetDuration(trimInClipIdx);
						_ignoreTrimIn = Track.IsIgnoreTrimOut(trimInClipIdx);
					}
					else if ((trimInType & TrimType.Rec) > 0)
					{
						trimIn = true;
						// A plain in trim sits at the clip's record-in point and uses its
						// ignore-trim-in flag.
						trimTimeIn = Track.GetRecIn(trimInClipIdx);
						_ignoreTrimIn = Track.IsIgnoreTrimIn(trimInClipIdx);
					}
				}
				if (clipIndexBegin <= trimOutClipIdx && trimOutClipIdx < clipIndexEnd)
				{
					if ((trimOutType & TrimType.Fade) > 0)
					{
						fadeOut = true;

						double fadeTime = Track.GetRecFadeOut(trimOutClipIdx);
						if (Track.GetClipTransitionOut(trimOutClipIdx, ref transitionRule,
							ref transitionCenter, ref transitionOffsetDb, ref transitionInEdit))
						{
							fadeTimeOut = fadeTime + transitionRule + transitionCenter;
						}
						else
						{
							fadeTimeOut = Track.GetRecFadeOut(trimOutClipIdx);
						}
					}

					if ((trimOutType & TrimType.Gap) > 0)
					{
						gapOut = true;
						// An out-side gap mirrors the in side: the arrow sits at the clip's record
						// in and uses its ignore-trim-in flag.
						trimTimeOut = Track.GetRecIn(trimOutClipIdx);
						_ignoreTrimOut = Track.IsIgnoreTrimIn(trimOutClipIdx);
					}
					else if ((trimOutType & TrimType.Rec) > 0)
					{
						trimOut = true;
						// A plain out trim sits at the clip's end. A clip recorded in at 40 with
						// duration 12 puts the arrow at 52.
						trimTimeOut = Track.GetRecIn(trimOutClipIdx) + Track.GetDuration(trimOutClipIdx);
						_ignoreTrimOut = Track.IsIgnoreTrimOut(trimOutClipIdx);
					}
				}
			}


			// Update properties of right arrow display
			if (trimOut)
			{
				ArrowRightVisible = Visibility.Visible;
				// trimOut and gapOut are never both true because of the else-if above, so the
				// plain and gap arrows can share ArrowRightX.
				ArrowRightX = GetXFromTime(trimTimeOut);
			}
			else
			{
				ArrowRightVisible = Visibility.Collapsed;
			}
			if (gapOut)
			{
				ArrowRightGapVisible = Visibility.Visible;
				ArrowRightX = GetXFromTime(trimTimeOut);
			}
			else
			{
				ArrowRightGapVisible = Visibility.Collapsed;
			}

			// Update properties of left arrow display
			if (trimIn)
			{
				// As on the right, trimIn and gapIn are exclusive, so the plain and gap arrows
				// share ArrowLeftX.
				ArrowLeftVisible = Visibility.Visible;
				ArrowLeftX = GetXFromTime(trimTimeIn);
			}
			else
			{
				ArrowLeftVisible = Visibility.Collapsed;
			}
			if (gapIn)
			{
				ArrowLeftGapVisible = Visibility.Visible;
				ArrowLeftX = GetXFromTime(trimTimeIn);
			}
			else
			{
				ArrowLeftGapVisible = Visibility.Collapsed;
			}

			// Update fade properties
			if (fadeIn)
			{
				LeftFadeVisible = Visibility.Visible;
				LeftFadeX = GetXFromTime(fadeTimeIn);
			}
			else
			{
				LeftFadeVisible = Visibility.Collapsed;
			}
			if (fadeOut)
			{
				RightFadeVisible = Visibility.Visible;
				RightFadeX = GetXFromTime(fadeTimeOut);
			}
			else
			{
				RightFadeVisible = Visibility.Collapsed;
			}

			// These notices make bindings call the brush getters again for the new mode, focus and
			// ignore flags. They are raised on every Update that passes its guard, even when
			// nothing changed.
			OnPropertyChanged("TrimhandleBrushRight");
			OnPropertyChanged("TrimhandleFadeBrushRight");
			OnPropertyChanged("TrimhandleGapBrushRight");
			OnPropertyChanged("TrimhandleBrushLeft");
			OnPropertyChanged("TrimhandleFadeBrushLeft");
			OnPropertyChanged("TrimhandleGapBrushLeft");
		}


		/// <summary>
		/// Each setter notifies only when the value differs by exact comparison, so an Update that
		/// yields the same layout raises no position or visibility notices.
		/// </summary>
		public double ArrowLeftX
		{
			get { return _arrowLeftX; }
			set
			{
				if (_arrowLeftX != value)
				{
					_arrowLeftX = value;
					OnPropertyChanged("ArrowLeftX");
				}
			}
		}

		public double ArrowRightX
		{
			get { return _arrowRightX; }
			set
			{
				if (_arrowRightX != value)
				{
					_arrowRightX = value;
					OnPropertyChanged("ArrowRightX");
				}
			}
		}

		public Visibility ArrowLeftGapVisible
		{
			get { return _arrowLeftGapVisible; }
			set
			{
				if (_arrowLeftGapVisible != value)
				{
					_arrowLeftGapVisible = value;
					OnPropertyChanged("ArrowLeftGapVisible");
				}
			}
		}

		public Visibility ArrowLeftVisible
		{
			get { return _arrowLeftVisible; }
			set
			{
				if (_arrowLeftVisible != value)
				{
					_arrowLeftVisible = value;
					OnPropertyChanged("ArrowLeftVisible");
				}
			}
		}

		public Visibility ArrowRightVisible
		{
			get { return _arrowRightVisible; }
			set
			{
				if (_arrowRightVisible != value)
				{
					_arrowRightVisible = value;
					OnPropertyChanged("ArrowRightVisible");
				}
			}
		}

		public Visibility ArrowRightGapVisible
		{
			get { return _arrowRightGapVisible; }
			set
			{
				if (_arrowRightGapVisible != value)
				{
					_arrowRightGapVisible = value;
					OnPropertyChanged("ArrowRightGapVisible");
				}
			}
		}

		public Visibility LeftFadeVisible
		{
			get { return _leftFadeVisible; }
			set
			{
				if (_leftFadeVisible != value)
				{
					_leftFadeVisible = value;
					OnPropertyChanged("LeftFadeVisible");
				}
			}
		}

		public double LeftFadeX
		{
			get { return _leftFadeX; }
			set
			{
				if (_leftFadeX != value)
				{
					_leftFadeX = value;
					OnPropertyChanged("LeftFadeX");
				}
			}
		}

		public Visibility RightFadeVisible
		{
			get { return _rightFadeVisible; }
			set
			{
				if (_rightFadeVisible != value)
				{
					_rightFadeVisible = value;
					OnPropertyChanged("RightFadeVisible");
				}
			}
		}

		public double RightFadeX
		{
			get { return _rightFadeX; }
			set
			{
				if (_rightFadeX != value)
				{
					_rightFadeX = value;
					OnPropertyChanged("RightFadeX");
				}
			}
		}
	}
}
