/*
 * Edit actions for trimming, fading, resizing, routing and transition timing on the timeline, plus
 * the selection logic that expands a click or drag into every related clip. Each DoEditAction_
 * method returns success on Hover before building any command. Otherwise it fills one or more
 * sequence commands from its parameter, EditMode and GetSequence(), and passes each to
 * ExecuteCommand with flags for Do and testOnly. The selection helpers share three fields:
 * _selectAllClip collects clip positions, _arrayGroup records group numbers already handled, and
 * _queue holds group numbers still to visit. SelectMouseClip and the two shift-click paths fill
 * _selectAllClip, expand each new clip through SelectClipBFSTraverse, and then call
 * ClearUnnecessaryClip and AllClipsSelectCommand, while ClickClipCursor separately handles the
 * scrubber and the SelectionChanged and FocusChanged events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;
using Braveren.RenroTia.ElromexTools;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// The internal data model for Timeline.
    /// </summary>
    public partial class TimelineModel : SequenceModel, ITimelineModel, INestedObjectEditorHost, IStuffInsert, IVolumeOperator, IResolutionSettings
    {
        /// <summary>
        /// Steps the next monitor position one way or the other through an
        /// ISequenceNextMonitorPositionCommand. A true parameter value gives direction 1 and false
        /// gives -1. The parameter is cast with as and then read, so it must be an
        /// EditActionParameterBool.
        /// </summary>
        private IEditActionResult DoEditAction_clipTrimNextMonitorPosition( EditActionType actionType, EditActionParameterBase parameter, bool testOnly )
        {
            if( actionType == EditActionType.Hover )
            {
                return EditActionResultBase.SuccessResult;
            }

            IEditActionResult retVal = EditActionResultBase.ErrorResult;

            EditActionParameterBool p = parameter as EditActionParameterBool;

            ISequenceNextMonitorPositionCommand cmd = CreateCommand<ISequenceNextMonitorPositionCommand>();
            cmd.direction = p.Value ? 1 : -1;
            cmd.SetEditMode( EditMode );
            cmd.SetSequence( GetSequence() );
			
			// CanDo carries ExecuteCommand's result; the second argument is true only for a Do
			// action, so Preview and other types pass false.
			retVal.CanDo = ExecuteCommand( cmd, (actionType == EditActionType.Do), testOnly );

            return retVal;
        }

        /// <summary>
        /// Trims a clip edge by the dragged shift through an ISequenceAdjustCommand.
        /// _curAdjustClipIndex latches the clip under the pointer between calls, with uint.MaxValue
        /// meaning nothing is latched. Hover resets that latch and the edit mode. A Preview that is
        /// not testOnly checks the latched clip for pan-and-zoom keyframes and for
        /// IsSoundStageExtClip, may stop early, and clears the latch so the next call looks the
        /// clip up again.
        /// </summary>
        private IEditActionResult DoEditAction_clipAdjust( EditActionType actionType, EditActionParameterBase parameter, bool testOnly )
        {
            if( actionType == EditActionType.Hover )
            {
                TimelineEditModes = TimelineEditModes.none;
                _curAdjustClipIndex = uint.MaxValue;
                return EditActionResultBase.SuccessResult;
            }

            IEditActionResult retVal = EditActionResultBase.ErrorResult;

            EditActionParameterClipAdjust p = parameter as EditActionParameterClipAdjust;

            ISequenceAdjustCommand cmd = CreateCommand<ISequenceAdjustCommand>();

            // The shift is aligned to VideoFormat.FrameLength before it reaches the command.
            MTime clipAdjustDelta = new MTime( p.Shift ).Align( VideoFormat.FrameLength );

            // Only a non-test call resolves the clip, and only when none is latched; if
            // GetClipIndexFromTime finds no clip at p.Position on p.TrackIndex, the latch stays
            // uint.MaxValue and the Preview checks below are skipped.
            if( !testOnly && _curAdjustClipIndex == uint.MaxValue )
            {
                UInt32 iTempClip = 0;
                if( SequenceHelper.GetClipIndexFromTime( p.Position, Sequence, p.TrackIndex, out iTempClip ) )
                {
                   _curAdjustClipIndex = iTempClip;
        }
            }

            // The keyframe dialog and the IsSoundStageExtClip block run only for a non-test
            // Preview; a Do action goes straight on to fill and execute the command.
            if( !testOnly && actionType == EditActionType.Preview )
            {
                ITrack track = Sequence.GetTrack( p.TrackIndex );

                if( track != null )
                {
                    bool bFoundPanAndZoomKeyframe = false;
                    bool bIsSoundStageClip = false;
                    //Check for SoundStage and PanAndZoom clip being adjusted.
                    if( ( _curAdjustClipIndex != UInt32.MaxValue ) )
                    {
                        if( SequenceHelper.IsClipPanAndZoomAssignedAssigned( track, _curAdjustClipIndex ) )
                        {
                            //Check if the PAZ clip has any keyframes.
                            IOperatorProperty opLoc = track.GetFormatterCustomProperty( _curAdjustClipIndex );
                            if( opLoc != null )
                            {
                                // One parameter with KeyframesEnabled is enough to ask the user,
                                // so the scan stops at the first hit.
                                for( Int32 j = 0; j < opLoc.Parameters.Count; ++j )
                                {
                                    if( opLoc.Parameters[ j ].KeyframesEnabled )
                                    {
                                        bFoundPanAndZoomKeyframe = true;
                                        break;
                                    }
                                }
                            }
                        }
                        bIsSoundStageClip = SequenceHelper.IsSoundStageExtClip( Sequence, p.TrackIndex, _curAdjustClipIndex );
                        // Clearing the latch here means the clip at p.Position is looked up afresh
                        // on the next non-test call.
                        _curAdjustClipIndex = uint.MaxValue;
                    }

                    // Remove sets NeedRemovePAZKeyframe on the command, Cancel resets the edit
                    // mode and aborts with the error result, and any other answer continues
                    // without removing keyframes.
                    if( bFoundPanAndZoomKeyframe )
                    {
                        PanAndZoomAskRemoveKeyframeDialog dlg = new PanAndZoomAskRemoveKeyframeDialog();
                        dlg.ShowDialog();
                        if( dlg.PanAndZoomAskRemoveKeyframeMode == PanAndZoomAskRemoveKeyframeEnum.Remove )
                        {
                            cmd.NeedRemovePAZKeyframe = true;
                        }
                        else if( dlg.PanAndZoomAskRemoveKeyframeMode == PanAndZoomAskRemoveKeyframeEnum.Cancel )
                        {
                            TimelineEditModes = TimelineEditModes.none;
                            return EditActionResultBase.ErrorResult;
                        }
                    }

                    // A clip for which IsSoundStageExtClip is true blocks the adjust: a modal
                    // error with a translated message is shown when an IErrorHandler is
                    // registered, and the error retVal is returned without executing the command.
                    if( bIsSoundStageClip )
                    {
                        IErrorHandler errorHandler = PublicInterface.Get<IErrorHandler>();
                        if( errorHandler != null )
                        {
                            errorHandler.ReportModalError( null, "SmartSound", StringTranslator.GetString( @"Desktop.MusicGenerator.RenderNeedsUI" ), "SmartSound" );
                        }
                        return retVal;
                    }
                }
            }

            // The command gets the pointer position, the aligned shift, the track, the snap
            // distance from MagneticFrames and whether both edges are trimmed (p.Both).
            cmd.Position = new MTime( p.Position );

            cmd.Shift = clipAdjustDelta;
            cmd.TrackIndex = p.TrackIndex;
            cmd.SetEditMode( EditMode );
            cmd.SetSequence( GetSequence() );
            cmd.SnapFrames = MagneticFrames;
            cmd.TrimBoth = p.Both;

            // The mode is set to clipAdjusting before execution and afterwards stays clipAdjusting
            // only for Do; Preview and other types return it to none. testOnly calls leave
            // TimelineEditModes untouched.
            if( !testOnly )
            {
                TimelineEditModes = TimelineEditModes.clipAdjusting;
            }

            retVal.CanDo = ExecuteCommand( cmd, (actionType == EditActionType.Do), testOnly );

            if( !testOnly )
            {
                TimelineEditModes = ( actionType == EditActionType.Do ) ? TimelineEditModes.clipAdjusting : TimelineEditModes.none;
            }

            return retVal;
        }

        /// <summary>
        /// Moves a clip fade edge through an ISequenceAdjustFadeCommand, with the shift aligned to
        /// the frame length as in the clip adjust. Unlike DoEditAction_clipAdjust it sets the edit
        /// mode once, before execution: fadeAdjusting for Do and none otherwise, and it has no
        /// latch, dialog or IsSoundStageExtClip check.
        /// </summary>
        private IEditActionResult DoEditAction_clipAdjustFade( EditActionType actionType, EditActionParameterBase parameter, bool testOnly )
        {
            if( actionType == EditActionType.Hover )
            {
                return EditActionResultBase.SuccessResult;
            }

            IProjectSettingsInspectorControlPanelModel projSetModel = PublicInterface.Get<IProjectSettingsInspectorControlPanelModel>();

            IEditActionResult retVal = EditActionResultBase.ErrorResult;

            EditActionParameterClipAdjust p = parameter as EditActionParameterClipAdjust;

            ISequenceAdjustFadeCommand cmd = CreateCommand<ISequenceAdjustFadeCommand>();

            MTime clipAdjustDelta = new MTime( p.Shift ).Align( VideoFormat.FrameLength );

            if( !testOnly )
            {
                TimelineEditModes = ( actionType == EditActionType.Do ) ? TimelineEditModes.fadeAdjusting : TimelineEditModes.none;
            }

            cmd.Position = new MTime( p.Position );
            cmd.Shift = clipAdjustDelta;
            cmd.TrackIndex = p.TrackIndex;
            cmd.SetEditMode( EditMode );
            cmd.SetSequence( GetSequence() );
            cmd.SnapFrames = MagneticFrames;
            // IsOverlap is true only when the IProjectSettingsInspectorControlPanelModel could be
            // resolved and reports IsOverLapOrMaintainTimeline; a missing model counts as false.
            cmd.IsOverlap = ( projSetModel != null ) && ( projSetModel.IsOverLapOrMaintainTimeline );

            retVal.CanDo = ExecuteCommand( cmd, (actionType == EditActionType.Do), testOnly );

            return retVal;
        }


        /// <summary>
        /// Sets a new duration through ISequenceSelectionSetDurationCommand. Before building it,
        /// every entry of _selectAllClip is checked, and the first one for which
        /// IsSoundStageExtClip is true reports a modal error and returns the error result, so the
        /// command is never executed. An empty _selectAllClip passes the check.
        /// </summary>
        private IEditActionResult DoEditAction_clipSetDuration( EditActionType actionType, EditActionParameterBase parameter, bool testOnly )
        {
            if( actionType == EditActionType.Hover )
            {
                return EditActionResultBase.SuccessResult;
            }

            IEditActionResult retVal = EditActionResultBase.ErrorResult;

            // The check reads the collected _selectAllClip list, not the tracks' own selection
            // flags.
            foreach( ClipInfo clip in _selectAllClip )
            {
                bool bIsSoundStageClip = SequenceHelper.IsSoundStageExtClip( Sequence, clip.trackIndex, clip.clipIndex );
                if( bIsSoundStageClip )
                {
                    IErrorHandler errorHandler = PublicInterface.Get<IErrorHandler>();
                    if( errorHandler != null )
                    {
                        errorHandler.ReportModalError( null, "SmartSound", StringTranslator.GetString( @"Desktop.MusicGenerator.RenderNeedsUI" ), "SmartSound" );
                    }
                    return retVal;
                }
            }

            EditActionParameterTime p = parameter as EditActionParameterTime;

            ISequenceSelectionSetDurationCommand cmd = CreateCommand<ISequenceSelectionSetDurationCommand>();

            // The duration is taken as is from p.Time; unlike the adjust actions it is not aligned
            // to the frame length here.
            cmd.SetDuration( new MTime( p.Time ) );
            cmd.SetEditMode( EditMode );
            cmd.SetSequence( GetSequence() );
			
			retVal.CanDo = ExecuteCommand( cmd, (actionType == EditActionType.Do), testOnly );

            return retVal;
        }

        /// <summary>
        /// Applies p.Categories to every selected clip on every track by creating and executing one
        /// IRoutingCommand per selected clip. retVal.CanDo is overwritten each time, so the result
        /// reflects the last clip processed; with no selected clip the error result is returned
        /// unchanged.
        /// </summary>
        private IEditActionResult DoEditAction_clipRouting( EditActionType actionType, EditActionParameterBase parameter, bool testOnly )
        {
            if( actionType == EditActionType.Hover )
            {
                return EditActionResultBase.SuccessResult;
            }

            IEditActionResult retVal = EditActionResultBase.ErrorResult;

            EditActionParameterClipRouting p = parameter as EditActionParameterClipRouting;

            for( uint iTrack = 0; iTrack < Sequence.GetTrackCount(); iTrack++ )
            {
                ITrack track = Sequence.GetTrack( iTrack );

                if( track != null )
                {
                    // Clip indices run up to GetTrackLength(); each IsSelected clip gets its own
                    // command built from the same categories, edit mode and sequence.
                    for( uint iClip = 0; iClip < track.GetTrackLength(); iClip++ )
                    {
                        if( track.IsSelected( iClip ) )
                        {
                            IRoutingCommand cmd = CreateCommand<IRoutingCommand>();
                            cmd.ClipIndex = iClip;
                            cmd.TrackIndex = iTrack;
                            cmd.Categories = p.Categories;
                            cmd.SetEditMode( EditMode );
                            cmd.SetSequence( GetSequence() );

                            retVal.CanDo = ExecuteCommand( cmd, (actionType == EditActionType.Do), testOnly );
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Sets the transition duration of one clip on one track named in the parameter; the
        /// duration is aligned to the frame length and the transition type is passed along as
        /// given.
        /// </summary>
        private IEditActionResult DoEditAction_clipTransitionDuration( EditActionType actionType, EditActionParameterBase parameter, bool testOnly )
        {
            if( actionType == EditActionType.Hover )
            {
                return EditActionResultBase.SuccessResult;
            }

            IEditActionResult retVal = EditActionResultBase.ErrorResult;

            EditActionParameterSetTransitionDuration p = parameter as EditActionParameterSetTransitionDuration;

            ISequenceSetTransitionDurationCommand cmd = CreateCommand<ISequenceSetTransitionDurationCommand>();

            cmd.ObjectIndex = p.ClipIndex;
            cmd.TrackIndex = p.TrackIndex;
            cmd.Type = p.TransitionType;
            cmd.Duration = p.Duration.Align( VideoFormat.FrameLength );
            cmd.SetEditMode( EditMode );
            cmd.SetSequence( GetSequence() );

            retVal.CanDo = ExecuteCommand( cmd, (actionType == EditActionType.Do), testOnly );

            return retVal;
        }

        /// <summary>
        /// Entry point for selection changes made elsewhere; it passes bMoveView false, so only the
        /// scrubber may move and the view stays where it is.
        /// </summary>
        public void OnExternalSelectionChanged( SelectionType selectionType, uint trackIndex, Braveren.TaltaNia.MTime position )
        {
            UpdateOnSelectionChanged( selectionType, trackIndex, position, false );
        }

        /// <summary>
        /// Keeps the scrubber inside the clip that a Replace selection lands on. Other selection
        /// types, a missing track or a position over empty space leave everything as is. GetRange
        /// is asked for the one-frame span starting at position, and when its two returned indices
        /// are equal no clip covers that frame.
        /// </summary>
        private void UpdateOnSelectionChanged(SelectionType selectionType, uint trackIndex, MTime position, bool bMoveView )
        {
            if( selectionType != SelectionType.Replace )
            {
				return;
			}

			ITrack track = Sequence.GetTrack(trackIndex);
			if( track == null )
			{
				return;
			}

			uint clipIndexL, clipIndexR;
			track.GetRange( position, position + VideoFormat.FrameLength, out clipIndexR, out clipIndexL );
			if (clipIndexL == clipIndexR)
			{
				// Empty space.
				return;
			}
    
            var recIn = track.GetRecIn( clipIndexR ).Align( VideoFormat.FrameLength );
            var recOut = ( track.GetRecIn( clipIndexR ) + track.GetDuration( clipIndexR ) ).Align( VideoFormat.FrameLength );
            var myScrubberTime = new MTime( ScrubberTime ).Align( VideoFormat.FrameLength );

            // The clip span is half-open: with a rec-in of 4 s and a duration of 2 s, a scrubber
            // at 5 s stays, while one at 6 s or 3 s jumps to 4 s. Both ends and the scrubber time
            // are frame-aligned before comparing.
            var moveScrub = myScrubberTime < recIn || myScrubberTime >= recOut;
            if( moveScrub )
            {
                // ScrubberTime is written with IsScrubbing set to true and reset to false straight
                // after.
                IsScrubbing = true;
                ScrubberTime = (double)recIn;
                IsScrubbing = false;
            }
            // With bMoveView true the view is moved to position whether or not the scrubber moved.
            if( bMoveView )
            {
                MoveView( position, true );
		}
		}

        /// <summary>
        /// Raises FocusChanged with the left index that GetRange returns at position, but only when
        /// that index is below the track's clip count and a handler is attached. focusTrack is used
        /// without a null check, so focusTrackIndex must name an existing track.
        /// </summary>
        private void RaiseFocusChanged( uint focusTrackIndex, MTime position )
        {
            ITrack focusTrack = Sequence.GetTrack( focusTrackIndex );

            UInt32 iRangeLeft = 0;
            UInt32 iRangeRight = 0;
            focusTrack.GetRange( position, position, out iRangeLeft, out iRangeRight );

            if( iRangeLeft < focusTrack.GetClipCount() && FocusChanged != null )
            {
                FocusChanged( focusTrackIndex, iRangeLeft );
            }
        }

        //Gets a group different from zero that is not empty inside the table created earlier from selected clips
        private ArrayList FindGroup()
        {
            // Returns each distinct group number of group-selected clips once, in the order first
            // met track by track; clips with UNGROUPCLIP are left out, so the list is empty when
            // nothing grouped is group-selected.
            ArrayList selectGroup = new ArrayList();

            for( uint i = 0; i < TrackStructure.Count; i++ )
            {
                ITrack track = Sequence.GetTrack( i );
                if( track == null )
                {
                    continue;
                }

                uint clipCount = track.GetTrackLength();
                for( uint j = 0; j < clipCount; j++ )
                {
                    if( track.IsGroupSelected( j ) ) //Check if the clip is Group Selected
                    {
                        uint groupType = track.GetGroup( j );
                        if( ( groupType != UNGROUPCLIP ) && !selectGroup.Contains( groupType ) ) //Group != 0 
                        {
                            selectGroup.Add( groupType );
                        }
                    }
                }
            }
            return selectGroup;
        }

        //Clip Select Command
        private bool ClipSelectCommand( uint curTrack, double curTime )
        {
            // Issues an Extend selection on track curTrack covering curTime up to its VariedUp()
            // value. When IsFeatureEnabled reports FeatureSmartMode, bSelectAfter is set only if
            // Shift and Control are both held. The edit mode becomes command before execution, and
            // the method returns true whatever ExecuteCommand reports.
            IEditActionResult retVal = EditActionResultBase.ErrorResult;

            ISequenceSelectCommand cmd = CreateCommand<ISequenceSelectCommand>();
            cmd.SetSequence( GetSequence() );
            cmd.SetEditMode( EditMode );
            cmd.SetRegion( curTrack, curTrack, new MTime( curTime ), new MTime( curTime ).VariedUp(), SelectionType.Extend, false );
            if( IsFeatureEnabled[ PixieFeatureenum.FeatureSmartMode.ToString() ] )
            {
                cmd.bSelectAfter = ( KeyboardModeShift && KeyboardModeControl );
            }
            TimelineEditModes = TimelineEditModes.command;
            retVal.CanDo = ExecuteCommand( cmd );

            return true;
        }

        /// <summary>
        /// Returns the middle of a clip as the mean of GetClipTime with index 0 and 1, for example
        /// 12 for a clip from 10 to 14; a null track or an out-of-range clip index gives 0.
        /// </summary>
        private double GetClickClipTime( ITrack track, uint clipIndex )
        {
            if( track == null || clipIndex >= track.GetClipCount() )
            {
                return 0;
            }
            return ( track.GetClipTime( clipIndex, 0 ) + track.GetClipTime( clipIndex, 1 ) ) / 2;
        }

        //Clear All  
        private bool ClearSelectGroup()
        {
            // Runs ClipSelectCommand at the midpoint of each group-selected clip on every track,
            // so each such clip gets its own Extend select at a time inside it; the method returns
            // true in all cases.
            for( uint trackIndex = 0; trackIndex < TrackStructure.Count; trackIndex++ )
            {
                ITrack track = Sequence.GetTrack( trackIndex );
                if( track == null )
                {
                    continue;
                }

                uint clipCount = track.GetTrackLength();
                for( uint clipIndex = 0; clipIndex < clipCount; clipIndex++ )
                {
                    if( track.IsGroupSelected( clipIndex ) ) //Check if the clip is Group Selected
                    {
                        double curTime = GetClickClipTime( track, clipIndex );
                        ClipSelectCommand( trackIndex, curTime ); //ClipSelectClear Command 
                    }
                }
            }

            return true;
        }
        
        //Determine whether it is a sub-track clip and add it to the array.
        //curTrack: The current track index.
        //clipBegin£ºClip's start time.
        //clipEnd: Clip's end time.
        private void SubTrackClip( uint curTrack, double clipBegin, double clipEnd, Guid faGuid )
        {
            // Called with the track after a clip's own track. Tracks with sub-level 0 or an index
            // past the track count are skipped, and times given in reverse order are swapped.
            // Every clip in range whose media Guid equals faGuid is added once to _selectAllClip;
            // its group number, if not yet in _arrayGroup, is queued and recorded so
            // SelectClipBFSTraverse selects that whole group, while UNGROUPCLIP is appended to
            // _arrayGroup each time it is met.
            if( curTrack >= Sequence.GetTrackCount() ||     //Invalid Track Index 
                Sequence.GetTrackSubLevel( curTrack ) == 0) //Verify if it is a child clip.
            {
                return;
            }

            ITrack track = Sequence.GetTrack( curTrack );
            if( track == null )
            {
                return;
            }

            uint iRangeR, iRangeL;
            if( clipEnd < clipBegin )
            {
                double switchTime = clipBegin;
                clipBegin = clipEnd;
                clipEnd = switchTime;
            }
            // Indices from iRangeL up to but not including iRangeR are visited.
            track.GetRange( new MTime( clipBegin ), new MTime( clipEnd ), out iRangeL, out iRangeR );

            for( uint iClipindex = iRangeL; iClipindex < iRangeR; ++iClipindex )
            {
                if( SequenceHelper.GetClipMediaGuid( track, iClipindex ) == faGuid )    // Verify if it is a child clip of a selected parent clip.
                {
                   ClipInfo clip;
                    clip.trackIndex = curTrack;
                    clip.clipIndex = iClipindex;
                    // ClipInfo is a struct filled field by field, so the Contains test looks for
                    // an entry with the same track and clip index.
                    if( !_selectAllClip.Contains( clip ) )
                    {
                        _selectAllClip.Add( clip );
                    }

                    uint iGroup = track.GetGroup( iClipindex );
                    if( iGroup != UNGROUPCLIP && !_arrayGroup.Contains( iGroup ) )
                    {
                        _queue.Enqueue( iGroup );
                        _arrayGroup.Add( iGroup );
                    }
                    if( iGroup == UNGROUPCLIP )
                    {
                        _arrayGroup.Add( iGroup );
                    }
                }
            }
        }

        //Determine whether it is a parent track clip and add it to the array.
        //curTrack: The current track index.
        //clipBegin£ºClip's start time.
        //clipEnd: Clip's end time.
        //faGuid: The components contained in the fathet track.(ClipMediaGuid).
        //faClipIndex: The index of the test clip in the fathet track.
        private bool FatherTrackClip( uint curTrack, double clipBegin, double clipEnd, Guid faGuid, uint faClipIndex )
        {
            // Tells whether a clip on parent-level track curTrack with media Guid faGuid overlaps
            // clip faClipIndex of track curTrack + 1 and is already in _selectAllClip. Overlap
            // uses the later mark-in and the earlier mark-out: mark-ins 2 and 3 with mark-outs 8
            // and 6 give 3 to 6, which counts since 6 > 3, while equal bounds do not. A track with
            // sub-level above 0, or one with no following track, gives false.
            if( curTrack >= Sequence.GetTrackCount() || curTrack < 0 ||     // Invalid Track Index 
                Sequence.GetTrackSubLevel( curTrack ) > 0 )                 // Verify if it is a parent clip.
            {
                return false;
            }

            ITrack faTrack = Sequence.GetTrack( curTrack );
            ITrack seTrack = Sequence.GetTrack( curTrack + 1 );
            if( faTrack == null || seTrack == null)
            {
                return false;
            }

            uint iRangeR, iRangeL;
            faTrack.GetRange( new MTime( clipBegin ), new MTime( clipEnd ), out iRangeL, out iRangeR );
            for( uint iClipindex = iRangeL; iClipindex < iRangeR; ++iClipindex )
            {
                if( SequenceHelper.GetClipMediaGuid( faTrack, iClipindex ) == faGuid )
                {
                    IBaseClip clip = faTrack.GetClip( iClipindex );

                    MTime Begin = faTrack.GetMarkIn( iClipindex ) >= seTrack.GetMarkIn( faClipIndex ) ? faTrack.GetMarkIn( iClipindex ) : seTrack.GetMarkIn( faClipIndex );
                    MTime End = faTrack.GetMarkOut( iClipindex ) <= seTrack.GetMarkOut( faClipIndex ) ? faTrack.GetMarkOut( iClipindex ) : seTrack.GetMarkOut( faClipIndex );

                    if( End > Begin )
                    {
                        ClipInfo clip1;
                        clip1.clipIndex = iClipindex;
                        clip1.trackIndex = curTrack;
                        if( _selectAllClip.Contains( clip1 ) ) //Verify if it is a child clip of a selected parent clip.
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        //Initiate a traversal starting from the source clip to find out which clips will be grouped with it.
        private void SelectClipBFSTraverse( uint trackIndex, uint clipIndex )
        {
            // Expands one clip into everything linked with it, breadth first. An ungrouped clip
            // only pulls in matching clips on the next track through SubTrackClip. A grouped clip
            // queues its group unless it is already handled; each dequeued group is recorded in
            // _arrayGroup and fully selected by SelectGroup, whose SubTrackClip calls may queue
            // further groups, so the loop runs until no new group appears. The queue is cleared
            // first, so groups left from an earlier call are dropped.
            _queue.Clear();
            if( trackIndex >= Sequence.GetTrackCount() )
            {
                return;
            }

            ITrack track = Sequence.GetTrack( trackIndex );
            if( track == null )
            {
                return;
            }

            uint group = track.GetGroup( clipIndex );
            // UNGROUPCLIP is recorded in _arrayGroup and never queued, since SelectGroup matches
            // no clip for that value.
            if( group == UNGROUPCLIP )
            {
                _arrayGroup.Add( group );
                SubTrackClip( trackIndex + 1, track.GetClipTime( clipIndex, 0 ), track.GetClipTime( clipIndex, 1 ), SequenceHelper.GetClipMediaGuid( track, clipIndex ) );
            }
            else if( !_arrayGroup.Contains( group ) && !_queue.Contains( group ) )
            {
                _queue.Enqueue( group );
            }

            while( _queue.Count > 0 )
            {
                group = _queue.Dequeue();   // deque
                _arrayGroup.Add( group );
                SelectGroup( group );       // Select
            }

        }

        //Traverse, Check target clips and place them in the array
        // Selects all clips in all tracks that correspond to a given group number, and does whatever processing is appropriate.
        // groupType: Identifies the clips that have this group number.
        private bool SelectGroup( uint groupType )
        {
            // Adds every clip on every track whose group equals groupType to _selectAllClip, and
            // hands each newly added clip's matching clips on the next track to SubTrackClip.
            // UNGROUPCLIP never matches, so calling it with that value selects nothing. Always
            // returns true.
            for( uint curTrack = 0; curTrack < TrackStructure.Count; curTrack++ )
            {
                ITrack Track = Sequence.GetTrack( curTrack );
                if( Track == null )
                {
                    continue;
                }

                uint clipCount = Track.GetTrackLength();
                for( uint curClip = 0; curClip < clipCount; curClip++ )
                {
                    uint currectGroup = Track.GetGroup( curClip );
                    if( ( currectGroup != UNGROUPCLIP ) && ( currectGroup == groupType ) )  // Select All				
                    {
                        ClipInfo clip;
                        clip.trackIndex = curTrack;
                        clip.clipIndex = curClip;
                        // Only newly added clips trigger SubTrackClip, so a clip reached twice
                        // does not rescan the next track.
                        if( !_selectAllClip.Contains( clip ) )
                        {
                            _selectAllClip.Add( clip );

                            // Sub-track processing
                            SubTrackClip( curTrack + 1, Track.GetClipTime( curClip, 0 ), Track.GetClipTime( curClip, 1 ), SequenceHelper.GetClipMediaGuid( Track, curClip ) ); // Child track processing.				
                        }
                    }
                }
            }
            return true;
        }

       /// <summary>
       /// Selects the clip at position on one track with the given selection type and returns
       /// ExecuteCommand's result. A Replace on an Effect track first raises a change for
       /// SelectedEffectTrack. The track is read without a null check, so startTrack must exist.
       /// userData is passed to the command, and when FeatureSmartMode is enabled holding Shift and
       /// Control together sets bSelectAfter.
       /// </summary>
       public bool SelectSingle(uint startTrack, MTime position, SelectionType selectType, object userData = null)
        {
            if( ( selectType == SelectionType.Replace ) && ( Sequence.GetTrack( startTrack ).GetTrackType() == TrackType.Effect ) )
            {
                OnPropertyChanged( "SelectedEffectTrack" );
            }

            ISequenceSelectCommand cmd = CreateCommand<ISequenceSelectCommand>();

            cmd.SetSequence( GetSequence() );
			cmd.SetEditMode(EditMode);
			cmd.SetRegion(startTrack, startTrack, position, position.VariedUp(), selectType, false);
            cmd.UserData = userData;
            if( IsFeatureEnabled[ PixieFeatureenum.FeatureSmartMode.ToString() ] )
            {
                cmd.bSelectAfter = ( KeyboardModeShift && KeyboardModeControl );
            }
			TimelineEditModes = TimelineEditModes.command;

			bool canDo = ExecuteCommand(cmd);

            return canDo;
        }
       
       /// <summary>
        /// Select All group Clip
        /// </summary>
        /// <param name="param">Select range parameters</param>
        /// <returns></returns>
        private bool SelectAllGroupClip(EditActionParameterSelect param)
        {
            // Walks tracks StartTrack through EndTrack inclusive and adds every clip that touches
            // the time range, skipping grouped clips whose group is already in _arrayGroup; each
            // new clip is expanded with SelectClipBFSTraverse. The tests are inclusive: for a
            // range from 5 to 8, clips 6–7, 2–6 and 7–12 qualify, and so does a clip ending
            // exactly at 5, while 9–12 does not.
            for (uint curTrack = param.StartTrack; curTrack <= param.EndTrack; curTrack++)
            {
                ITrack Track = Sequence.GetTrack(curTrack);
                if (Track == null)
                {
                    continue;
                }

                uint clipCount = Track.GetTrackLength();
                for (uint curClip = 0; curClip < clipCount; curClip++)
                {
                    double clipStartTime = Track.GetClipTime(curClip, 0);
                    double clipEndTime = Track.GetClipTime(curClip, 1);

                    uint curGroup = Track.GetGroup(curClip);
                    if ((curGroup != UNGROUPCLIP) && _arrayGroup.Contains(curGroup))
                    {
                        continue;
                    }
                    if ((param.StartTime <= clipStartTime && param.EndTime >= clipEndTime) ||
                        (param.StartTime >= clipStartTime && param.StartTime <= clipEndTime) ||
                        (param.EndTime >= clipStartTime && param.EndTime <= clipEndTime))
                    {
                        ClipInfo clip;
                        clip.trackIndex = curTrack;
                        clip.clipIndex = curClip;
                        if (!_selectAllClip.Contains(clip))
                        {
                            _selectAllClip.Add(clip);
                            SelectClipBFSTraverse(curTrack, curClip); // Select All Related
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Select Mouse Clip
        /// </summary>
        /// <param name="param">Select range parameters</param>
        private bool SelectMouseClip(EditActionParameterSelect param)
        {
            // A drag with equal start and end times selects nothing and returns false. Replace
            // clears _arrayGroup and _selectAllClip before collecting, Extend adds to the existing
            // lists, and any other type collects nothing new; in every case the lists are then
            // passed through ClearUnnecessaryClip and AllClipsSelectCommand.
            if (param.StartTime == param.EndTime)
            {
                return false;
            }

            if (param.SelectionType == SelectionType.Replace)
            {
                _arrayGroup.Clear();
                _selectAllClip.Clear();

                SelectAllGroupClip(param);
            }
			else if( param.SelectionType == SelectionType.Extend )
            {
                SelectAllGroupClip(param);
            }

            ClearUnnecessaryClip();

            AllClipsSelectCommand(); //Call Select Command 
            return true;
        }

        /// <summary>
        /// In the Selection Range in one Tracks Select
        /// </summary>
        /// <param name="param">Select range parameters</param>
        private bool SelectShiftClip_InOneTrack(EditActionParameterSelect param)
        {
            // Shift-click within one track finds the first clip whose span contains StartTime,
            // ends included, so at a boundary shared by two clips the lower index wins. The range
            // is widened to the lowest and highest group-selected clip on that track, and every
            // index in it is added and expanded; clicking clip 5 with clips 2 and 3 group-selected
            // gives clips 2 through 5. A click on empty space returns false without changing
            // anything.
            if (param.StartTrack >= Sequence.GetTrackCount())
            {
                return false;
            }

            ITrack mouseTrack = Sequence.GetTrack(param.StartTrack);         //  Currently selected track  
            if (mouseTrack == null)
            {
                return false;
            }

            uint hasSelect = 0;
            uint shiftLeft = 0;
            uint shiftRight = 0;
            uint clipCount = mouseTrack.GetTrackLength();

            for (uint curClip = 0; curClip < clipCount; curClip++)     // Get ShiftClip Left
            {
                double clipStartTime = mouseTrack.GetClipTime(curClip, 0);
                double clipEndTime = mouseTrack.GetClipTime(curClip, 1);
                if (param.StartTime >= clipStartTime && param.StartTime <= clipEndTime)
                {
                    shiftLeft = shiftRight = curClip;
                    hasSelect = 1;
                    break;
                }
            }

            if( hasSelect == 0 )
            {
                return false;
            }

            for (uint curClip = 0; curClip < clipCount; curClip++)     // Get ShiftClip Left and Right
            {
                if (mouseTrack.IsGroupSelected(curClip))
                {
                    if (curClip < shiftLeft)
                    {
                        shiftLeft = curClip;
                    }
                    if (curClip > shiftRight)
                    {
                        shiftRight = curClip;
                    }
                }
            }

            // Every index between the bounds is taken, including clips that were neither clicked
            // nor group-selected.
            for (uint i = shiftLeft; i <= shiftRight; i++)  // In ShiftClip Range 
            {
                uint curGroup = mouseTrack.GetGroup(i);
                ClipInfo clip;
                clip.trackIndex = param.StartTrack;
                clip.clipIndex = i;
                if (!_selectAllClip.Contains(clip))
                {
                    _selectAllClip.Add(clip);
                    SelectClipBFSTraverse(param.StartTrack, i); // Select All Relaed
                }
            }

            ClearUnnecessaryClip();
            AllClipsSelectCommand(); //Call command for select clips
            return true;
        }

        /// <summary>
        /// Finds the bounding box of the current selection across all tracks: the first and last
        /// track whose GetMinSelect is assigned, the smallest selection start and the largest
        /// selection end. If no track has a selection, startTrack is left at uint.MaxValue and
        /// endTrack, bgTime and endTime keep the values the caller passed in. endTrack only grows
        /// because tracks are visited in increasing order.
        /// </summary>
        private void Selection_GetSections(ref uint startTrack, ref uint endTrack, ref double bgTime, ref double endTime)
        {
            startTrack = uint.MaxValue;
            uint trackCount = Sequence.GetTrackCount();

            for (uint i = 0; i < trackCount; i++)
            {
                ITrack track = Sequence.GetTrack(i);
                MTime selectMin = track.GetMinSelect();
                MTime selectMax = track.GetMaxSelect();

                // An unassigned minimum marks a track with nothing selected; such tracks do not
                // affect the bounds.
                if (!selectMin.IsUnassigned)
                {
                    if (startTrack == uint.MaxValue)
                    {
                        startTrack = i;
                        endTrack = i;

                        bgTime = (double)selectMin;
                        endTime = (double)selectMax;
                    }
                    else
                    {
                        if (i > endTrack)
                        {
                            endTrack = i;
                        }

                        if (selectMin < (MTime)bgTime)
                        {
                            bgTime = (double)selectMin;
                        }

                        if (selectMax > (MTime)endTime)
                        {
                            endTime = (double)selectMax;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// In the Selection Range in all Tracks Select 
        /// </summary>
        /// <param name="param">Select range parameters</param>
        private bool SelectShiftClip_InAllTrack(EditActionParameterSelect param)
        {
            // Shift-click when the clicked track has no selected clip: the clip under StartTime is
            // merged into the existing selection's bounding box, and every clip on the tracks in
            // that box that overlaps its time span is added and expanded.
            double selectAreaBgTime = double.NaN;
            double selectAreaEndTime = double.NaN;

            uint selectTrackBg = uint.MaxValue;
            uint selectTrackEnd = uint.MaxValue;

            uint clickTrackIndex = uint.MaxValue;

            if (param.StartTrack >= Sequence.GetTrackCount())
            {
                return false;
            }

            ITrack mouseTrack = Sequence.GetTrack(param.StartTrack);
            if (mouseTrack == null)
            {
                return false;
            }

            uint iRangeR, iRangeL;
            // GetRange at a single instant; its left index is taken as the clicked clip, and a
            // false return ends the shift-click with no change.
            if (!mouseTrack.GetRange((MTime)param.StartTime, (MTime)param.StartTime, out iRangeL, out iRangeR))
            {
                return false;
            }

            clickTrackIndex = iRangeL;  //Currently pressed clip index

            Selection_GetSections(ref selectTrackBg, ref selectTrackEnd, ref selectAreaBgTime, ref selectAreaEndTime);
            // Each bound is widened to include the clicked track and the clicked clip. The time
            // bounds start as NaN and any comparison with NaN is false, so with no prior selection
            // they take the clicked clip's start and end.
            selectTrackBg = (selectTrackBg <= param.StartTrack) ? selectTrackBg : param.StartTrack;
            selectTrackEnd = (selectTrackEnd >= param.StartTrack) ? selectTrackEnd : param.StartTrack;
            selectAreaBgTime = (selectAreaBgTime <= mouseTrack.GetClipTime(clickTrackIndex, 0)) ? selectAreaBgTime : mouseTrack.GetClipTime(clickTrackIndex, 0);
            selectAreaEndTime = (selectAreaEndTime >= mouseTrack.GetClipTime(clickTrackIndex, 1)) ? selectAreaEndTime : mouseTrack.GetClipTime(clickTrackIndex, 1);

            // Selection_GetSections never sets selectTrackEnd when nothing is selected, so it
            // stays uint.MaxValue and this branch handles the no-selection case; it returns true
            // even when the clicked clip was already collected and nothing is sent.
            if (selectTrackBg == uint.MaxValue || selectTrackEnd == uint.MaxValue || selectAreaBgTime == double.NaN || selectAreaEndTime == double.NaN)
            {
                //  If there is no any clip been selected, only select the clip which been left clicked on.
                ClipInfo clip;
                clip.trackIndex = param.StartTrack;
                clip.clipIndex = clickTrackIndex;
                if (!_selectAllClip.Contains(clip))
                {
                    _selectAllClip.Add(clip);
                    SelectClipBFSTraverse(param.StartTrack, clickTrackIndex); // Select All Relaed
                    ClearUnnecessaryClip();
                    AllClipsSelectCommand();
                }
                return true;
            }

            for (uint curTrackIndex = selectTrackBg; curTrackIndex <= selectTrackEnd; curTrackIndex++)
            {
                ITrack track = Sequence.GetTrack(curTrackIndex);
                uint clipCount = track.GetClipCount();
                for (uint curClip = 0; curClip < clipCount; curClip++)
                {
                    // Overlap here is half-open, unlike SelectAllGroupClip: for an area from 10 to
                    // 20, clips 12–18, 5–15, 15–25 and 5–25 qualify, but 20–25 and 5–10, which
                    // only touch an edge, do not.
                    if ( ( (MTime)track.GetClipTime(curClip, 0) >= (MTime)selectAreaBgTime && (MTime)track.GetClipTime(curClip, 0) < (MTime)selectAreaEndTime) ||
                        ((MTime)track.GetClipTime(curClip, 1) > (MTime)selectAreaBgTime && (MTime)track.GetClipTime(curClip, 1) <= (MTime)selectAreaEndTime) ||
                        ((MTime)track.GetClipTime(curClip, 0) <= (MTime)selectAreaBgTime && (MTime)track.GetClipTime(curClip, 1) >= (MTime)selectAreaEndTime))
                    {
                        ClipInfo clip;
                        clip.trackIndex = curTrackIndex;
                        clip.clipIndex = curClip;
                        if (!_selectAllClip.Contains(clip))
                        {
                            _selectAllClip.Add(clip);
                            SelectClipBFSTraverse(curTrackIndex, curClip); // Select All relaed
                        }
                    }
                }
            }
           
            ClearUnnecessaryClip();
            AllClipsSelectCommand(); //Call Select Command 
            return true;
        }
        
        /// <summary>
        /// Select shift Clip
        /// </summary>
        /// <param name="param">Select range parameters</param>
        private bool SelectShiftClip(EditActionParameterSelect param)
        {

            // If the clicked track already has at least one selected clip, the range is built
            // inside that track; otherwise it is built across all tracks from the overall
            // selection.
            ITrack mouseTrack = Sequence.GetTrack(param.StartTrack);

            if (mouseTrack.GetSelectClipCount() > 0) // Verify if there is only one clip selected on the current track.
            {
                return SelectShiftClip_InOneTrack(param);
            }
            return SelectShiftClip_InAllTrack(param);
        }
    
        /// <summary>
        /// Processing Cursor Click Clip
        /// </summary>
        /// <param name="param">Select range parameters</param>
        private void ClickClipCursor(EditActionParameterSelect param)
        {
            // Only a left click moves the scrubber and view through UpdateOnSelectionChanged.
            // SelectionChanged is raised for any button when a handler is attached, and
            // FocusChanged only for a point click where start and end track and time coincide.
            if (param.IsMouseLeft)
            {
                UpdateOnSelectionChanged(param.SelectionType, param.StartTrack, new MTime(param.StartTime), true);
            }

            if( SelectionChanged != null )
            {
                SelectionChanged( param.SelectionType, param.StartTrack, new MTime( param.StartTime ) );
            }

            if( param.StartTrack == param.EndTrack && param.StartTime == param.EndTime )
            {
                RaiseFocusChanged( param.StartTrack, (MTime)param.StartTime );
            }
        }
	}
}
