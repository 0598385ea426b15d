/*
 * Routes timeline edit actions to handler methods and implements several of those handlers on the
 * timeline model. ExecuteEditAction first calls SetIsGainCurClip and then switches on the action
 * to one DoEditAction_ method. Each handler takes the action type, a parameter object and a
 * testOnly flag, and returns an IEditActionResult. Most handlers shown here follow one pattern: an
 * IsEnabled request gets success at once; any other request starts from an error result, casts the
 * parameter, fills a command from CreateCommand with the sequence, edit mode and indexes, and
 * stores the outcome of ExecuteCommand in CanDo. The effect refresh handler is the exception: it
 * changes clip selection and the IsRefreshMode flag directly and builds no command.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
   #region TimelineModel class

   /// <summary>
   /// This class is the model of the view Timeline.
   /// </summary>
   public partial class TimelineModel : SequenceModel, ITimelineModel
   {
      #region Properties

      #region IEditActions Members

      // Interface IEditActions

      public IEditActionResult DoEditAction_PasteInputToMontage(EditActionType actionType,
                                                                EditActionParameterBase parameter, bool testOnly)
      {
         // An IsEnabled query returns success without looking at the clipboard or the parameter,
         // so the paste is reported as available even when the clipboard holds nothing pasteable.
         if (actionType == EditActionType.IsEnabled)
            return EditActionResultBase.SuccessResult;

         // Every early exit below returns this error result unchanged. CanDo is set only on the
         // last step, once the command, clipboard data and parameter have all been gathered.
         IEditActionResult editActionResult = EditActionResultBase.ErrorResult;

         // The command is created before the clipboard is inspected, so a CreateCommand call
         // happens even when the paste ends for lack of clipboard data. A null command ends the
         // action with the error result.
         IPasteToMontageInputCommand command = CreateCommand<IPasteToMontageInputCommand>();
         if (command == null)
            return editActionResult;
         // The parameter is cast with as; its track, clip and drop zone indexes are copied onto
         // the command further down.
         EditActionParameterPasteInputToMontage editActionParameterPasteInput = parameter as EditActionParameterPasteInputToMontage;

         // The clipboard contents are fetched once, and that same data object is used for both the
         // format check and the extraction below.
         IDataObject data = ClipboardWrapper.GetDataObject();
         // Only a data object that offers the Braveren_PinnacleServices_IClipboardObject format
         // goes on. A null object, or one without that format, ends the action with the error
         // result.
         if ((data == null) || (!(data is IDataObject)) || (!data.GetDataPresent(DragDropFormats.Braveren_PinnacleServices_IClipboardObject)))
            return editActionResult;
         // The command receives the sequence and the current edit mode before its clipboard and
         // index properties are set. The track and effect handlers below make the same two calls
         // on their commands.
         command.SetSequence(GetSequence());
         command.SetEditMode(EditMode);

         // The stored clipboard data is cast with as, so data of another type leaves Clipboard
         // null instead of throwing at this point.
         command.Clipboard = DataObjectHelper.GetData(data,
                                                      DragDropFormats.Braveren_PinnacleServices_IClipboardObject) as IClipboardObject;
         // The three indexes are copied from the parameter without change, so the caller alone
         // chooses the paste target. For example, TrackIndex 1, ClipIndex 3 and DropZoneIndex 0
         // reach the command as those same numbers.
         command.TrackIndex = editActionParameterPasteInput.TrackIndex;
         command.ClipIndex = editActionParameterPasteInput.ClipIndex;
         command.DropZoneIndex = editActionParameterPasteInput.DropZoneIndex;

         // ExecuteCommand gets true as its second argument only for a Do request. Any other action
         // type that reached this point gets false, and testOnly is passed through as given.
         editActionResult.CanDo = ExecuteCommand(command, actionType == EditActionType.Do, testOnly);

         return editActionResult;
      }

      /// <summary>
      /// Reached from ExecuteEditAction for EditActions.EffectRefresh. It calls neither
      /// CreateCommand nor ExecuteCommand, so CanDo in its result never comes from a command.
      /// </summary>
      private IEditActionResult DoEditAction_EffectRefresh(EditActionType actionType,
                              EditActionParameterBase parameter, bool testOnly)
      {
         // The effect refresh always reports success, even when the track is missing. Only a Do
         // request that is not a test changes the selection and the refresh mode.
         IEditActionResult editActionResult = EditActionResultBase.SuccessResult;
         if (actionType != EditActionType.Do || testOnly)
            return editActionResult;

         // The parameter is read as EditActionParameterCopyTransition. Its TrackIndex is cast to
         // uint for Sequence.GetTrack, and the same TrackIndex, without the cast, goes to
         // ClipSelectCommand below.
         EditActionParameterCopyTransition effectParameters = parameter as EditActionParameterCopyTransition;
         ITrack track = Sequence.GetTrack((uint)effectParameters.TrackIndex);
         // When no track exists at that index, the method returns before any clip is selected.
         // IsRefreshMode then keeps its previous value.
         if (track == null)
            return editActionResult;

         // IMPORTANT:
         // This is a hack because the C++ HR implementation is incomplete.
         // The problem is that all clip selected states get reset when the refresh status on a track clip is changed.
         // In C++ the order is as follows:
         // 1. Select a track clip.
         // 2. Toggle the refresh status.
         // 3. Update the deselected clips.
         // It would be better if C++ would properly render the selection state itself instead of using C# as a driver.
         // In C# we would do it as follows:
         // 1. Select a track clip.
         // 2. Update all selections.
         // 3. Toggle the refresh status.
         this.ClipSelectCommand(
            effectParameters.TrackIndex, this.GetClickClipTime(track, effectParameters.ClipIndex));
         // Both ClipSelectCommand calls use the same track index and the time that
         // GetClickClipTime returns for the parameter's clip index. That time is computed again
         // for each call.
         this.ClipSelectCommand(
            effectParameters.TrackIndex, this.GetClickClipTime(track, effectParameters.ClipIndex));
         
         // Swap between Refresh and CopyTransition state of the clip.
         this.IsRefreshMode = !this.IsRefreshMode;
         // Because the flag is inverted rather than set to a fixed value, two refreshes in a row
         // on an existing track bring IsRefreshMode back to where it started.
         return editActionResult;
      }

      /// <summary>
      /// Handles setMasterVolume by handing the parameter's number to a source volume command that
      /// targets the current sequence.
      /// </summary>
      private IEditActionResult DoEditAction_SetMasterVolume(EditActionType actionType,
                              EditActionParameterBase parameter, bool testOnly)
      {
         // As in the other handlers, IsEnabled answers success without checking the parameter, so
         // the action always looks available.
         if (actionType == EditActionType.IsEnabled)
            return EditActionResultBase.SuccessResult;

         // This error result is returned when the parameter does not carry a usable number.
         // Otherwise its CanDo is overwritten by ExecuteCommand.
         IEditActionResult editActionResult = EditActionResultBase.ErrorResult;
         EditActionParameterDouble editActionParameterDouble = parameter as EditActionParameterDouble;
         // The value must arrive as an EditActionParameterDouble and must not be NaN. Any other
         // number, including a negative or infinite one, is passed to the command as it is,
         // because this method checks no range.
         if (editActionParameterDouble == null || double.IsNaN(editActionParameterDouble.Value))
            return editActionResult;

         var command = CreateCommand<ISourceSetVolumeCommand>();
         command.Volume = editActionParameterDouble.Value;
         // This command is not given SetSequence or SetEditMode. Instead, the object from
         // GetSequence is assigned as its SourceId.
         command.SourceId = GetSequence();
         // Same call pattern as the paste handler: true as the second argument only for Do, and
         // testOnly passed unchanged.
         editActionResult.CanDo = ExecuteCommand(command, actionType == EditActionType.Do, testOnly);

         return editActionResult;
      }

      /// <summary>
      /// Expand/collapse a track.
      /// </summary>
      private IEditActionResult DoEditAction_TrackIsExpandedToggle(
                                      EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
      {
         // IsEnabled returns success without reading the parameter or the current track state.
         if (actionType == EditActionType.IsEnabled)
            return EditActionResultBase.SuccessResult;

         IEditActionResult editActionResult = EditActionResultBase.ErrorResult;
         
         // The command is filled with the track index and the new expanded state first, and only
         // then with the sequence and edit mode.
         ISequenceModifyTrackCommand command = CreateCommand<ISequenceModifyTrackCommand>();

         // Only the TrackIndex of this parameter is used. It is written to the command and also
         // used to query the current state.
         EditActionParameterTrackIndex trackExpandParameter = parameter as EditActionParameterTrackIndex;
         command.TrackIndex = trackExpandParameter.TrackIndex;
         // The new state is the negation of the current state read from the sequence. For example,
         // if the track at index 2 is expanded now, the command gets Expanded = false, and the
         // next call sets it back to true.
         command.Expanded = !Sequence.IsTrackExpanded(trackExpandParameter.TrackIndex);

         command.SetSequence(GetSequence());
         command.SetEditMode(EditMode);

         // With testOnly or a non-Do request, ExecuteCommand receives the same command but false
         // for execution, so the toggle is only checked, not applied.
         editActionResult.CanDo = ExecuteCommand(command, actionType == EditActionType.Do, testOnly);

         return editActionResult;
      }

      /// <summary>
      /// Deletes one extern effect, chosen by position, from a clip. It also applies the deletion
      /// to every track and clip pair that SequenceHelper.CreateVirtualTrackClipLists returns for
      /// that clip.
      /// </summary>
      private IEditActionResult DoEditAction_externEffectDeleteVirtualTrack(
                                      EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
      {
         if (actionType == EditActionType.IsEnabled)
            return EditActionResultBase.SuccessResult;

         // A debug line with the action type is written for every request that gets past the
         // IsEnabled check, test requests included.
         ResDebug.wPrintf(RD.User, RD.EditAction, "DoEditAction_effectDelete: actionType: " + actionType + "\n");
         IEditActionResult editActionResult = EditActionResultBase.ErrorResult;
         // The parameter is read as EditActionParameterEffectDelete. Its TrackIndex, Pos and
         // nullable ClipIndex drive the rest of the method.
         EditActionParameterEffectDelete editActionDeleteEffect = parameter as EditActionParameterEffectDelete;

         // Without a clip index there is no clip to act on, so the error result is returned before
         // any command is created.
         if (editActionDeleteEffect.ClipIndex == null)
            return editActionResult;

         IDeleteTrackExternEffectCommand command = this.CreateCommand<IDeleteTrackExternEffectCommand>();
         command.SetSequence(GetSequence());
         command.SetEditMode(EditMode);   

         // The primary track and clip are set directly on the command. Any further pairs from the
         // helper are added on top of them, and they never replace these two values.
         command.TrackIndex = editActionDeleteEffect.TrackIndex;

         // set type oriented parameters
         command.Position = editActionDeleteEffect.Pos;
         // The null check above guarantees that ClipIndex has a value when .Value is read here.
         command.ClipIndex = editActionDeleteEffect.ClipIndex.Value;

         // The helper fills two parallel lists, and they are read only when it returns true. When
         // it returns false, the command carries just the single track and clip set above.
         IList<uint> trackIndexes, clipIndexes;
         if (SequenceHelper.CreateVirtualTrackClipLists(Sequence, editActionDeleteEffect.TrackIndex, editActionDeleteEffect.ClipIndex.Value, out trackIndexes, out clipIndexes))
         {
            // add all clip indexes
            for (Int32 i = 0; i < trackIndexes.Count; ++i)
            {
               // Pairs are added by position, so trackIndexes[i] and clipIndexes[i] describe one
               // clip. For example, lists [4, 5] and [0, 2] add track 4 with clip 0 and then track
               // 5 with clip 2. The loop bound is trackIndexes.Count, so clipIndexes must be at
               // least that long.
               command.AddTrackIndex(trackIndexes[i]);
               command.AddClipIndex(clipIndexes[i]);
            }
         }

         // The outcome covers the primary clip and all added pairs together, as one command.
         editActionResult.CanDo = ExecuteCommand(command, actionType == EditActionType.Do, testOnly);
         return editActionResult;
      }

      /// <summary>
      /// Removes every extern effect from a clip, and from the pairs the virtual track helper
      /// returns, by setting Position to -1 instead of a real effect position.
      /// </summary>
      private IEditActionResult DoEditAction_deleteAllExternEffects(
                                    EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
      {
         if (actionType == EditActionType.IsEnabled)
            return EditActionResultBase.SuccessResult;

         IEditActionResult editActionResult = EditActionResultBase.ErrorResult;

         // These initial values are overwritten before use when the parameter has the expected
         // type; otherwise neither is read.
         uint trackIndex = uint.MaxValue;
         Nullable<UInt32> clipIndex = new Nullable<UInt32>();

         // Only an EditActionParameterTrackClipIndex parameter leads to a command. Any other
         // parameter type, and null, falls through to the error result with CanDo untouched.
         if (parameter is EditActionParameterTrackClipIndex)
         {
            var editActionEffect = parameter as EditActionParameterTrackClipIndex;
            trackIndex = (uint)editActionEffect.TrackIndex;
            clipIndex = new Nullable<UInt32>(editActionEffect.ClipIndex);

            if (clipIndex == null)
               return editActionResult;

            // The command is filled like the single-effect delete above, except that Position
            // comes from the fixed -1 rather than from the parameter.
            IDeleteTrackExternEffectCommand command = this.CreateCommand<IDeleteTrackExternEffectCommand>();
            command.SetSequence(GetSequence());
            command.SetEditMode(EditMode);
            command.Position = -1; // delete all
            command.TrackIndex = trackIndex;
            command.ClipIndex = clipIndex.Value;

            IList<uint> trackIndexes, clipIndexes;
            // The same helper and parallel-list loop as in the single-effect delete extend the
            // deletion to linked pairs. If the helper returns false, only the primary clip is
            // targeted.
            if (SequenceHelper.CreateVirtualTrackClipLists(Sequence, editActionEffect.TrackIndex,clipIndex.Value, out trackIndexes, out clipIndexes))
            {
               // add all clip indexes
               for (Int32 i = 0; i < trackIndexes.Count; ++i)
               {
                  command.AddTrackIndex(trackIndexes[i]);
                  command.AddClipIndex(clipIndexes[i]);
               }
            }

            // CanDo is set only inside the type check, so the outer return below gives back an
            // unchanged error result for any other parameter type.
            editActionResult.CanDo = ExecuteCommand(command, actionType == EditActionType.Do, testOnly);
         }
         return editActionResult;
      }


      #endregion
      #region IEditActions Members

      // interface IEditActions


      protected IEditActionResult ExecuteEditAction(EditActions action,
                                                    EditActionType actionType,
                                                    EditActionParameterBase parameter,
                                                    bool testOnly)
      {
         // SetIsGainCurClip is called with the action type and testOnly before the switch, for
         // every action, including those that land in the default case.
         SetIsGainCurClip(actionType, testOnly);

         // Each case returns its handler's result directly, so nothing runs after the switch.
         switch (action)
         {
            case EditActions.TimeFreeze_remove:
               {
                  return DoEditAction_DeleteTimeFreeze(actionType, parameter, testOnly);
               }
            case EditActions.TimeFreeze:
               {
                  return DoEditAction_TimeFreeze(actionType, parameter, testOnly);
               }
            case EditActions.TimeFreeze_insert:
               {
                  return DoEditAction_insertTimeFreezeFrame(actionType, parameter, testOnly);
               }
            case EditActions.setVideoFormat:
               {
                  return DoEditAction_SetVideoFormat(actionType, parameter, testOnly);
               }
            #region clip edit
            case EditActions.clipDelete:
               {
                  return DoEditAction_clipDelete(actionType, parameter, testOnly);
               }
            case EditActions.transitionNewMarkClipInsert:
               {
                  return DoEditAction_newMarkClipInsert(actionType, parameter, testOnly);
               }
            case EditActions.clipInsert:
               {
                  return DoEditAction_clipInsert(actionType, parameter, testOnly);
               }
            case EditActions.transitionInsert:
               {
                  return DoEditAction_transitionInsert(actionType, parameter, testOnly);
               }
            case EditActions.clipSelect:
               {
                  return DoEditAction_clipSelect(actionType, parameter, testOnly);
               }
            case EditActions.clipSetFormatter:
               {
                  return DoEditAction_clipSetFormatter(actionType, parameter, testOnly);
               }
            case EditActions.clipsPasteEffects:
               {
                  // clipsPasteEffects is served by DoEditAction_trackEffectsPaste, and trackSelect
                  // further down by DoEditAction_trackSourceSet, so the handler names do not
                  // always match the action names.
                  return DoEditAction_trackEffectsPaste(actionType, parameter, testOnly);
               }
            case EditActions.trackMove:
               {
                  return DoEditAction_trackMove(actionType, parameter, testOnly);
               }
            case EditActions.trackInsert:
               {
                  return DoEditAction_trackInsert(actionType, parameter, testOnly);
               }
            case EditActions.trackDelete:
               {
                  return DoEditAction_trackDelete(actionType, parameter, testOnly);
               }
            case EditActions.trackEditName:
               {
                  return DoEditAction_trackEditName(actionType, parameter, testOnly);
               }
            case EditActions.trackSelect:
               {
                  return DoEditAction_trackSourceSet(actionType, parameter, testOnly);
               }
            case EditActions.trackLevel:
               {
                  return DoEditAction_trackLevel(actionType, parameter, testOnly);
               }
            case EditActions.trackIsProtectedToggle:
               {
                  return DoEditAction_trackIsProtectedToggle(actionType, parameter, testOnly);
               }
            case EditActions.trackProtectAll:
               {
                  return DoEditAction_trackProtectedAll(actionType, parameter, testOnly);
               }
            // trackIsMain and trackIsStory dispatch to DoEditAction_setMainTrack and
            // DoEditAction_setStoryTrack.
            case EditActions.trackIsMain:
               {
                  return DoEditAction_setMainTrack(actionType, parameter, testOnly);
               }
            case EditActions.trackIsStory:
               {
                  return DoEditAction_setStoryTrack(actionType, parameter, testOnly);
               }
            case EditActions.trackSetMetadata:
               {
                  return DoEditAction_trackMetadataStore(actionType, parameter, testOnly);
               }
            case EditActions.clipMove:
               {
                  return DoEditAction_clipMove(actionType, parameter, testOnly);
               }
            case EditActions.clipTrim:
               {
                  return DoEditAction_clipTrim(actionType, parameter, testOnly);
               }
            case EditActions.clipSetTrimPoints:
               {
                  return DoEditAction_setTrimPoint(actionType, parameter, testOnly);
               }
            case EditActions.clipClearTrimPoints:
               {
                  // This handler receives no parameter. The same holds for slice, selectAllClips,
                  // copy, cut, clearClipSelection, disband, rangeClear, rangeDelete,
                  // rangeRippleDelete, removeTransition and copyAllClipAttributes, so any
                  // parameter sent with these actions is dropped here.
                  return DoEditAction_clearTrimPoints(actionType, testOnly);
               }
            case EditActions.clipTrimNextMonitorPosition:
               {
                  return DoEditAction_clipTrimNextMonitorPosition(actionType, parameter, testOnly);
               }
            case EditActions.slice:
               {
                  return DoEditAction_slice(actionType, testOnly);
               }
            case EditActions.selectionGroup:
               {
                  return DoEditAction_selectionGroup(actionType, parameter, testOnly);
               }
            case EditActions.selectionUngroup:
               {
                  return DoEditAction_selectionUngroup(actionType, parameter, testOnly);
               }
            case EditActions.selectAllClips:
               {
                  return DoEditAction_selectAllClips(actionType, testOnly);
               }
            case EditActions.selectionPasteMovie:
               {
                  return DoEditAction_SelectionPasteToMovie(actionType, parameter, testOnly);
               }
            case EditActions.selectionPasteTrack:
               {
                  return DoEditAction_SelectionPasteToTrack(actionType, parameter, testOnly);
               }
            case EditActions.selectionPaste:
               {
                  return DoEditAction_SelectionPaste(actionType, parameter, testOnly);
               }
            case EditActions.copy:
               {
                  return DoEditAction_SelectionCopy(actionType, testOnly);
               }
            case EditActions.cut:
               {
                  return DoEditAction_SelectionCut(actionType, testOnly);
               }
            case EditActions.clearClipSelection:
               {
                  return DoEditAction_clearClipSelection(actionType, testOnly);
               }
            case EditActions.effectAdd:
               {
                  return DoEditAction_effectAdd(actionType, parameter, testOnly);
               }
            case EditActions.clipSpeedDeleteEffect:
               {
                  return DoEditAction_clipSpeedDelete(actionType, parameter, testOnly);
               }
            case EditActions.effectDelete:
               {
                  return DoEditAction_effectDelete(actionType, parameter, testOnly);
               }
            case EditActions.disband:
               {
                  return DoEditAction_disband(actionType, testOnly);
               }
            case EditActions.clipAdjust:
               {
                  return DoEditAction_clipAdjust(actionType, parameter, testOnly);
               }
            case EditActions.clipAdjustFade:
               {
                  return DoEditAction_clipAdjustFade(actionType, parameter, testOnly);
               }
            case EditActions.clipSetTransDuration:
               {
                  return DoEditAction_clipTransitionDuration(actionType, parameter, testOnly);
               }
            case EditActions.rangeSet:
               {
                  return DoEditAction_rangeSet(actionType, parameter, testOnly);
               }
            case EditActions.rangeClear:
               {
                  return DoEditAction_rangeClear(actionType, testOnly);
               }
            case EditActions.rangeDelete:
               {
                  return DoEditAction_rangeDelete(actionType, testOnly);
               }
            // rangeRippleDelete is handled by DoEditAction_rangeDeleteGaps.
            case EditActions.rangeRippleDelete:
               {
                  return DoEditAction_rangeDeleteGaps(actionType, testOnly);
               }
            // rangeCopy and rangeMove share DoEditAction_rangeMoveCopy. The boolean is false for
            // copy and true for move.
            case EditActions.rangeCopy:
               {
                  return DoEditAction_rangeMoveCopy(actionType, false, testOnly);
               }
            case EditActions.rangeMove:
               {
                  return DoEditAction_rangeMoveCopy(actionType, true, testOnly);
               }
            // KeyframeAdd and KeyframeAdjust go to the volume keyframe handlers, and PanAdjust
            // goes to the pan keyframe handler.
            case EditActions.KeyframeAdd:
               {
                  return DoEditAction_volumeKeyFrame(actionType, parameter, testOnly);
               }
            case EditActions.KeyframeAdjust:
               {
                  return DoEditAction_volumeKeyFrameAdjust(actionType, parameter, testOnly);
               }
            case EditActions.PanAdjust:
               {
                  return DoEditAction_panKeyFrame(actionType, parameter, testOnly);
               }
            case EditActions.clipSetDuration:
               {
                  return DoEditAction_clipSetDuration(actionType, parameter, testOnly);
               }
            case EditActions.clipApplySpeedEffect:
               {
                  return DoEditAction_clipApplySpeedEffect(actionType, parameter, testOnly);
               }
            case EditActions.clipSetSpeed:
               {
                  return DoEditAction_clipSetSpeed(actionType, parameter, testOnly);
               }
            case EditActions.clipSetSpeedMode:
               {
                  return DoEditAction_clipSetSpeedMode(actionType, parameter, testOnly);
               }
            case EditActions.clipSetSpeedOptions:
               {
                  return DoEditAction_clipSetSpeedOptions(actionType, parameter, testOnly);
               }
            #endregion
            #region for commands
            case EditActions.copyTransition:
               {
                  return DoEditAction_copyTransition(actionType, parameter, testOnly);
               }
            case EditActions.rippleTransition:
               {
                  return DoEditAction_rippleTransition(actionType, parameter, testOnly);
               }
            case EditActions.removeTransition:
               {
                  return DoEditAction_removeTransition(actionType, testOnly);
               }
            #endregion

            #region multiple effects

            case EditActions.copyAllEffects:
               {
                  return DoEditAction_copyAllEffects(actionType, parameter, testOnly);
               }
            case EditActions.cutAllEffects:
               {
                  return DoEditAction_cutAllEffects(actionType, parameter, testOnly);
               }
            case EditActions.deleteAllEffects:
               {
                  return DoEditAction_deleteAllEffects(actionType, parameter, testOnly);
               }
            case EditActions.deleteAllCorrections:
               {
                  return DoEditAction_deleteAllCorrections(actionType, parameter, testOnly);
               }
            case EditActions.clipsDeleteAllMasks:
            {
               return DoEditAction_deleteAllClipMasks(actionType, parameter, testOnly);
            }

            case EditActions.clipsCopyAllMasks:
            {
               return DoEditAction_copyAllClipMasks(actionType, parameter, testOnly);
            }

            case EditActions.CopyMask:
            {
               return DoEditAction_copyClipMask(actionType, parameter, testOnly);
            }

            case EditActions.clipsCutAllMasks:
            {
               return DoEditAction_cutAllClipMasks(actionType, parameter, testOnly);
            }

            case EditActions.CutMask:
            {
               return DoEditAction_cutClipMask(actionType, parameter, testOnly);
            }

            #endregion

            case EditActions.findMedia:
               {
                  return DoEditAction_findMedia(actionType, parameter, testOnly);
               }
            case EditActions.ClipRouting:
               {
                  return DoEditAction_clipRouting(actionType, parameter, testOnly);
               }
            case EditActions.PasteInputToMontage:
               {
                  // Dispatches to the clipboard paste handler defined at the top of this file.
                  return DoEditAction_PasteInputToMontage(actionType, parameter, testOnly);
               }
            case EditActions.setMasterVolume:
               {
                  // Dispatches to the NaN-checked master volume handler above.
                  return DoEditAction_SetMasterVolume(actionType, parameter, testOnly);
               }
            // setMasterVolumeDialog returns success for every action type without calling any
            // handler. The volume itself changes only through setMasterVolume.
            case EditActions.setMasterVolumeDialog:
               {
                  return EditActionResultBase.SuccessResult;
               }
            case EditActions.gapClose:
               {
                  return DoEditAction_gapClose(actionType, parameter, testOnly);
               }
            case EditActions.groupVisibility:
               {
                  return DoEditAction_IsGroupVisible(actionType, parameter, testOnly);
               }
            case EditActions.ungroupVisibility:
               {
                  return DoEditAction_IsUnGroupVisible(actionType, parameter, testOnly);
               }
            // rippleTrackGapsRequest is served by DoEditAction_selectionCloseGaps, and gapClose
            // above has its own handler.
            case EditActions.rippleTrackGapsRequest:
               {
                  return DoEditAction_selectionCloseGaps(actionType, parameter, testOnly);
               }
            case EditActions.clipApplyRotation:
               {
                  return DoEditAction_AddRotationEffect(actionType, parameter, testOnly);
               }
            case EditActions.customMenuVisibility:
               {
                  return DoEditAction_IsCustomVisible(actionType, parameter, testOnly);
               }
            case EditActions.EffectRefresh:
               {
                  // Dispatches to the selection-and-mode handler above, the only one in this file
                  // that builds no command.
                  return DoEditAction_EffectRefresh(actionType, parameter, testOnly);
               }
            case EditActions.TrackExpand:
               {
                  // TrackExpand dispatches to the toggle handler above, which reads the current
                  // expanded state on each call.
                  return DoEditAction_TrackIsExpandedToggle(actionType, parameter, testOnly);
               }
            case EditActions.clipReplaceMedia:
               {
                  return DoEditAction_clipReplace(actionType, parameter, testOnly);
               }
            case EditActions.clipApplyPanAndZoom:
               {
                  // clipApplyPanAndZoom dispatches to DoEditAction_AddRotationExternEffect, while
                  // clipApplyRotation uses DoEditAction_AddRotationEffect.
                  return DoEditAction_AddRotationExternEffect(actionType, parameter, testOnly);
               }
            case EditActions.EnableEffectKeyFrames:
               {
                  return DoEditAction_EnableEffectKeyframes(actionType, parameter, testOnly);
               }
            case EditActions.DeleteEffectKeyFrames:
               {
                  return DoEditAction_DeleteEffectKeyframes(actionType, parameter, testOnly);
               }
            case EditActions.RemoveVolume:
               {
                  return DoEditAction_RemoveVolume(actionType, parameter, testOnly);
               }
            case EditActions.ApplyPreset:
               {
                  return DoEditAction_EffectApplyPreset(actionType, parameter, testOnly);
               }
            case EditActions.CheckTransparencyKeyframes:
               {
                  return DoEditAction_TransparencyKeyframs(actionType, parameter, testOnly);
               }
            case EditActions.ChangeRemoveTransparency:
               {
                  return DoEditAction_TransparencyTrack(actionType, parameter, testOnly);
               }
            case EditActions.ChangePropertyParameter:
               {
                  return DoEditAction_PropertyParameterChange(actionType, parameter, testOnly);
               }
            case EditActions.AudioCorrectionMotionTrack:
               {
                  return DoEditAction_MotionTrackEditorEnabled(actionType, parameter, testOnly);
               }
            case EditActions.clipCorrectionCopy:
               {
                  return DoEditAction_copyAllCorrection(actionType, parameter, testOnly);
               }
            case EditActions.ClipCorrectionPanoramaCopy:
               {
                  return DoEditAction_copyPanorama(actionType, parameter, testOnly);
               }
            case EditActions.ClipCorrectionColorCopy:
               {
                  return DoEditAction_copyColor(actionType, parameter, testOnly);
               }
            case EditActions.ClipCorrectionPan_Zoom_CopyClipAttribute:
               {
                  return DoEditAction_copyPanAndZoom(actionType, parameter, testOnly);
               }
            case EditActions.clipRolling:
               {
                  return DoEditAction_clipRolling(actionType, parameter, testOnly);
               }
            case EditActions.stretchOutputSequenceDuration:
               {
                  return DoEditAction_clipStretch(actionType, parameter, testOnly);
               }
            case EditActions.stuffInsert:
            {
               return DoEditAction_stuffInsert(actionType, parameter, testOnly);
            }
            case EditActions.transitionMove:
            {
               return DoEditAction_moveTransition(actionType, parameter, testOnly);
            }
            case EditActions.selectTransition:
            {
               return DoEditAction_selectTransition(actionType, parameter, testOnly);
            }
            case EditActions.clipMaskInsert:
            {
               return DoEditAction_maskClipInsert(actionType, parameter, testOnly);
            }
            case EditActions.setMaskCreateSign:
            {
               return DoEditAction_maskSetCreateSign(actionType, parameter, testOnly);
            }
            case EditActions.GroupAsProject:
            {
               return DoEditAction_GroupAsProject(actionType, parameter, testOnly);
            }
            case EditActions.clipMasksModifySelected:
            {
               // clipMasksModifySelected is handled by DoEditAction_MoveClipMask.
               return DoEditAction_MoveClipMask(actionType, parameter, testOnly);
            }
            case EditActions.clipMaskDelete:
            {
               return DoEditAction_DeleteClipMask(actionType, parameter, testOnly);
            }
            case EditActions.clipMasksPaste:
            {
               return DoEditAction_PasteClipMask(actionType, parameter, testOnly);
            }
            case EditActions.clipMaskSelect:
            {
               return DoEditAction_SelectClipMask(actionType, parameter, testOnly);
            }
            case EditActions.copyAllClipAttributes:
            {
               return DoEditAction_AttributesCopy(actionType, testOnly);
            }
            case EditActions.pasteAllClipAttributes:
            {
               return DoEditAction_AttributesPaste(actionType, parameter, testOnly);
            }
            // Any action without a case reports success and does nothing, so the caller sees an
            // unhandled action as enabled and completed.
            default:
               {
                  return EditActionResultBase.SuccessResult;
               }
         }
      }

      #endregion


      #region External


      // Events
      public event GetFirstProjectBinHandler GetFirstProjectBinEvent;


      #endregion
      #endregion
   }
   #endregion
}
