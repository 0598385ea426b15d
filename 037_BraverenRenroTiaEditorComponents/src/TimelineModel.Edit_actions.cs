/*
 * Edit-action handlers of the timeline model: each takes an action type, a parameter object and a
 * testOnly flag, and returns a result whose CanDo tells the caller whether the action applies.
 * Show always returns success at once. Any other type starts from the error result and fills in
 * CanDo. Copy handlers fetch a clipboard object from the sequence or track and put it on the
 * clipboard as a non-serialized DataObject. Command handlers create a sequence command, bind it to
 * the sequence and an edit mode, and run it through ExecuteCommand, which receives whether the
 * action is Do and whether it is only a test. Cut handlers chain a copy handler with the matching
 * delete handler.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;
using Braveren.AppFramework;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	public partial class TimelineModel : ITimelineModel
	{
		#region Edit_action
		// Transition
		IEditActionResult DoEditAction_copyTransition(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
		{
			// Show only asks whether the menu entry should appear, so it succeeds without looking
			// at the track.
			if (actionType == EditActionType.Show) return EditActionResultBase.SuccessResult;

			IEditActionResult result = EditActionResultBase.ErrorResult;

			EditActionParameterCopyTransition param = parameter as EditActionParameterCopyTransition;

			ITrack track = Sequence.GetTrack(param.TrackIndex);
			// CanDo depends only on the track existing, not on the clip having a transition, so a
			// test can report success even when nothing is copied later.
			result.CanDo = (track != null);
			if (testOnly) return result;

			if (track != null)
			{
				IClipboardObject clipboardObject;
				// Any type other than FadeIn, including All, copies the fade-out of the clip.
				if (param.TransitionType == TransitionType.FadeIn)
				{
					clipboardObject = track.GetFadeInClipboard(param.ClipIndex);
				}
				else
				{
					clipboardObject = track.GetFadeOutClipboard(param.ClipIndex);
				}

				if (clipboardObject != null)
				{
					DataObject obj = new DataObject();
					// The object is stored in the private clipboard format, so only code that
					// reads this format can paste it.
					DataObjectHelper.SetDataNonSerialized(obj, DragDropFormats.Braveren_PinnacleServices_IClipboardObject, clipboardObject);
					ClipboardWrapper.SetDataObject(obj);
				}
			}
			return result;
		}

		/// <summary>
		/// Resolves which concrete fade to ripple, then runs the ripple command only when more than
		/// one clip is selected and a concrete type was found; otherwise the error result is
		/// returned.
		/// </summary>
		IEditActionResult DoEditAction_rippleTransition(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
		{
			if (actionType == EditActionType.Show) return EditActionResultBase.SuccessResult;

			IEditActionResult result = EditActionResultBase.ErrorResult;

			EditActionParameterCopyTransition param = parameter as EditActionParameterCopyTransition;

			ITrack track = Sequence.GetTrack(param.TrackIndex);
			if (track == null)
				return result;

			TransitionType type = param.TransitionType;
			uint clipIndex = param.ClipIndex;
			// All picks the first existing fade in this order: this clip's fade-in, its fade-out,
			// the next clip's fade-in, the previous clip's fade-out. Example: clip 3 has neither
			// fade, clip 4 exists and has a fade-in, so the command gets clip 4 and FadeIn. If
			// none exists, type stays All and no command is built.
			if (param.TransitionType == TransitionType.All)
			{
				if (track.GetFadeIn(param.ClipIndex) != null)
				{
					clipIndex = param.ClipIndex;
					type = TransitionType.FadeIn;
				}
				else if (track.GetFadeOut(param.ClipIndex) != null)
				{
					clipIndex = param.ClipIndex;
					type = TransitionType.FadeOut;
				}
				else if (param.ClipIndex + 1 < track.GetClipCount() && track.GetFadeIn(param.ClipIndex + 1) != null)
				{
					clipIndex = param.ClipIndex + 1;
					type = TransitionType.FadeIn;
				}
				else if (param.ClipIndex > 0 && track.GetFadeOut(param.ClipIndex - 1) != null)
				{
					clipIndex = param.ClipIndex - 1;
					type = TransitionType.FadeOut;
				}
			}
			else if (type == TransitionType.FadeIn)
			{
				// A requested fade-in that is missing falls back to the previous clip's fade-out,
				// which is the same edit point. For example, clip 2 with no fade-in and clip 1
				// with a fade-out gives clip 1 and FadeOut. The ClipIndex > 0 check stops the
				// unsigned index from wrapping.
				if ((track.GetFadeIn(param.ClipIndex) == null)
					&& param.ClipIndex > 0 && track.GetFadeOut(param.ClipIndex - 1) != null)
				{
					clipIndex = param.ClipIndex - 1;
					type = TransitionType.FadeOut;
				}
			}
			else if (type == TransitionType.FadeOut)
			{
				// A missing fade-out falls back to the next clip's fade-in at the same cut, but
				// only if that clip exists.
				if ((track.GetFadeOut(param.ClipIndex) == null)
					&& param.ClipIndex + 1 < track.GetClipCount() && track.GetFadeIn(param.ClipIndex + 1) != null)
				{
					clipIndex = param.ClipIndex + 1;
					type = TransitionType.FadeIn;
				}
			}

			if (SequenceHelper.GetSelectedClipsCount(Sequence) <= 1)
				return result;

			if (type != TransitionType.All) //选中多个Clip时Transition indicator的Range才允许Drag
			{
				var virtualSetting = PublicInterface.Get<IProjectSettingsInspectorControlPanelModel>();
				ISequenceRippleTransitionCommand command = CreateCommand<ISequenceRippleTransitionCommand>();
				if (command != null)
				{
					command.SetSequence(GetSequence());
					command.SetEditMode(EditMode);
					command.TrackIndex = param.TrackIndex;
					command.ClipIndex = clipIndex;
					command.Type = type;
					// Overlap mode follows the project setting. It is false when the settings
					// panel model is not registered.
					command.IsOverlap = (virtualSetting != null) && virtualSetting.IsOverLapOrMaintainTimeline;

					result.CanDo = ExecuteCommand(command, actionType == EditActionType.Do, testOnly);
				}
			}
			return result;
		}

		/// <summary>
		/// Takes no parameter: the command works from the sequence and the current edit mode, so
		/// what it removes is decided inside the command.
		/// </summary>
		IEditActionResult DoEditAction_removeTransition(EditActionType actionType, bool testOnly)
		{
			if (actionType == EditActionType.Show) return EditActionResultBase.SuccessResult;

			IEditActionResult result = EditActionResultBase.ErrorResult;

			ISequenceRemoveTransitionCommand command = CreateCommand<ISequenceRemoveTransitionCommand>();
			if (command != null)
			{
				command.SetSequence(GetSequence());
				command.SetEditMode(EditMode);
				result.CanDo = ExecuteCommand(command, actionType == EditActionType.Do, testOnly);
			}
			return result;
		}
		#endregion

		#region 只有在Core里的东西在Clipboard里
		/// <summary>
		/// The three checks are chained so that a missing track, missing clip, or clip without
		/// corrections leaves the clipboard object null and CanDo false, instead of throwing.
		/// </summary>
		IEditActionResult DoEditAction_copyAllCorrection(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
		{
			if (actionType == EditActionType.Show) return EditActionResultBase.SuccessResult;

			IEditActionResult result = EditActionResultBase.ErrorResult;
			IClipboardObject clipboardObject = null;

			if (parameter is EditActionParameterTrackClipIndex)
			{
				EditActionParameterTrackClipIndex param = parameter as EditActionParameterTrackClipIndex;
				ITrack track = Sequence.GetTrack(param.TrackIndex);
				IBaseClip clip = (track == null) ? null : track.GetClip(param.ClipIndex);
				ICorrections corrections = (clip == null) ? null : clip.As<ICorrections>();
				clipboardObject = (corrections == null) ? null : corrections.CorrectionsClipboard;
			}

			result.CanDo = (clipboardObject != null);
			// Tests and impossible copies return before the clipboard is touched, so the current
			// clipboard content is kept.
			if (testOnly || !result.CanDo)
				return result;

			DataObject obj = new DataObject();
			DataObjectHelper.SetDataNonSerialized(obj, DragDropFormats.Braveren_PinnacleServices_IClipboardObject, clipboardObject);
			ClipboardWrapper.SetDataObject(obj);
			return result;
		}

		IEditActionResult DoEditAction_copyColor(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
		{
			if (actionType == EditActionType.Show) return EditActionResultBase.SuccessResult;

			IEditActionResult result = EditActionResultBase.ErrorResult;
			IClipboardObject clipboardObject =  null;

			if (parameter is EditActionParameterTrackClipIndex)
			{
				EditActionParameterTrackClipIndex param = parameter as EditActionParameterTrackClipIndex;
				ITrack track = Sequence.GetTrack(param.TrackIndex);
				IBaseClip clip = (track == null) ? null : track.GetClip(param.ClipIndex);
				IColors colors = (clip == null) ? null : clip.As<IColors>();
				// Besides the clip, the colors clipboard gets the difference between the clip's
				// time 1 and time 0 as an argument.
				clipboardObject = (colors == null) ? null : colors.GetColorsClipboard(track.GetClipTime(param.ClipIndex, 1) - track.GetClipTime(param.ClipIndex, 0));
			}

			result.CanDo = (clipboardObject != null);
			if (testOnly || !result.CanDo)
				return result;

			DataObject obj = new DataObject();
			DataObjectHelper.SetDataNonSerialized(obj, DragDropFormats.Braveren_PinnacleServices_IClipboardObject, clipboardObject);
			ClipboardWrapper.SetDataObject(obj);
			return result;
		}

		IEditActionResult DoEditAction_copyPanorama(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
		{
			if (actionType == EditActionType.Show) return EditActionResultBase.SuccessResult;
			IEditActionResult result = EditActionResultBase.ErrorResult;
			IClipboardObject clipboardObject = null;

			if (parameter is EditActionParameterTrackClipIndex)
			{
				EditActionParameterTrackClipIndex param = parameter as EditActionParameterTrackClipIndex;
				ITrack track = Sequence.GetTrack(param.TrackIndex);
				// The track's own method builds the panorama clipboard object, and a null result
				// makes CanDo false.
				clipboardObject = track.GetPanoramaClipBoard(param.ClipIndex);
			}

			result.CanDo = (clipboardObject != null);
			if (testOnly || !result.CanDo)
				return result;

			DataObject obj = new DataObject();
			DataObjectHelper.SetDataNonSerialized(obj, DragDropFormats.Braveren_PinnacleServices_IClipboardObject, clipboardObject);
			ClipboardWrapper.SetDataObject(obj);

			return result;
		}

		IEditActionResult DoEditAction_copyPanAndZoom(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
		{
			if (actionType == EditActionType.Show) return EditActionResultBase.SuccessResult;
			IEditActionResult result = EditActionResultBase.ErrorResult;
			IClipboardObject clipboardObject =  null;

			if (parameter is EditActionParameterTrackClipIndex)
			{
				EditActionParameterTrackClipIndex param = parameter as EditActionParameterTrackClipIndex;
				ITrack track = Sequence.GetTrack(param.TrackIndex);
				IBaseClip clip = (track == null) ? null : track.GetClip(param.ClipIndex);
				IColors colors = (clip == null) ? null : clip.As<IColors>();
				// The pan-and-zoom clipboard object comes from the track for the given clip index,
				// not from the clip interface.
				clipboardObject = track.GetPanAndZoomClipBoard(param.ClipIndex);
			}

			result.CanDo = (clipboardObject != null);
			if (testOnly || !result.CanDo)
				return result;

			DataObject obj = new DataObject();
			DataObjectHelper.SetDataNonSerialized(obj, DragDropFormats.Braveren_PinnacleServices_IClipboardObject, clipboardObject);
			ClipboardWrapper.SetDataObject(obj);

			return result;
		}
		#endregion

		IEditActionResult DoEditAction_clipStretch(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
		{
			// A test, the Show type, or a non-rolling parameter returns success without building a
			// command, so a test always reports that the stretch can be done.
			if (actionType == EditActionType.Show || !(parameter is EditActionParameterRolling) || testOnly)
				return EditActionResultBase.SuccessResult;

			IEditActionResult result = EditActionResultBase.ErrorResult;

			EditActionParameterRolling param = parameter as EditActionParameterRolling;

			List<SpeedSetCommandBase> speedCommandList = new List<SpeedSetCommandBase>();
			// The speed command gets two steps: first the speed mode switches to Duration_Speed,
			// then a shift moves one clip edge so the speed is recalculated from the new duration.
			SpeedSetCommandSpeedTypesSet stSet = new SpeedSetCommandSpeedTypesSet();
			stSet.value = SpeedTypes.Duration_Speed;
			speedCommandList.Add(stSet);
			SpeedSetCommandDoubleSet shiftSet = new SpeedSetCommandDoubleSet();
			// RollingType 0 shifts the clip end. Any other value shifts the clip start. The shift
			// amount is used as it comes in.
			shiftSet.Type = (param.RollingType == 0) ? SpeedDoubleSetType.ClipEndShift : SpeedDoubleSetType.ClipStartShift;
			shiftSet.value = param.Shift;
			speedCommandList.Add(shiftSet);

			ISequenceSpeedCommand command = CreateCommand<ISequenceSpeedCommand>();
			command.TrackIndex = param.TrackIndex;
			command.ClipIndex = param.ClipIndex;
			command.CommandList = speedCommandList;
			command.Duration = 0;
			command.Position = 0;
			command.SetSequence(GetSequence());
			// The command runs in CorrectClip mode whatever the model's current EditMode is.
			command.SetEditMode(SequenceEditMode.CorrectClip);
			result.CanDo = ExecuteCommand(command, actionType == EditActionType.Do, testOnly);

			return result;
		}

		IEditActionResult DoEditAction_clipRolling(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
		{
			// Like stretch, testing or a wrong parameter type returns success without any command.
			if (actionType == EditActionType.Show || !(parameter is EditActionParameterRolling) || testOnly)
				return EditActionResultBase.SuccessResult;

			IEditActionResult result = EditActionResultBase.ErrorResult;

			EditActionParameterRolling param = parameter as EditActionParameterRolling;

			ISequenceClipRollingCommand command = CreateCommand<ISequenceClipRollingCommand>();
			command.SetSequence(GetSequence());
			command.SetEditMode(SequenceEditMode.CorrectClip);

			command.TrackIndex = param.TrackIndex;
			command.ClipIndex = param.ClipIndex;
			// The shift is aligned to the frame length, so the rolled edit point falls on a frame
			// boundary.
			command.Shift = new MTime(param.Shift).Align(FrameLength);
			command.RollingType = param.RollingType;
			
			// 支持Video clip Rolling Media From Project中的所有的素材类型
			uint leftClipIndex = (param.RollingType == 0 ? param.ClipIndex - 1 : param.ClipIndex);
			uint rightClipIndex = leftClipIndex + 1;
			var track = Sequence.GetTrack(param.TrackIndex);
			var leftClip = track.GetClip(leftClipIndex);
			var rightClip = track.GetClip(rightClipIndex);
			IDbObject leftDbobject = SequenceHelper.GetClipDbObject(leftClip);
			IDbObject rightDbobject = SequenceHelper.GetClipDbObject(rightClip);
			var assetTypeRegistry = PublicInterface.Get<IAssetTypeRegistry>();
			if (assetTypeRegistry != null)
			{
				// IsSimulate is set only when both neighbouring clips come from Video or Picture
				// assets. Its value is true exactly when the action type is Do.
				if (leftDbobject.Record.AssetType == assetTypeRegistry.GetTypeIdByName("Video") ||
					leftDbobject.Record.AssetType == assetTypeRegistry.GetTypeIdByName("Picture"))
				{
					if (rightDbobject.Record.AssetType == assetTypeRegistry.GetTypeIdByName("Video") ||
						rightDbobject.Record.AssetType == assetTypeRegistry.GetTypeIdByName("Picture"))
					{
						command.IsSimulate = actionType == EditActionType.Do;
					}
				}
			}
			result.CanDo = ExecuteCommand(command, actionType == EditActionType.Do, testOnly);

			return result;
		}

		IEditActionResult DoEditAction_copyAllEffects(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
		{
			if (actionType == EditActionType.Show) return EditActionResultBase.SuccessResult;

			IEditActionResult result = EditActionResultBase.ErrorResult;
			IClipboardObject clipboardObject = null;

			// A track-and-clip parameter copies that clip's effects filtered by CopyType. Any
			// other parameter is read as a track-index parameter and copies the track's effects.
			if (parameter is EditActionParameterTrackClipIndex)
			{
				EditActionParameterTrackClipIndex param = parameter as EditActionParameterTrackClipIndex;
				ITrack track = Sequence.GetTrack(param.TrackIndex);
				clipboardObject = track.GetEffectsClipboard(param.ClipIndex, param.CopyType);
			}
			else
			{
				EditActionParameterTrackIndex param = parameter as EditActionParameterTrackIndex;
				clipboardObject = Sequence.GetTrackEffectsClipboard(param.TrackIndex);
			}

			result.CanDo = (clipboardObject != null);
			if (testOnly || !result.CanDo)
				return result;

			DataObject obj = new DataObject();
			DataObjectHelper.SetDataNonSerialized(obj, DragDropFormats.Braveren_PinnacleServices_IClipboardObject, clipboardObject);
			ClipboardWrapper.SetDataObject(obj);
			return result;
		}

		IEditActionResult DoEditAction_copyClipMask(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
		{
			if (actionType == EditActionType.Show) return EditActionResultBase.SuccessResult;

			IEditActionResult result = EditActionResultBase.ErrorResult;
			IClipboardObject clipboardObject = null;

			if (parameter is EditActionParameterClipMask)
			{
				EditActionParameterClipMask param = (EditActionParameterClipMask)parameter;
				ITrack track = Sequence.GetTrack(param.TrackIndex);
				// Copies the single mask picked by SrcClipMaskIndex. The all-masks handler below
				// calls the same track method without a mask index.
				clipboardObject = track.GetClipMasksClipboard(param.ClipIndex, param.SrcClipMaskIndex);
			}

			result.CanDo = (clipboardObject != null);
			if (testOnly || !result.CanDo)
				return result;

			DataObject obj = new DataObject();
			DataObjectHelper.SetDataNonSerialized(obj, DragDropFormats.Braveren_PinnacleServices_IClipboardObject, clipboardObject);
			ClipboardWrapper.SetDataObject(obj);
			return result;
		}

		IEditActionResult DoEditAction_copyAllClipMasks(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
		{
			if (actionType == EditActionType.Show) return EditActionResultBase.SuccessResult;

			IEditActionResult result = EditActionResultBase.ErrorResult;
			IClipboardObject clipboardObject =  null;

			if (parameter is EditActionParameterClipMask)
			{
				EditActionParameterClipMask param = parameter as EditActionParameterClipMask;
				ITrack track = Sequence.GetTrack(param.TrackIndex);
				clipboardObject = track.GetClipMasksClipboard(param.ClipIndex);
			}

			result.CanDo = (clipboardObject != null);
			if (testOnly || !result.CanDo)
				return result;

			DataObject obj = new DataObject();
			DataObjectHelper.SetDataNonSerialized(obj, DragDropFormats.Braveren_PinnacleServices_IClipboardObject, clipboardObject);
			ClipboardWrapper.SetDataObject(obj);
			return result;
		}

		IEditActionResult DoEditAction_deleteAllEffects(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
		{
			if (actionType == EditActionType.Show) return EditActionResultBase.SuccessResult;

			IEditActionResult result = EditActionResultBase.ErrorResult;
			// When the parameter carries no clip index, clipIndex stays null and the command stays
			// at track level.
			uint trackIndex = uint.MaxValue;
			uint? clipIndex = null;

			if (parameter is EditActionParameterTrackClipIndex)
			{
				EditActionParameterTrackClipIndex param = parameter as EditActionParameterTrackClipIndex;
				trackIndex = param.TrackIndex;
				clipIndex = param.ClipIndex;
			}
			else
			{
				EditActionParameterTrackIndex param = parameter as EditActionParameterTrackIndex;
				trackIndex = param.TrackIndex;
			}

			// Virtual-source tracks are handed to the extern-effects delete handler with the
			// original arguments, and this handler skips its own command.
			if (IsTrackSourceCategoriesVirtual(trackIndex)) //对表现层Track库效果进行处理
			{
				result = DoEditAction_deleteAllExternEffects(actionType, parameter, testOnly);
				return result;
			}

			IDeleteTrackEffectCommand command = CreateCommand<IDeleteTrackEffectCommand>();
			command.SetSequence(GetSequence());
			command.SetEditMode(EditMode);
			command.TrackIndex = trackIndex;
			
			// A position of -1 is passed together with the track and the optional clip index.
			command.Position = -1;
			if (clipIndex.HasValue) command.ClipIndex = clipIndex.Value;

			result.CanDo = ExecuteCommand(command, actionType == EditActionType.Do, testOnly);
			return result;
		}

		IEditActionResult DoEditAction_deleteAllClipMasks(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
		{
			if (actionType == EditActionType.Show) return EditActionResultBase.SuccessResult;

			IEditActionResult result = EditActionResultBase.ErrorResult;

			// A parameter of any other type returns the error result without creating a command.
			if (parameter is EditActionParameterClipMask)
			{
				EditActionParameterClipMask param = parameter as EditActionParameterClipMask;

				IDeleteAllClipMaskCommand command = CreateCommand<IDeleteAllClipMaskCommand>();
				command.SetSequence(GetSequence());
				command.SetEditMode(EditMode);
				command.TrackIndex = param.TrackIndex;
				command.ClipIndex = param.ClipIndex;

				result.CanDo = ExecuteCommand(command, actionType == EditActionType.Do, testOnly);
			}

			return result;
		}

		IEditActionResult DoEditAction_cutAllEffects(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
		{
			// The copy runs first, and the delete is tried only if the copy reports it can be
			// done, so nothing is removed that was not put on the clipboard. In a test both steps
			// only check, and the delete's result is returned.
			IEditActionResult result = DoEditAction_copyAllEffects(actionType, parameter, testOnly);
			if (!result.CanDo)
				return result;

			result = DoEditAction_deleteAllEffects(actionType, parameter, testOnly);
			return result;
		}

		IEditActionResult DoEditAction_cutAllClipMasks(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
		{
			// Same copy-then-delete order, using the all-masks copy and delete handlers.
			IEditActionResult result = DoEditAction_copyAllClipMasks(actionType, parameter, testOnly);
			if (!result.CanDo)
				return result;

			result = DoEditAction_deleteAllClipMasks(actionType, parameter, testOnly);
			return result;
		}

		IEditActionResult DoEditAction_cutClipMask(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
		{
			// Copies the one mask chosen by the parameter, then passes the same parameter to the
			// single-mask delete handler.
			IEditActionResult result = DoEditAction_copyClipMask(actionType, parameter, testOnly);
			if (!result.CanDo)
				return result;

			result = DoEditAction_DeleteClipMask(actionType, parameter, testOnly);
			return result;
		}

		/// <summary>
		/// Scans every track for selected clips and keeps the smallest RecIn along with its track
		/// and clip index. Within a track, the scan stops at the first selected clip that sets a
		/// new minimum.
		/// </summary>
		void MoveViewToFirstSelectedClip()
		{
			MTime minRecIn = MTime.Unassigned;
			uint trackIndex = uint.MaxValue;
			uint clipIndex = uint.MaxValue;
			uint trackCount = Sequence.GetTrackCount();
			for (uint tInd = 0; tInd < trackCount; ++tInd)
			{
				ITrack track = Sequence.GetTrack(tInd);
				uint clipCount = track.GetClipCount();
				for (uint cInd = 0; cInd < clipCount; ++cInd)
				{
					if (track.IsSelected(cInd))
					{
						var recIn = track.GetRecIn(cInd);
						if (minRecIn.IsUnassigned || recIn < minRecIn)
						{
							minRecIn = recIn;
							trackIndex = tInd;
							clipIndex = cInd;
							break;
						}
					}
				}
			}
			// Nothing happens when no clip is selected. Otherwise the view and scrubber jump to
			// the earliest start while IsScrubbing is true, and FocusChanged listeners get the
			// track and clip that were found.
			if (minRecIn != MTime.Unassigned)
			{
				IsScrubbing = true;
				MoveView(minRecIn);
				ScrubberTime = (double)minRecIn;
				IsScrubbing = false;
				if (FocusChanged != null)
					FocusChanged(trackIndex, clipIndex);
			}
		}

		/// <summary>
		/// Builds a select-media command for the media behind the given database object and,
		/// outside tests, scrolls the timeline to the first selected clip once the document has
		/// changed.
		/// </summary>
		public IEditActionResult DoEditAction_findMedia(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
		{
			if (actionType == EditActionType.Show) return EditActionResultBase.SuccessResult;

			var result = EditActionResultBase.ErrorResult;
			var param = parameter as EditActionParameterFindMedia;
			var resDbObj = param.DbObject;

			DbRecord dbRecord = resDbObj.Record;
			DbSubRecord dbSubRecord = dbRecord as DbSubRecord;
			ISequenceSelectMediaCommand cmd = CreateCommand<ISequenceSelectMediaCommand>();

			cmd.SetSequence(GetSequence());
			cmd.SetEditMode(EditMode);
			// A sub-record is located through its super record's Guid, so selection uses the
			// parent media.
			cmd.MediaGuid = (dbSubRecord == null) ? dbRecord.Guid : dbSubRecord.SuperRecord.Guid;
			// Start and end are passed on only when assigned, so an unassigned bound is left for
			// the command to handle.
			if (param.MediaStart.IsAssigned)
			{
				cmd.MediaStart = param.MediaStart;
			}
			if (param.MediaEnd.IsAssigned)
			{
				cmd.MediaEnd = param.MediaEnd;
			}

			result.CanDo = ExecuteCommand(cmd, actionType == EditActionType.Do, testOnly);

			if (!testOnly)
			{
				//从近期项目启动时，Project Media Tree里全部boin文件，还没来得及解析，所以SequenceHelper.GetClipDbObject(curClip)即boin文件。
				//启动时Timeline选择Clip，为了解决定位到RecIn，加此补丁
				//参考AppFramework里的GIDTracker的实现。
				PostDocumentChangedAction(() => MoveViewToFirstSelectedClip());
			}

			return result;
		}
	}
}
