/*
 * Turns edit actions on the timeline (adding effects, adding and removing panorama effects,
 * removing clip speed, inserting transitions) into sequence commands, and provides time helpers
 * for placing clips. Each action method casts the parameter to its own type, checks the target
 * track, creates a command with CreateCommand, gives it the sequence and the current EditMode, and
 * runs it through CommandSequence.Execute or ExecuteCommand. When testOnly is false, the
 * drag-and-drop actions also update shared view state: IsInsertMode, IsInsertAllowed,
 * InsertScrubberTime and IsScrubbing. The morphing-transition path reads frames from the sequence
 * to compute adjust points. The time helpers measure clip boundaries against MarkIn, MarkOut and
 * the scrubber.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Imaging;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents.TimelineMediaEditor;
using System.Runtime.InteropServices;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
  #region TimelineModel
  /// <summary>
  /// The model for a media sequence timeline, keeps the data and the data bindning operations.
  /// </summary>
  public partial class TimelineModel : SequenceModel, ITimelineModel, INotifyPropertyChanged, IEditActions, ICommandSequenceHolder, INestedObjectEditorHost, IStuffInsert, IVolumeOperator, IResolutionSettings
  {
    #region Private methods

    /// <summary>
    /// Removes the panorama effect from the clip named directly by the parameter's TrackIndex and
    /// ClipIndex. A parameter of the wrong type, a missing track or a failed command execution each
    /// returns ErrorResult.
    /// </summary>
    Api.IEditActionResult DoEditAction_panoramaEffectDelect(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
    {
      EditActionParameterPanoramaEffectDelete actionParam = parameter as EditActionParameterPanoramaEffectDelete;
      if (actionParam == null)
        return EditActionResultBase.ErrorResult;
      ITrack track = Sequence.GetTrack(actionParam.TrackIndex);
      if (track == null)
        return EditActionResultBase.ErrorResult;

      // The command is set up completely before it is passed to CommandSequence.Execute. It runs
      // at once, and the testOnly flag is not checked here.
      IPanoramaDelectEffectCommand panoramaEffectDeleteCommand = CreateCommand<IPanoramaDelectEffectCommand>();
      panoramaEffectDeleteCommand.SetSequence(GetSequence());
      panoramaEffectDeleteCommand.SetEditMode(EditMode);

      panoramaEffectDeleteCommand.TrackIndex = actionParam.TrackIndex;
      panoramaEffectDeleteCommand.ClipIndex = actionParam.ClipIndex;

      if (!CommandSequence.Execute(panoramaEffectDeleteCommand))
        return EditActionResultBase.ErrorResult;

      return EditActionResultBase.SuccessResult;
    }

    /// <summary>
    /// Adds a panorama effect to the clip under the parameter's Position, unlike the delete action,
    /// which is given the clip index directly.
    /// </summary>
    Api.IEditActionResult DoEditAction_panoramaEffectAdd(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
    {
      EditActionParameterPanoramaEffectAdd actionParam = parameter as EditActionParameterPanoramaEffectAdd;
      if (actionParam == null)
        return EditActionResultBase.ErrorResult;
      ITrack track = Sequence.GetTrack(actionParam.TrackIndex);
      if (track == null)
        return EditActionResultBase.ErrorResult;

      uint clipIndex, lengthOfCurrentClip;
      // Finds the clip at a single point in time (start equals end). If the track reports no range
      // there, the action fails before any command is built.
      if (!track.GetRange(actionParam.Position, actionParam.Position, out clipIndex, out lengthOfCurrentClip))
        return EditActionResultBase.ErrorResult;

      IPanoramaAddEffect panoramaAddEffect = CreateCommand<IPanoramaAddEffect>();
      panoramaAddEffect.SetSequence(GetSequence());
      panoramaAddEffect.SetEditMode(EditMode);

      panoramaAddEffect.EffectOperatorId = actionParam.EffectID;
      panoramaAddEffect.TrackIndex = actionParam.TrackIndex;
      panoramaAddEffect.ClipIndex = clipIndex;

      if (!CommandSequence.Execute(panoramaAddEffect))
        return EditActionResultBase.ErrorResult;

      return EditActionResultBase.SuccessResult;
    }

    /// <summary>
    /// Main handler for dropping or pasting effects. It sends panorama parameters and virtual
    /// tracks to their own handlers, finds the target clip from ToTime, asks the user how to place
    /// the effect on a mask clip, collects one insert entry for each dragged database object, and
    /// then executes or test-runs the command.
    /// </summary>
    Api.IEditActionResult DoEditAction_effectAdd(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
    {
      
      // A Test action only reports success. When it is a real call (not testOnly), it also clears
      // IsInsertAllowed so that no stale insert highlight remains.
      if (actionType == EditActionType.Test)
      {
        if (!testOnly)
        {
          IsInsertAllowed = false;
        }
        return EditActionResultBase.SuccessResult;
      }
      IEditActionResult ret = EditActionResultBase.SuccessResult;
      EditActionParameterEffectAdd actionParam = parameter as EditActionParameterEffectAdd;
      EditActionParameterPanoramaEffectAdd panoramaActionParam = parameter as EditActionParameterPanoramaEffectAdd;
      // The panorama parameter type is checked first, so a panorama add never reaches the general
      // effect path below.
      if (panoramaActionParam != null)
      {
        return DoEditAction_panoramaEffectAdd(actionType, parameter, testOnly);
      }

      if (IsTrackSourceCategoriesVirtual(actionParam.TrackIndex))
      {
        return DoEditAction_effectAddVirtualTrack(actionType, parameter, testOnly);
      }


      // A locked track replaces the result with a LockedTrackError message object, and processing
      // continues with that object.
      if (Sequence.IsTrackProtected(actionParam.TrackIndex))
        ret = new EditActionMessageError(EditActionErrorTypes.LockedTrackError, EditActions.Effect);

      // update the InsertMode flag:
      bool insertModeChanged = false;

      // The dragged content must hold a DbObjectList. If it does not, no command is built and only
      // the insert flags at the end are updated.
      IList<IDbObject> dbObjectDragged = DataObjectHelper.GetData(actionParam.Data, DragDropFormats.DbObjectList) as IList<IDbObject>;
      if (dbObjectDragged != null)
      {
        IAddTrackEffectCommand cmd = CreateCommand<IAddTrackEffectCommand>();
        cmd.SetSequence(GetSequence());
        cmd.SetEditMode(EditMode);

        cmd.AddTrackIndex(actionParam.TrackIndex);
        cmd.EnablePosition = actionParam.EnablePosition;
        cmd.Position = actionParam.Position;

        uint clipIndex = 0;
        if (actionParam.ToTime.HasValue)
        {
          // find the clip for the position:
          uint lastClipIndex = 0;
          MTime t = new MTime(actionParam.ToTime.Value);
          // Finds the clip at ToTime. For example, if the time falls inside clip 2, the range
          // reports clipIndex 2 and lastClipIndex 3, the difference is 1, and CanDo stays true. In
          // a gap the two indices match, so CanDo becomes false.
          Sequence.GetRange(actionParam.TrackIndex, t, t, out clipIndex, out lastClipIndex);
          if (!testOnly)
            InsertScrubberTime = t;

          // fail if the range is not a clip:
          ret.CanDo = lastClipIndex - clipIndex != 0;

          cmd.AddClipIndex(clipIndex);
        }

        // The flag is true when no target time was given. It is used further down to keep
        // IsInsertMode off.
        insertModeChanged = !actionParam.ToTime.HasValue;

        if (ret.CanDo)
        {
          // On a mask (stencil) clip, dropped effects can go into the mask area or the mask
          // background. Panorama and 360 effects get special positioning further down.
          bool useStencilMode = IsMaskClip(actionParam.TrackIndex, clipIndex);

          if (useStencilMode && actionType == EditActionType.Drop)
          {
            // Ask mask effec insert type when effect is dropped in Mask
            bool insertToMaskArea = true;
            MaskEffectInsertOptions maskEffectInsertDialog = new MaskEffectInsertOptions();

            maskEffectInsertDialog.Owner = Application.Current.MainWindow;
            // Modal dialog shown only on Drop. Closing it with anything other than OK stops the
            // whole action with ErrorResult, before any command executes.
            bool? result = maskEffectInsertDialog.ShowDialog();

            if (result.HasValue && result.Value)
            {
              insertToMaskArea = maskEffectInsertDialog.IsInsertToMaskArea;
              cmd.ToMaskBackground = !insertToMaskArea;
            }
            else
              return EditActionResultBase.ErrorResult;

            // Insert as first, if effect Collection has moved to start
            ITrack track = Sequence.GetTrack(actionParam.TrackIndex);
            IEffectCollection colMask = EffectCollectionHandler.GetCollection(track, track.GetClip(clipIndex));
            IEffectCollection colBackground = EffectCollectionHandler.GetCollection_MaskBackground(track, track.GetClip(clipIndex));

            // The chosen collection's Count is used as the position, so the effect is appended at
            // the end. For example, a mask collection with 3 effects gives position 3. If the
            // chosen collection is null, the position stays 0.
            int position = 0;
            if (insertToMaskArea && colMask != null)
              position = colMask.Count;
            if (!insertToMaskArea && colBackground != null)
              position = colBackground.Count;

            // For stencil drops the edit mode is forced to Ripple, overriding the EditMode set
            // above.
            cmd.SetEditMode(SequenceEditMode.Ripple);
            cmd.Position = position;
          }

          // Each dragged object adds one insert entry. Objects that are neither effect records nor
          // effect compositions are skipped silently.
          foreach (IDbObject item in dbObjectDragged)
          {
            int id = 0;

            // Java buzzwords handling
            // the drag object is either a DbFxRecord or a DbSubRecord
            DbFxRecord fxRec = item.Record as DbFxRecord;          
            if (fxRec == null)
            {
              DbSubRecord subRec = item.Record as DbSubRecord;
              if (subRec != null)
              {
                // For a sub record, the first element of SubIdPath becomes the preset id, and the
                // effect itself comes from the parent (SuperRecord). For a plain effect record the
                // id stays 0.
                if (subRec.SubIdPath.Length > 0)
                   id = subRec.SubIdPath[0];

                fxRec = subRec.SuperRecord as DbFxRecord;
              }
            }
            if (fxRec != null)
            {
              // Insert effect to track
              cmd.AddInsertInfo(new OperatorId(fxRec.EngineGuid, fxRec.EffectGuid, fxRec.UIGuid), id);

              if (useStencilMode)
              {
                // Stencil effect mode
                if (fxRec.EffectGuid == JalreVia.PanoramaViewGuid)
                {
                  // When dropped panorama effect move to start of collection.
                  // Do this always not depending choice insert to Mask or Background.
                  cmd.Position = 0;
                  cmd.EnablePosition = true;
                }
                else if (fxRec.EffectGuid == JalreVia.InsertAs360ID)
                {
                  cmd.EnablePosition = true;
                }
              }
            }
            else if (item.Record.AssetType == _effectCompositionAssetType)
              // composition from BH
              cmd.AddInsertInfo(item.Record.Guid);
          }
        }

        // For Paste the command is always executed with the fixed flags (false, true), whatever
        // testOnly is. All other action types pass whether the action is Paste together with
        // testOnly.
        if (actionType == EditActionType.Paste)
          ret.CanDo = cmd != null && ExecuteCommand(cmd, false, true);
        else
          ret.CanDo = cmd != null && ExecuteCommand(cmd, actionType == EditActionType.Paste, testOnly);
      }

      if (!testOnly)
      {
        // Insert mode is only on for a Paste that had a ToTime. Tracks flagged as mask tracks in
        // their header model never allow insert, even when the command succeeded.
        IsInsertMode = !insertModeChanged && actionType == EditActionType.Paste;
        bool isInMaskTrack = _trackHeaderModels[(int)actionParam.TrackIndex].IsMaskTrack;

        IsInsertAllowed = IsInsertMode && ret.CanDo && !isInMaskTrack;
      }

      return ret;
    }

    /// <summary>
    /// Variant of the effect add for tracks whose source categories are virtual. It uses an
    /// extern-effect command that targets the clip on the virtual track plus every linked track and
    /// clip pair found for it. Stencil handling does not apply here.
    /// </summary>
    Api.IEditActionResult DoEditAction_effectAddVirtualTrack(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
    {

      IEditActionResult ret = EditActionResultBase.SuccessResult;
      EditActionParameterEffectAdd actionParam = parameter as EditActionParameterEffectAdd;


      // update the InsertMode flag:
      bool insertModeChanged = false;

      IList<IDbObject> dbObjectDragged = DataObjectHelper.GetData(actionParam.Data, DragDropFormats.DbObjectList) as IList<IDbObject>;
      if (dbObjectDragged != null)
      {
        IAddTrackExternEffectCommand cmd = CreateCommand<IAddTrackExternEffectCommand>();
        cmd.SetSequence(GetSequence());
        cmd.SetEditMode(EditMode);

        cmd.TrackIndex = actionParam.TrackIndex;

        if (actionParam.ToTime.HasValue)
        {
          // find the clip for the position:
          uint clipIndex = 0;
          uint lastClipIndex = 0;
          MTime t = new MTime(actionParam.ToTime.Value);
          // The same single-point clip lookup as in the main handler. A time that falls in a gap
          // sets CanDo to false.
          Sequence.GetRange(actionParam.TrackIndex, t, t, out clipIndex, out lastClipIndex);
          if (!testOnly)
            InsertScrubberTime = t;

          // fail if the range is not a clip:
          ret.CanDo = lastClipIndex - clipIndex != 0;

          cmd.ClipIndex = clipIndex;

          IList<uint> trackIndexForVideo;
          IList<uint> clipIndexForVideo;
          // Fills two parallel lists where entry i of each forms one linked track and clip pair.
          // The pairs are added in the same order, so their indices stay matched. If the helper
          // returns false, only the virtual clip itself is targeted.
          if (SequenceHelper.CreateVirtualTrackClipLists(Sequence, actionParam.TrackIndex, clipIndex, out trackIndexForVideo, out clipIndexForVideo))
          {
            for (int i = 0; i < trackIndexForVideo.Count; i++)
            {
              cmd.AddTrackIndex(trackIndexForVideo[i]);
              cmd.AddClipIndex(clipIndexForVideo[i]);
            }
          }
        }

        insertModeChanged = !actionParam.ToTime.HasValue;

        if (ret.CanDo)
        {
          foreach (IDbObject item in dbObjectDragged)
          {
            int id = 0;

            // Java buzzwords handling
            // the drag object is either a DbFxRecord or a DbSubRecord
            DbFxRecord fxRec = item.Record as DbFxRecord;
            if (fxRec == null)
            {
              DbSubRecord subRec = item.Record as DbSubRecord;
              if (subRec != null)
              {
                if (subRec.SubIdPath.Length > 0)
                  id = subRec.SubIdPath[0];

                fxRec = subRec.SuperRecord as DbFxRecord;
              }
            }
            if (fxRec != null)
            {
              // Insert effect to track
              cmd.AddInsertInfo(new OperatorId(fxRec.EngineGuid, fxRec.EffectGuid, fxRec.UIGuid), id);
            }
            else if (item.Record.AssetType == _effectCompositionAssetType)
              // composition from BH
              cmd.AddInsertInfo(item.Record.Guid);
          }
        }

        // Runs with the same Paste and non-Paste execution flags as the main effect handler.
        if (actionType == EditActionType.Paste)
          ret.CanDo = cmd != null && ExecuteCommand(cmd, false, true);
        else
          ret.CanDo = cmd != null && ExecuteCommand(cmd, actionType == EditActionType.Paste, testOnly);
      }

      if (!testOnly)
      {
        IsInsertMode = !insertModeChanged && actionType == EditActionType.Paste;
        // Unlike the main handler, there is no mask-track check here. Insert is allowed whenever
        // insert mode is on and the command could run.
        IsInsertAllowed = IsInsertMode && ret.CanDo;
      }

      return ret;
    }

    /// <summary>
    /// Removes speed changes from every selected video, audio or still clip on all tracks, with one
    /// command per clip. The result starts as ErrorResult, so if nothing matching is selected the
    /// action reports an error.
    /// </summary>
    Api.IEditActionResult DoEditAction_clipSpeedDelete(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
    {
      // test
      if (actionType == EditActionType.Test)
        return EditActionResultBase.SuccessResult;

      // this is not valid yet
      IEditActionResult ret = EditActionResultBase.ErrorResult;

      EditActionParameterTrackClipIndex actionParam = parameter as EditActionParameterTrackClipIndex;

      // Walks every clip of every track. The CanDo reported at the end comes from the last command
      // that was executed.
      for (uint t = 0; t < Sequence.GetTrackCount(); t++)
      {
        ITrack track = Sequence.GetTrack(t);
        if (track != null)
        {
          for (uint c = 0; c < track.GetTrackLength(); c++)
          {
            IBaseClip clip = track.GetClip(c);
            if (track.IsSelected(c) && (clip.ObjectType == ObjectType.VideoClip || clip.ObjectType == ObjectType.Audio_Clip || clip.ObjectType == ObjectType.Still))
            {
              IClipSpeedDeleteCommand command = CreateCommand<IClipSpeedDeleteCommand>();

              command.TrackIndex = t;
              command.ClipIndex = c;
              command.SetSequence(GetSequence());
              command.SetEditMode(EditMode);

              ret.CanDo = ExecuteCommand(command, actionType == EditActionType.Paste, testOnly);
            }
          }
        }
      }

      return ret;
    }

    /// <summary>
    /// Inserts a transition at ToTime, aligned to the frame grid. Records whose effect is the
    /// morphing transition use a separate command that also takes adjust points computed from the
    /// neighbouring frames. The insert flags and the scrubber follow the drag while testOnly is
    /// false.
    /// </summary>
    Api.IEditActionResult DoEditAction_transitionInsert(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
    {
      IEditActionResult ret = EditActionResultBase.SuccessResult;

      EditActionParameterClipInsert actionParam = parameter as EditActionParameterClipInsert;
      double frameLen = VideoFormat.FrameLength;
      // The position is snapped to a whole frame. For example, at 0.04 s per frame, 1.03 s aligns
      // to a frame boundary near 1.04 s.
      MTime position = new MTime(actionParam.ToTime).Align(frameLen);

      // fetch the transition
      IDataObject data = actionParam.Data as IDataObject;
      if (data == null)
        return EditActionResultBase.ErrorResult;

      IList<IDbObject> dbObjectDragged = DataObjectHelper.GetData(data, DragDropFormats.DbObjectList) as IList<IDbObject>;
      int id = 0;
      uint voId = 0;
      DbFxRecord transitionRecord = null;
      // Only the first dragged item of the transition asset type is used, and the loop stops
      // there. For a sub record, the preset id comes from its SubIdPath and voId from the sub
      // record's own Id. If that item is neither record type, the record stays null and the action
      // fails.
      if (dbObjectDragged != null)
        foreach (IDbObject item in dbObjectDragged)
          if (item.Record.AssetType == _transitionAssetType)
          {
            transitionRecord = item.Record as DbFxRecord;
            if (transitionRecord == null)
            {
              DbSubRecord subRec = item.Record as DbSubRecord;
              if (subRec == null)
                break;
              transitionRecord = subRec.SuperRecord as DbFxRecord;
              id = subRec.SubIdPath[0];
              voId = subRec.Id;
              break;
            }
            voId = transitionRecord.Id;
            break;
          }
      if (transitionRecord == null)
        return EditActionResultBase.ErrorResult;

      // fetch duration
      MTime length = MTime.Zero;
      // The default duration comes from the project settings, aligned to frames. If it is missing,
      // zero or negative, one second (aligned) is used instead.
      if (ProjectSettings != null)
        length = new MTime(ProjectSettings.DefaultTransitionsDuration).Align(frameLen);
      if (length <= MTime.Zero)
        length = new MTime(1.0).Align(frameLen);

      // check drag hint
      string hint = (string)DataObjectHelper.GetData(data, DragDropFormats.InsertClipHint);
      // The lock check is skipped for track indices beyond the track count.
      if (actionParam.ToTrackIndex < Sequence.GetTrackCount() && Sequence.IsTrackProtected(actionParam.ToTrackIndex))
        ret = new EditActionTransitionInsertMessageError(EditActionErrorTypes.LockedTrackError);

      // set the InsertMode flag:
      if (!testOnly)
      {
        // Only Paste keeps insert mode and transition insert mode on. Scrubbing is switched on and
        // follows ToTime while the drag is in progress.
        IsInsertMode = actionType == EditActionType.Paste;
        IsTransitionInsertMode = IsInsertMode;
        IsScrubbing = true;
        InsertScrubberTime = actionParam.ToTime;
      }

      // Choose right record type
      if (!transitionRecord.EffectGuid.Equals(JalreVia.MorphingTransitionEffectGUID))
      {
        IProjectSettingsInspectorControlPanelModel settings = AppFramework.PublicInterface.Get<IProjectSettingsInspectorControlPanelModel>();

        ISequenceInsertTransitionCommand command = CreateCommand<ISequenceInsertTransitionCommand>();
        command.SetSequence(GetSequence());
        command.Position = position;
        command.DbRecordGuid = transitionRecord.Guid;
        command.PresetID = id;
        command.TrackIndex = actionParam.ToTrackIndex;
        command.CheckSelection = actionParam.CheckSelection;
        command.SnapFrames = MagneticFrames;
        command.SetEditMode(EditMode);
        command.DefaultDuration = length;
        command.SwitchInOut = false;
        command.IsDynamic = (hint != "UseDefaultDuration") ? IsDynamicTransitionToolMode : false;
        // Overlap behaviour is read from the project-settings panel when that panel is registered.
        // Otherwise it is false. The morphing command does not set this property.
        command.IsOverlap = (settings != null) ? settings.IsOverLapOrMaintainTimeline : false;

        if (ret.CanDo)
          ret.CanDo = ExecuteCommand(command, actionType == EditActionType.Paste, testOnly);
      }
      else
      {
        ISequenceInsertMorphingTransitionCommand command = CreateCommand<ISequenceInsertMorphingTransitionCommand>();
        command.SetSequence(GetSequence());
        command.Position = position;
        command.DbRecordGuid = transitionRecord.Guid;
        command.PresetID = id;
        command.TrackIndex = actionParam.ToTrackIndex;
        command.CheckSelection = actionParam.CheckSelection;
        command.SnapFrames = MagneticFrames;
        command.SetEditMode(EditMode);
        command.DefaultDuration = length;
        command.SwitchInOut = false;
        command.IsDynamic = (hint != "UseDefaultDuration") ? IsDynamicTransitionToolMode : false;

        List<System.Windows.Point> startFrameAdjustPointList = null;
        List<System.Windows.Point> endFrameAdjustPointList = null;
        // Adjust points are computed only on Drop, because reading frames from the sequence is not
        // needed during hover. For other actions both lists stay null.
        if (actionType == EditActionType.Drop)
        {
          GetMorphingTransitionAdjustPointList(actionParam.ToTrackIndex, position,
                                               ref startFrameAdjustPointList, ref endFrameAdjustPointList);
        }
        command.StartFrameAdjustPointList = startFrameAdjustPointList;
        command.EndFrameAdjustPointList = endFrameAdjustPointList;

        if (ret.CanDo)
          ret.CanDo = ExecuteCommand(command, actionType == EditActionType.Paste, testOnly);
      }

      if (!testOnly)
      {
        // A successful Drop raises TransitionInserted with the record id. After any action other
        // than Paste, insert and scrubbing state are cleared again.
        IsInsertAllowed = ret.CanDo;
        if (actionType == EditActionType.Drop && IsInsertAllowed && TransitionInserted != null)
          TransitionInserted(voId);

        if (actionType != EditActionType.Paste)
        {
          IsInsertAllowed = false;
          IsScrubbing = false;
        }
      }

      return ret;
    }

    //
    // gets adjust points for Morphing transition
    //
    private void GetMorphingTransitionAdjustPointList(
        uint trackIndex,
        MTime position,
        ref List<System.Windows.Point> startFrameAdjustPointList,
        ref List<System.Windows.Point> endFrameAdjustPointList)
    {
      // initialize adjust point lists
      startFrameAdjustPointList = new List<System.Windows.Point>();
      // Both lists are replaced with empty ones first, so the caller gets non-null lists even on
      // the early returns below.
      endFrameAdjustPointList = new List<System.Windows.Point>();

      // get track
      ITrack track = Sequence.GetTrack(trackIndex);
      if (track == null)
        return;

      // get clip
      uint clipIndex;
      uint clipIndex2;
      // Finds the clip covering one frame starting at position.
      track.GetRange(position, position + VideoFormat.FrameLength, out clipIndex, out clipIndex2);

      // get clips FadeIn/FadeOut
      MTime clipRecIn = track.GetRecIn(clipIndex);
      MTime clipRecOut = track.GetRecIn(clipIndex) + track.GetDuration(clipIndex);
      MTime clipRecFadeIn = track.GetRecFadeIn(clipIndex);
      MTime clipRecFadeOut = track.GetRecFadeOut(clipIndex);

      // get start and end frame position
      MTime startFramePosition = (MTime)0;
      MTime endFramePosition = (MTime)0;
      ID fxId = null;
      TransitionType transitionType =
        TransitionType.FadeIn;
      ITransition transition = track.GetFadeIn(clipIndex);
      // The clip midpoint decides which end the transition belongs to. For example, RecIn 10 with
      // duration 4 gives RecOut 14. The test compares position with (10 + 14) / 2 = 12, so
      // position 13 picks FadeOut and position 11 picks FadeIn.
      if (position >= (clipRecIn + clipRecOut) / 2)
      {
        transitionType = TransitionType.FadeOut;
        transition = track.GetFadeOut(clipIndex);
      }
      MorphingTransitionHelper.GetStartFrameAndEndFramePosition(
          transitionType, clipRecIn, clipRecOut, clipRecFadeIn, clipRecFadeOut, VideoFormat.FrameLength,
          ref startFramePosition, ref endFramePosition);
      if (transition != null)
        fxId = transition.ObjectId;

      // get current sequence frames
      BitmapSource startFrame = null;
      BitmapSource endFrame = null;
      startFrame = MorphingTransitionHelper.GetFrameFromSeqence(Sequence, trackIndex, startFramePosition);
      endFrame = MorphingTransitionHelper.GetFrameFromSeqence(Sequence, trackIndex, endFramePosition);
      // With no frame on either side, the empty lists stay as they are.
      if (startFrame == null && endFrame == null)
        return;
      if (startFrame == null || endFrame == null)
      {
        BitmapSource frame = null;
        if (startFrame == null)
        {
          frame = endFrame;
        }
        else if (endFrame == null)
        {
          frame = startFrame;
        }
        // get black frame
        BitmapSource blackFrame = MorphingTransitionHelper.GetBlackFrameWithSameFormatAndSize(frame);
        if (startFrame == null)
          startFrame = blackFrame;
        if (endFrame == null)
          endFrame = blackFrame;
      }

      // start frame
      if (startFrame != null)
      {
        startFrameAdjustPointList = MorphingTransitionHelper.GetAdjustPointList(startFrame);
      }

      // end frame
      if (endFrame != null)
      {
        endFrameAdjustPointList = MorphingTransitionHelper.GetAdjustPointList(endFrame);
      }
    }

    /// <summary>
    /// Get last clip in Mark in - Mark out range
    /// </summary>
    private double GetLastClip(uint trackIndex)
    {
      // Returns the end time of the last clip that ends at or before MarkOut, or 0 when the track
      // is missing or out of range. The loop stops at the first clip ending after MarkOut. For
      // example, with clips ending at 3, 6 and 9 and MarkOut 7, the result is 6.
      double last = 0;
      if (trackIndex >= Sequence.GetTrackCount())
        return last;

      ITrack track = Sequence.GetTrack(trackIndex);

      if (track == null)
        return last;

      uint length = track.GetTrackLength();

      for (uint i = 0; i < length; i++)
      {
        double endClipTime = track.GetClipTime(i, 1);
        if (endClipTime > MarkOut)
          break;
        last = endClipTime;
      }
      return last;
    }

    MTime GetClipBeginTime(uint trackIndex, double clipLen)
    {
      MTime val;
      double frameLen = VideoFormat.FrameLength;

      // Outside mark in/out mode, the clip starts at the scrubber, aligned to the frame grid.
      if (!IsMarkInOutMode)
      {
        val = new MTime(ScrubberTime).Align(frameLen);
        return val;
      }

      // Every case except mark-out-only starts the clip at MarkIn.
      if (!isMarkInMode && !isMarkOutMode)
        val = new MTime(MarkIn).Align(frameLen);

      else if (isMarkInMode && !isMarkOutMode)
        val = new MTime(MarkIn).Align(frameLen);

      else if (!isMarkInMode && isMarkOutMode)
      {
        // In mark-out-only mode the clip is placed to end at MarkOut when it fits after the last
        // clip, and otherwise right after the last clip. For example, with last = 6 and MarkOut =
        // 7, a clip of length 1 starts at 6 (7 − 1). A clip of length 2 does not fit (6 + 2 > 7)
        // and starts at 6.
        double last = GetLastClip(trackIndex);
        if (last + clipLen <= MarkOut)
          val = (MTime)(MarkOut - clipLen);
        else
          val = new MTime(last).Align(frameLen);
      }
      else
        val = new MTime(MarkIn).Align(frameLen);

      // The MarkOut − clipLen branch is not aligned where it is computed, so the final Align snaps
      // every branch to the frame grid.
      return val.Align(frameLen);
    }

    /// <summary>
    /// Returns the free time from one frame after position up to the next clip start, 0 if that
    /// shifted point lies inside a clip, or the remaining span when no clip follows. With frame
    /// length 0.04 and position 4.96, the point becomes 5.0; if the next clip starts at 7, the
    /// result is 2.0.
    /// </summary>
    MTime GetClipLenght(uint trackIndex, double position, double clipStart, double clipEnd)
    {
      if (trackIndex >= Sequence.GetTrackCount())
        return (MTime)0.0;
      position = position + VideoFormat.FrameLength;
      ITrack track = Sequence.GetTrack(trackIndex);
      if (track == null)
        return (MTime)0.0;
      uint length = track.GetTrackLength();
      double itimeIn;
      double itimeOut;

      for (uint i = 0; i < length; i++)
      {
        itimeIn = track.GetClipTime(i, 0);
        itimeOut = track.GetClipTime(i, 1);
        // In mark in/out mode, clips starting at or after MarkOut are ignored. If no clip is
        // found, the space up to MarkOut is returned instead of clipEnd − clipStart.
        if (IsMarkInOutMode && itimeIn >= MarkOut)
          break;
        if (itimeIn > position)
          return (MTime)(itimeIn - position);
        if (itimeIn <= position && itimeOut >= position)
          return (MTime)0.0;
      }

      if (!IsMarkInOutMode)
        return (MTime)(clipEnd - clipStart);
      else
        return (MTime)(MarkOut - position);
    }

    /// <summary>
    /// Tells whether the point one frame after position lies inside any clip, with both ends
    /// counted as inside. For example, with a frame of 0.04 s, position 2.0 is tested as 2.04,
    /// which is inside a clip spanning 1 to 3.
    /// </summary>
    bool IsAtClipArea(uint trackIndex, double position)
    {
      if (trackIndex >= Sequence.GetTrackCount())
        return false;
      position += VideoFormat.FrameLength.Seconds;

      ITrack track = Sequence.GetTrack(trackIndex);
      if (track == null)
        return false;
      uint length = track.GetTrackLength();
      double itimeIn;
      double itimeOut;

      for (uint i = 0; i < length; i++)
      {
        itimeIn = track.GetClipTime(i, 0);
        itimeOut = track.GetClipTime(i, 1);
        if (itimeIn <= position && itimeOut >= position)
          return true;
      }
      return false;
    }

    #endregion
  }

  #endregion TimelineModel
}
