using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;
using ICommand = System.Windows.Input.ICommand;

namespace Braveren.RenroTia.EditorComponents.DVDEditorComponents
{
    public class DVDChapterListModel : BaseDVDEditorModel, IDVDChapterListModel
    {
        /// <summary>
        /// While this stays false, a return's scene-sequence membership and colors come from its
        /// own MenuSequenceIndex; when true, every return counts as in the selected sequence and is
        /// colored by ReturnMenuSequenceIndex.
        /// </summary>
        private bool GLOBAL_RETURNS = false;

        // TimelinePlayerModel : The model for the player that is used to show the timeline contents.
        private IBasePlayerModel _timelinePlayerModel;
        /// <summary>
        /// Assigning a new player detaches the handler from the previous instance before attaching
        /// to the new one, so a replaced player can no longer trigger scrubber updates, and
        /// assigning null only detaches. The getter is private, so outside code can only set this
        /// property.
        /// </summary>
        public IBasePlayerModel TimelinePlayerModel
        {
            private get
            {
                return _timelinePlayerModel;
            }
            set
            {
                if (_timelinePlayerModel != null)
                    _timelinePlayerModel.PropertyChanged -= OnTimelinePlayerModel_PropertyChanged;

                _timelinePlayerModel = value;

                if (_timelinePlayerModel != null)
                    _timelinePlayerModel.PropertyChanged += OnTimelinePlayerModel_PropertyChanged;
            }
        }

        /// <summary>
        /// Completes a deferred scrubber update: when the player reports IsPlaying turning false
        /// and a ScrubberTime change was parked during playback, the under-playhead state and
        /// command availability are recomputed once, not on every position tick.
        /// </summary>
        private void OnTimelinePlayerModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // If the player stops playing and the scrubber time info needs updating, 
            // update the information regarding chapters/returns under the playhead
            if (e.PropertyName == "IsPlaying")
            {
                if ((_timelinePlayerModel != null) && (!_timelinePlayerModel.IsPlaying) && _scrubberTimeNeedsUpdating)
                {
                    UpdateScrubberTime();
                }
            }
        }

        // TimelineModel : The model for the timeline thats used to segment out storage types.
        private IDVDTimelineModel _timelineModel;
        /// <summary>
        /// Same detach-then-attach pattern as TimelinePlayerModel. The timeline supplies
        /// ScrubberTime, IsScrubbing, the visible range, the video format and the magnetic snap
        /// frames used throughout this model, and most commands refuse to run while it is null.
        /// </summary>
        public IDVDTimelineModel TimelineModel
        {
            get
            {
                return _timelineModel;
            }
            set
            {
                if (_timelineModel != null)
                    _timelineModel.PropertyChanged -= OnTimelineModel_PropertyChanged;

                _timelineModel = value;
                if (_timelineModel != null)
                    _timelineModel.PropertyChanged += OnTimelineModel_PropertyChanged;
            }
        }
        

        /// <summary>
        /// Decides when a playhead move should refresh marker state. While the user drags
        /// (IsScrubbing), nothing happens, and the IsScrubbing branch catches up once the drag
        /// ends. While playing or simulating a command, the request is parked in
        /// _scrubberTimeNeedsUpdating instead of being run.
        /// </summary>
        private void OnTimelineModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_timelineModel == null)
                return;

            if (e.PropertyName == "ScrubberTime")
            {
                // don't update the scrubber time if user is actively moving the playead
                if (_timelineModel.IsScrubbing)
                    return;

                // Simulation mode comes from OnCommandExecuting; either condition defers the
                // update rather than dropping it, and the flag is consumed by the player handler
                // or the next non-simulated command.
                if ((_isCmdExecSimMode || (_timelinePlayerModel != null && _timelinePlayerModel.IsPlaying)))
                {
                    // Playback can cause the position to change rapidly so we do some locking of the
                    // scrubber time and will update it at the end of playback.
                    _scrubberTimeNeedsUpdating = true;
                    return;
                }

                UpdateScrubberTime();
            }
            else if (e.PropertyName == "IsScrubbing")
            {
                // If the user has stopped actively moving the playhead, then check to see if we need to update the scrubber time info.
                if (!_timelineModel.IsScrubbing)
                    UpdateScrubberTime();
            }
        }

        // Dictates that we are in command execution simulation mode and therefore we do not want to updat the scrubber time.
        private bool _isCmdExecSimMode;
        /// <summary>
        /// Runs before each command this model observes. The incoming command's Simulate flag
        /// becomes the current simulation state, so a non-simulated command both ends simulation
        /// mode and flushes any update parked while simulating or playing, before the base handling
        /// runs.
        /// </summary>
        protected override void OnCommandExecuting(object sender, CommandExecutingEventArgs e)
        {
            _isCmdExecSimMode = e.CustomCommandInfo.Simulate;

            if (!_isCmdExecSimMode && _scrubberTimeNeedsUpdating)
            {
                UpdateScrubberTime();
            }

            base.OnCommandExecuting(sender, e);
        }

        /// <summary>
        /// Signals whether we need to update the scrubber time or not (this is used during playback and during command simulation mode when
        /// we don't want to completely disable the Chapter and Return functionality)
        /// </summary>
        private bool _scrubberTimeNeedsUpdating;
        /// <summary>
        /// Last scrubber time that was processed. It starts at 0, so a first update with the
        /// scrubber at 0 returns at the equality check below without recomputing anything.
        /// </summary>
        private double _prevScrubberTime = 0;
        /// <summary>
        /// Updates both the scrubber time and related command availability.
        /// </summary>
        private void UpdateScrubberTime()
        {
            // The flag is cleared first, so a deferred request counts as handled even when the
            // timeline is missing or the time has not changed.
            _scrubberTimeNeedsUpdating = false;

            if (_timelineModel == null)
                return;

			// If this is the same time, then nothing to do.
			double newTime = _timelineModel.ScrubberTime;
			// Exact equality on doubles: going from 12.5 to 12.5 does nothing, while 12.5 to 12.52
			// runs the full recompute.
			if (_prevScrubberTime == newTime)
            {
                return;
            }

			_prevScrubberTime = newTime;

			// Order matters: the return-command refresh reads IsReturnChapterUnderPlayhead, and
			// DeleteReturnCommandCanExecute reads the anchor UID, both of which are set here.
			UpdateChapterUnderPlayerHeadStatus();

            UpdateCanExecReturnCmd();
            UpdateCanExecAddChapterCmd();
        }


		// IsChapterUnderPlayhead : Whether there is a chapter under the current position of the playhead.  In other words, if you added a return at the current position, it would replace the chapter.
		private bool _isChapterUnderPlayhead;
		/// <summary>
		/// The setter raises PropertyChanged on every assignment, even when the value is unchanged.
		/// </summary>
		public bool IsChapterUnderPlayhead
        {
            get
            {
                return _isChapterUnderPlayhead;
            }
            private set
            {
                _isChapterUnderPlayhead = value;
                OnPropertyChanged("IsChapterUnderPlayhead");
            }
        }

		// IsReturnUnderPlayhead : Whether there is a return under the current position of the playhead.
		private bool _isReturnChapterUnderPlayhead;
		public bool IsReturnChapterUnderPlayhead
        {
            get
            {
                return _isReturnChapterUnderPlayhead;
            }
            private set
            {
                _isReturnChapterUnderPlayhead = value;
                OnPropertyChanged("IsReturnChapterUnderPlayhead");
            }
        }

		/// <summary>
		/// Looks for an item whose start time equals the scrubber time exactly; if there is none,
		/// both flags drop and the stored UID is cleared. Otherwise the item counts as a chapter
		/// under the playhead, and the project decides whether it is a return: any replaced
		/// controls reported for that anchor set the return flag. With no Project, the return flag
		/// keeps its previous value.
		/// </summary>
		private void UpdateChapterUnderPlayerHeadStatus()
        {
			uint? control_UID = GetChapterUidUnderPlayhead();

			if (control_UID == null)
            {
				IsChapterUnderPlayhead = false;
				IsReturnChapterUnderPlayhead = false;
				_anchorUIDUnderPlayhead = null;
				return;
			}

			IsChapterUnderPlayhead = true;
			_anchorUIDUnderPlayhead = (control_UID.Value);

			// Both lists are overwritten by the out parameters; the initial instances are never
			// read when Project is null.
			List<uint> returnMenus = new List<uint>();
			List<uint> replacedControlsList = new List<uint>();
			if (Project != null)
			{
				Project.Anchor_GetTopmostProgramChains(_anchorUIDUnderPlayhead.Value, out returnMenus, out replacedControlsList);
				IsReturnChapterUnderPlayhead = (replacedControlsList.Count > 0);
			}
		}

		// The UID of the chapter under playhead, null if none.
		private uint? _anchorUIDUnderPlayhead;
        
		/// <summary>
		/// Raised with this model as the argument when the UI should show the menu view again: on a
		/// drag out of the trough, on a simulation cancel, or on reselection of a single item.
		/// </summary>
		public event RequestMenuViewDelegate RequestMenuView;

        // TargetMenuIndexOfSelectedReturn : The target menu index of the current return selected.  Null if there is no return selected.
		private uint? _targetMenuIndexOfSelectedReturn;
		/// <summary>
		/// Recomputed on each ChapterMarker_Update from the return menu index of a selected return;
		/// if several returns are selected, the last one in anchor order wins. Notifies only on
		/// change.
		/// </summary>
		public uint? TargetMenuIndexOfSelectedReturn
        {
            get
            {
                return _targetMenuIndexOfSelectedReturn;
            }
            private set
            {
                if (_targetMenuIndexOfSelectedReturn != value)
                {
                    _targetMenuIndexOfSelectedReturn = value;
                    OnPropertyChanged("TargetMenuIndexOfSelectedReturn");
                }
            }
        }

        // AddChapterCommand : Adds a new anchor that has no chapter link to the current position.
        private ModelCommand _addChapterCommand;
        public ICommand AddChapterCommand
        {
            get
            {
                return _addChapterCommand;
            }
        }
        /// <summary>
        /// Execute and CanExecute share one builder, so the availability check and the real run use
        /// identical command settings.
        /// </summary>
        void ExecuteAddChapter(object parameter)
        {
			AddChapterCommand_Do(false);
        }
        private bool AddChapterCommandCanExecute(object Parameter)
        {
			return AddChapterCommand_Do(true);
        }

		/// <summary>
		/// Builds an anchor-set command that places an unlinked, unpinned anchor with PTT set at
		/// the scrubber time in the current bucket. In test mode only CanDo is asked. Otherwise the
		/// command runs only if CanDo passes and the context lock is obtained, and true means it
		/// actually ran.
		/// </summary>
		private bool AddChapterCommand_Do(bool CanDoTestOnly)
        {
			using (new GBMess(RD.User, RD.DVDEditorPerformance, "AddChapterCommand_Do"))
			{
				bool canDo = false;

				if ((Document == null) ||
					(TimelineModel == null))
				{
					return canDo;
				}

				IDVDBucketAnchorSetCommand cmd = CreateCommand<IDVDBucketAnchorSetCommand>();

				cmd.DVDProjectId = Document.RootObjectId;
				cmd.BucketId = BucketId;
				cmd.Position = TimelineModel.ScrubberTime;
				cmd.AnchorName = "Anchor with no chapter links";
				cmd.PTT = true;
				cmd.Pinned = false;

				if (CanDoTestOnly)
				{
					canDo = cmd.CanDo();
				}
				else
				{
					if (cmd.CanDo() && CommandSequence.TryLockContext(cmd, 0))
					{
						CommandSequence.Execute(cmd);
						canDo = true;
					}
				}

				return canDo;
			}
        }




        // DeleteChapterCommand : Deletes the chapter under the playhead (no support for deleting the anchor)
        private ModelCommand _deleteChapterCommand;
        public ICommand DeleteChapterCommand
        {
            get
            {
                return _deleteChapterCommand;
            }
        }
        /// <summary>
        /// Deletes the chapter whose start time equals the scrubber time, passing its UID as a
        /// one-element list; nothing is sent if no item sits exactly at the playhead.
        /// </summary>
        void ExecuteDeleteChapter(object parameter)
        {
            IDVDBucketChaptersDeleteCommand cmd = CreateCommand<IDVDBucketChaptersDeleteCommand>();
            cmd.DVDProjectId = Document.RootObjectId;
            cmd.BucketId = BucketId;

			uint? control_UID = GetChapterUidUnderPlayhead();
			if (control_UID == null)
			{
				return;
			}

			IList<uint> anchorUIDs = new List<uint>();
			anchorUIDs.Add(control_UID.Value);

			cmd.AnchorUids = anchorUIDs;
            cmd.DVDProjectId = Document.RootObjectId;

            if (cmd.CanDo() && CommandSequence.TryLockContext(cmd, 0))
            {
                CommandSequence.Execute(cmd);
            }
        }

		/// <summary>
		/// Linear scan of ChapterList that returns the UID of the first item whose StartTime equals
		/// the scrubber time exactly, or null when the list or timeline is missing or nothing
		/// matches. With two items at 10.0 and the scrubber at 10.0, the earlier one in list order
		/// wins.
		/// </summary>
		private uint? GetChapterUidUnderPlayhead()
		{
			uint? control_UID = null;

			if (ChapterList == null || TimelineModel == null)
			{
				return control_UID;
			}

			// Get chapter that are close enough to the playhead.
			foreach (IChapterListItem item in ChapterList)
			{
				if (item.StartTime == TimelineModel.ScrubberTime)
				{
					control_UID = item.UID;
					break;
				}
			}

			return control_UID;
		}

		// Delete selected commands : The ability to delete the selected chapters/returns/PGCs\StoryBoardItems
		//                            In the current NLE, the user can't select a StoryboardItem
		private ModelCommand _deleteSelectedChaptersCommand;
        public ICommand DeleteSelectedChaptersCommand
        {
            get
            {
                return _deleteSelectedChaptersCommand;
            }
        }
        /// <summary>
        /// Collects every item flagged IsSelected in ChapterList. When exactly one item is selected
        /// and it is a return, it is removed through DeleteReturn instead. Otherwise all selected
        /// UIDs go into one bucket chapter-delete command. For example, a lone selected return uses
        /// DeleteReturn, while a return plus a chapter both go to the bucket delete.
        /// </summary>
        void ExecuteDeleteSelectedChapters(object parameter)
        {
            IList<uint> anchorUIDs = new List<uint>();

            # region check if deleting a return
            IChapterListItem returnItem = null;
			foreach (IChapterListItem item in ChapterList)
			{
				if(item.IsSelected)
				{
					returnItem = item;
					anchorUIDs.Add(item.UID);
				}
			}
            // returnItem holds the last selected item, so with a count of 1 it is that single
            // item.
            if (anchorUIDs.Count == 1 && returnItem != null && returnItem.ItemType == ChapterListItemType.Return)
            {
                DeleteReturn(returnItem.UID, false);
                return;
            }
            #endregion

            IDVDBucketChaptersDeleteCommand cmd = CreateCommand<IDVDBucketChaptersDeleteCommand>();
            cmd.DVDProjectId = Document.RootObjectId;
            cmd.BucketId = BucketId;

            // An empty selection sends nothing.
            if (anchorUIDs.Count == 0)
            {
                return;
            }

            cmd.AnchorUids = anchorUIDs;

            if (cmd.CanDo() && CommandSequence.TryLockContext(cmd, 0))
            {
                CommandSequence.Execute(cmd);
            }
        }

		// DeleteSelectedPGCsCommand
		private ModelCommand _deleteSelectedPGCsCommand;
        public ICommand DeleteSelectedPGCsCommand
        {
            get
            {
                return _deleteSelectedPGCsCommand;
            }
        }
        /// <summary>
        /// Runs the program-chain delete command for the project when CanDo passes and the context
        /// lock is obtained.
        /// </summary>
        void ExecuteDeleteSelectedPGCs(object parameter)
        {
            IDVDProgramChainDeleteCommand funCmd = CreateCommand<IDVDProgramChainDeleteCommand>();
            funCmd.DVDProjectId = Document.RootObjectId;

            if (funCmd.CanDo() && CommandSequence.TryLockContext(funCmd, 0))
            {
                CommandSequence.Execute(funCmd);
            }
        }


		// CreateReturnCommand : Creates a return at the current playhead
		private ModelCommand _createReturnCommand;
        public ICommand CreateReturnCommand
        {
            get
            {
                return _createReturnCommand;
            }
        }
        /// <summary>
        /// Moves the end of a program chain (AdjustStart false) to the scrubber time, with snapping
        /// taken from the timeline's magnetic frames. CreateReturnCommandCanExecute builds the same
        /// command for the availability check, so a change to these settings belongs in both
        /// methods.
        /// </summary>
        void CreateReturnCommandExecute(object parameter)
        {
            if ((TimelineModel == null) || (Document == null) || (Project == null))
			{
				return;
			}

            IDVDAdjustProgramCommand adjAnchorCmd = CreateCommand<IDVDAdjustProgramCommand>();
            adjAnchorCmd.BucketId = BucketId;
            adjAnchorCmd.DVDProjectId = Document.RootObjectId;

            adjAnchorCmd.AdjustStart = false;
			adjAnchorCmd.NewPosition = TimelineModel.ScrubberTime;
			adjAnchorCmd.SnapFrames = TimelineModel.MagneticFrames;

			if (adjAnchorCmd.CanDo() && CommandSequence.TryLockContext(adjAnchorCmd, 0))
			{
				CommandSequence.Execute(adjAnchorCmd);
			}
			return;
        }
        private bool CreateReturnCommandCanExecute(object Parameter)
        {
            if ((TimelineModel == null) || (Document == null) || (Project == null))
			{
				return false;
			}

            IDVDAdjustProgramCommand adjAnchorCmd = CreateCommand<IDVDAdjustProgramCommand>();
            adjAnchorCmd.BucketId = BucketId;
            adjAnchorCmd.DVDProjectId = Document.RootObjectId;

            adjAnchorCmd.AdjustStart = false;
			adjAnchorCmd.NewPosition = TimelineModel.ScrubberTime;
			adjAnchorCmd.SnapFrames = TimelineModel.MagneticFrames;

			return adjAnchorCmd.CanDo();
        }

        // DeleteReturnCommand : Deletes the return under the playhead.
        private ModelCommand _deleteReturnCommand;
        public ICommand DeleteReturnCommand
        {
            get
            {
                return _deleteReturnCommand;
            }
        }
        /// <summary>
        /// Acts only when the last playhead scan found a return and stored its anchor UID. Both
        /// values come from UpdateChapterUnderPlayerHeadStatus, so during playback they reflect the
        /// last processed scrubber time, not necessarily the current one.
        /// </summary>
        void DeleteReturnCommandExecute(object parameter)
        {
            if (!IsReturnChapterUnderPlayhead || !_anchorUIDUnderPlayhead.HasValue)
            {
                return;
            }

			DeleteReturn(_anchorUIDUnderPlayhead.Value, false);
        }
        private bool DeleteReturnCommandCanExecute(object Parameter)
        {
            if (!IsReturnChapterUnderPlayhead || !_anchorUIDUnderPlayhead.HasValue)
                return false;

            return DeleteReturn(_anchorUIDUnderPlayhead.Value, true);
        }

        /// <summary>
        /// Shared by the return command, its can-execute check and single-return deletion from the
        /// selection. Returns CanDo in test mode; otherwise it returns true only when the command
        /// was actually executed.
        /// </summary>
        bool DeleteReturn(UInt32 anchorUID, bool CanDoTestOnly)
		{
            if (Document == null)
                return false;

			IDVDDeleteReturnCommand cmd = CreateCommand<IDVDDeleteReturnCommand>();
			cmd.DVDProjectId = Document.RootObjectId;

			cmd.AnchorUID = anchorUID;

			if (CanDoTestOnly)
			{
				return cmd.CanDo();
			}
			else
			{
				if (cmd.CanDo() && CommandSequence.TryLockContext(cmd, 0))
				{
					CommandSequence.Execute(cmd);
					return true;
				}
				return false;
			}
		}



		public void ObjectDraggedOutOfTrough()
        {
            // reset the menu if the user dragged outside the chapter trough while adjusting the return position
            if (RequestMenuView != null)
            {
                RequestMenuView(this);
            }
        }

        /// <summary>
        /// Cancels the simulation that drag moves start through ExecuteAsync with Simulate set,
        /// then asks for the menu view, as on a drag out of the trough.
        /// </summary>
        public void AnchorCommand_Cancel()
        {
            CommandSequence.CancelSimulation();

            ObjectDraggedOutOfTrough();
        }



        /// <summary>
        /// Public pair used by drag handling: CanDo checks without side effects, and Do runs the
        /// move either as a simulated preview (bCommit false) or as the real edit (bCommit true).
        /// </summary>
        public bool MoveAnchorCommand_CanDo(IChapterListItem Item, MTime position)
        {
            return DoMoveAnchorCommand(Item, position, false, true);
        }
        public void MoveAnchorCommand_Do(IChapterListItem Item, MTime position, bool bCommit)
        {
            DoMoveAnchorCommand(Item, position, bCommit, false);
        }

        /// <summary>
        /// Chapters and returns move by adjusting their program chain: AdjustStart is true for a
        /// chapter, so its start moves, and false for a return, so the chain's end moves. Unlinked
        /// anchors (Ghost) use a bucket anchor-move command instead. Both paths align the position
        /// to the video frame length, copy the magnetic snap frames and set Simulate to the inverse
        /// of bCommit. A commit executes synchronously and a preview asynchronously. Once CanDo
        /// passes, true is returned even if the context lock was not obtained.
        /// </summary>
        private bool DoMoveAnchorCommand(IChapterListItem Item, MTime position, bool bCommit, bool CanDoCheckOnly)
        {
            if (Item.ItemType != ChapterListItemType.Ghost)
            {
                using (var psh = new GBMess(RD.User, RD.DVDEditorPerformance, "DoMoveAnchorCmd Exec"))
                {
                    // line up position to current video frame
                    MTime newPos = position.Align(TimelineModel.VideoFormat.FrameLength);

                    // Assemble a command for adjusting the start or end of a DVD program chain
                    IDVDAdjustProgramCommand adjAnchorCmd = CreateCommand<IDVDAdjustProgramCommand>();
                    if (Item.ItemType == ChapterListItemType.Ghost)
                        return false;
                    adjAnchorCmd.BucketId = BucketId;
                    adjAnchorCmd.DVDProjectId = Document.RootObjectId;
                    adjAnchorCmd.AdjustStart = (Item.ItemType == ChapterListItemType.Chapter);
                    adjAnchorCmd.NewPosition = newPos;
                    adjAnchorCmd.AnchorUID = Item.UID;
                    adjAnchorCmd.Simulate = !bCommit;
					adjAnchorCmd.SnapFrames = TimelineModel.MagneticFrames;
					if (CanDoCheckOnly)
						return adjAnchorCmd.CanDo();
					else if (adjAnchorCmd.CanDo())
                    {
                        if (CommandSequence.TryLockContext(adjAnchorCmd, 0))
                        {
                            if (bCommit)
                                CommandSequence.Execute(adjAnchorCmd);
                            else if (bCommit == false)
                                CommandSequence.ExecuteAsync(adjAnchorCmd, null, null);
                        }
                        return true;
                    }

                }
            }
            else
            {
                IDVDBucketAnchorMoveCommand cmd = CreateCommand<IDVDBucketAnchorMoveCommand>();
                cmd.DVDProjectId = Document.RootObjectId;
                cmd.BucketId = BucketId;

                // The ghost path requires a bucket; without one the move reports false.
                if (Bucket == null)
                {
                    return false;
                }

                cmd.AnchorUID = Item.UID;

                // line up position to current video frame
                MTime pos = position.Align(TimelineModel.VideoFormat.FrameLength);
                cmd.Position = pos;
				cmd.SnapFrames = TimelineModel.MagneticFrames;
				cmd.Simulate = !bCommit;

				if (CanDoCheckOnly)
				{
					return cmd.CanDo();
				}
				else if (cmd.CanDo())
				{
					if (CommandSequence.TryLockContext(cmd, 0))
					{
						if (bCommit)
							CommandSequence.Execute(cmd);
						else if (bCommit == false)
							CommandSequence.ExecuteAsync(cmd, null, null);
					}
					return true;
				}
			}
            return false;
        }

        /// <summary>
        /// Same CanDo/Do pair pattern as the anchor moves, here for dragging a menu button's link
        /// to a timeline position.
        /// </summary>
        public bool LinkButtonToPositionCommand_CanDo(IDVDButtonInfo item, MTime NewPosition)
        {
            return LinkButtonToPositionCommand(item, NewPosition, false, true);
        }

        public void LinkButtonToPosition_Do(IDVDButtonInfo Item, MTime NewPosition, bool bCommit)
        {
            LinkButtonToPositionCommand(Item, NewPosition, bCommit, false );
        }

        /// <summary>
        /// Resolves the button's first id to its RefId in the current menu, asks the project for
        /// the link that button has in the selected menu, and moves that link to NewPosition. Each
        /// failed lookup returns false: no menu info, no button ids, no matching button (RefId
        /// stays -1), no selected menu (index -1) or no link found. A non-commit run still executes
        /// synchronously, with Simulate set.
        /// </summary>
        private bool LinkButtonToPositionCommand(IDVDButtonInfo Item, MTime NewPosition, bool bCommit, bool CanDoCheckOnly)
        {
            if (DVDMenuInfo == null)
                return false;

            IDVDLinkButtonToPositionCommand cmd = CreateCommand<IDVDLinkButtonToPositionCommand>();

            cmd.DVDProjectId = Document.RootObjectId;
            cmd.BucketId = BucketId;

            if (Item == null || Item.ButtonIds.Count == 0)
            {
                return false;
            }

            // get the button ref id from the button id
            int buttonRefId = -1;
            foreach (IDVDButton button in DVDMenuInfo.Buttons)
            {
                if (button.ButtonId == Item.ButtonIds[0])
                {
                    buttonRefId = button.RefId;
                    break;
                }
            }

            if (buttonRefId == -1)
            {
                return false;
            }

			if (_selectedMenuIndex < 0)
			{
				return false;
			}

			uint linkUID;
			uint overlapUID;
			// The negative check above means the casts to uint receive a non-negative menu index.
			if (!Project.MenuRenderID_GetLink((uint)_selectedMenuIndex, (uint)buttonRefId, out linkUID, out overlapUID))
			{
				return false;
			}

			cmd.LinkUID = linkUID;

			cmd.Position = NewPosition;
            cmd.Simulate = !bCommit;
			cmd.SnapFrames = TimelineModel.MagneticFrames;

			if (CanDoCheckOnly)
				return cmd.CanDo();
			else if (cmd.CanDo())
			{
				if (CommandSequence.TryLockContext(cmd, 0))
				{
					CommandSequence.Execute(cmd);
				}
				return true;
			}
			return false;
		}

        /// <summary>
        /// Scrolls the timeline so nextItem sits at least 10% of the visible span inside either
        /// edge. For example, with a span of 100, a visible start of 0 and an item at 95: 95 + 10 =
        /// 105 exceeds 100, so the start becomes 95 + 10 - 100 = 5. With a visible start of 20 and
        /// an item at 3: 3 - 10 = -7 is below 20, so the start becomes Max(0, -7) = 0. An item well
        /// inside the window leaves it unchanged.
        /// </summary>
        public void UpdateScrollArea(IChapterListItem nextItem)
        {
            if (_timelineModel == null)
                return;
            if (nextItem.StartTime + (TimelineModel.VisibleTimespan * 0.1) > (TimelineModel.VisibleStartTime + TimelineModel.VisibleTimespan))
            {
                TimelineModel.VisibleStartTime = nextItem.StartTime + (TimelineModel.VisibleTimespan * 0.1) - TimelineModel.VisibleTimespan;
            }
            else if (nextItem.StartTime - (TimelineModel.VisibleTimespan * 0.1) < TimelineModel.VisibleStartTime)
            {
                TimelineModel.VisibleStartTime = Math.Max(0, nextItem.StartTime - (TimelineModel.VisibleTimespan * 0.1));
            }
        }
		// ChapterList : The collection of chapters/returns/storyboard's that should be displayed.
		private ChapterListCollection _chapterList = new ChapterListCollection();
		/// <summary>
		/// ChapterMarker_Update updates items in place rather than replacing them, so existing item
		/// objects stay referenced by the selection model and by bindings.
		/// </summary>
		public ChapterListCollection ChapterList
		{
			get { return _chapterList; }
		}

		// IsChapterListEmpty : Whether the chapter list has any items or not.
		private bool _isChapterListEmtpy = true;
		/// <summary>
		/// Set from ChapterMarker_Update after each rebuild; notifies only on change.
		/// </summary>
		public bool IsChapterListEmpty
		{
			get
			{
				return _isChapterListEmtpy;
			}
			set
			{
				if (_isChapterListEmtpy == value)
					return;

				_isChapterListEmtpy = value;
				OnPropertyChanged("IsChapterListEmpty");
			}
		}

		// ChapterCount : The number of chapters there are.
		public int ChapterCount
        {
            get
            {
                return ChapterList.Count;
            }
        }

		// ChapterSelectionModel : The selection of chapters/returns/storyboards
		private SelectionModel<IChapterListItem> _chapterSelectionModel;
        public SelectionModel<IChapterListItem> ChapterSelectionModel
        {
            get
            {
                return _chapterSelectionModel;
            }
            private set
            {
                _chapterSelectionModel = value;
            }
        }

		/// <summary>
		/// Retreives the index of the currently selected menu.
		/// </summary>
		/// <returns>the index of the currently selected menu.  If there is no menu selected, then it will return -1.</returns>
		int _selectedMenuIndex
        {
            // Looks up the index of the menu cached by the last ChapterMarker_Update, so it
            // reflects the project as of that refresh.
            get
            {
                if (_selectedMenu != null && Project != null)
				{
					return (int)Project.GetMenuIndex(_selectedMenu.ObjectId);
				}

				return -1;
            }
        }

        /// <summary>
        /// Cached by ChapterMarker_Update from the first menu in the project that has Selected set;
        /// null when none does.
        /// </summary>
        IDVDMenu _selectedMenu;

        /// <summary>
        /// Sequence index seen on the previous ChapterMarker_Update. It starts at -1, so the first
        /// update refreshes the z-order.
        /// </summary>
        int _prevMenuSelectedSeqIndex = -1;

        #region nesteded class ChapterListItem
        /// <summary>
        /// Concrete list entry for chapters, returns and unlinked anchors. Each setter except
        /// IsUpdated raises PropertyChanged only when the value actually changes, which keeps
        /// ReconcileItem's field-by-field copy quiet for fields that did not move.
        /// </summary>
        internal class ChapterListItem : IChapterListItem
		{
			DVDChapterListModel _myModel;

			/// <summary>
			/// The item's two delete commands forward to the owning model's commands of the same
			/// name, so invoking them from an item acts on the model's whole current selection, not
			/// on this one item.
			/// </summary>
			public ChapterListItem(DVDChapterListModel model)
			{
				_myModel = model;

                _deleteSelectedChaptersCommand = new ModelCommand(
                    new ModelCommandExecute(ExecuteDeleteSelectedChapters), null);

                _deleteSelectedPGCsCommand = new ModelCommand(
                    new ModelCommandExecute(ExecuteDeleteSelectedPGCs), null);
            }

            private ModelCommand _deleteSelectedChaptersCommand;
            public ICommand DeleteSelectedChaptersCommand
            {
                get
                {
                    return _deleteSelectedChaptersCommand;
                }
            }
            void ExecuteDeleteSelectedChapters(object parameter)
            {
                if (_myModel != null && _myModel.DeleteSelectedChaptersCommand != null)
                {
                    _myModel.DeleteSelectedChaptersCommand.Execute(parameter);
                }
            }

            private ModelCommand _deleteSelectedPGCsCommand;
            public ICommand DeleteSelectedPGCsCommand
            {
                get
                {
                    return _deleteSelectedPGCsCommand;
                }
            }
            void ExecuteDeleteSelectedPGCs(object parameter)
            {
                if (_myModel != null && _myModel.DeleteSelectedPGCsCommand != null)
                {
                    _myModel.DeleteSelectedPGCsCommand.Execute(parameter);
                }
            }

            /// <summary>
            /// Mark used by ChapterMarker_Update's rebuild: it is cleared on all items before the
            /// anchor scan and set by ReconcileItem, and items still false afterwards are removed.
            /// Raises no change notification.
            /// </summary>
            public bool IsUpdated { get; set; }

			private uint _index;
			public uint Index
			{
				get { return _index; }
				set
				{
					if (_index != value)
					{
						_index = value;
						OnPropertyChanged("Index");
					}
				}
			}

			private string _label;
			public string Label
			{
				get { return _label; }
				set
				{
					if (_label != value)
					{
						_label = value;
						OnPropertyChanged("Label");
					}
				}
			}

			private uint _uid;
			public uint UID
			{
				get { return _uid; }
				set
				{
					if (_uid != value)
					{
						_uid = value;
						OnPropertyChanged("UID");
					}
				}
			}

			private uint _linkUID;
			public uint LinkUID
			{
				get { return _linkUID; }
				set
				{
					if (_linkUID != value)
					{
						_linkUID = value;
						OnPropertyChanged("LinkUID");
					}
				}
			}

			private MTime _startTime;
			public MTime StartTime
			{
				get
				{
					return _startTime;
				}
				set
				{
					if (_startTime != value)
					{
						_startTime = value;
						OnPropertyChanged("StartTime");
					}
				}
			}

			private bool _isSelected;
			public bool IsSelected
			{
				get { return _isSelected; }
				set
				{
					if (_isSelected != value)
					{
						_isSelected = value;
						OnPropertyChanged("IsSelected");
					}
				}
			}

			private bool _isInSelectedSceneSequence;
			public bool IsInSelectedSceneSequence
			{
				get { return _isInSelectedSceneSequence; }
				set
				{
					if (_isInSelectedSceneSequence != value)
					{
						_isInSelectedSceneSequence = value;
						OnPropertyChanged("IsInSelectedSceneSequence");
					}
				}
			}

			private SolidColorBrush _color;
			public SolidColorBrush Color
			{
				get { return _color; }
				// SolidColorBrush is compared by reference here, and ChapterMarker_Update creates
				// new brushes on every pass, so reconciling an item raises Color and SelectedColor
				// notifications each time.
				set
				{
					if (_color != value)
					{
						_color = value;
						OnPropertyChanged("Color");
					}
				}
			}

			private SolidColorBrush _selectedColor;
			public SolidColorBrush SelectedColor
			{
				get { return _selectedColor; }
				set
				{
					if (_selectedColor != value)
					{
						_selectedColor = value;
						OnPropertyChanged("SelectedColor");
					}
				}
			}

			private string _name;
			public string Name
			{
				get { return _name; }
				set
				{
					if (_name != value)
					{
						_name = value;
						OnPropertyChanged("Name");
					}
				}
			}

			// The tool tip to display when this item is hovered over.
			private string _toolTip;
			public string ToolTip
			{
				get { return _toolTip; }
				set
				{
					if (_toolTip != value)
					{
						_toolTip = value;
						OnPropertyChanged("ToolTip");
					}
				}
			}

			// Whether multiple items anchored at this position.
			private bool _multipleItems;
			public bool MultipleItems
			{
				get { return _multipleItems; }
				set
				{
					if (_multipleItems != value)
					{
						_multipleItems = value;
						OnPropertyChanged("MultipleItems");
					}
				}
			}

			// ItemType : The type of item (Ghost is an anchor with no links, chapter is a chapter menu, return is a return)
			private ChapterListItemType _itemType;
			public ChapterListItemType ItemType
			{
				get
				{
					return _itemType;
				}
				set
				{
					if (_itemType != value)
					{
						_itemType = value;
						OnPropertyChanged("ItemType");
					}
				}
			}

            private void OnPropertyChanged(string PropertyName)
            {
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(PropertyName));
            }
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        }
		#endregion

		/// <summary>
		/// Caches the translated tooltip strings once and wires each command's execute and
		/// can-execute delegates; the three delete commands have no can-execute delegate. The
		/// selection model is registered as a nested model with its three events hooked, and
		/// Shutdown removes those hooks.
		/// </summary>
		public DVDChapterListModel()
		{
			_linknameNone_translation = StringTranslator.GetString("DVDEditorComponents.LinkNameNone");
			_chapterMarker_translation = StringTranslator.GetString("DVDEditorComponents.ChapterMarker");
			_returnChapterMarker_translation = StringTranslator.GetString("DVDEditorComponents.ReturnChapterMarker");
			_unlikedChapterMarker_translation = StringTranslator.GetString("DVDEditorComponents.UnLinkedChapterMarker");

			// AddChapterCommand : Create a new anchor (a future chapter).
			_addChapterCommand = new ModelCommand(
			new ModelCommandExecute(ExecuteAddChapter),
			new ModelCommandCanExecute(AddChapterCommandCanExecute));

			// DeleteChapterCommand : Deletes the chapter (we do not delete the anchor\storyboard)
			_deleteChapterCommand = new ModelCommand(
			new ModelCommandExecute(ExecuteDeleteChapter), null);

			// DeleteSelectedChapter : Deletes the selected chapters.
			_deleteSelectedChaptersCommand = new ModelCommand(
				new ModelCommandExecute(ExecuteDeleteSelectedChapters), null);

			// DeleteSelectedPGCsCommand
			_deleteSelectedPGCsCommand = new ModelCommand(
				new ModelCommandExecute(ExecuteDeleteSelectedPGCs), null);

			// CreateReturnCommand : Creates a return at the current playhead
			_createReturnCommand = new ModelCommand(
			new ModelCommandExecute(CreateReturnCommandExecute),
			new ModelCommandCanExecute(CreateReturnCommandCanExecute));

			// DeleteReturnCommand : Deletes the return under the playhead.
			_deleteReturnCommand = new ModelCommand(
			new ModelCommandExecute(DeleteReturnCommandExecute),
			new ModelCommandCanExecute(DeleteReturnCommandCanExecute));

			_chapterSelectionModel = new SelectionModel<IChapterListItem>();
			this.AddNestedModel(_chapterSelectionModel);
			_chapterSelectionModel.SelectionChanged += OnChapterSelectionChanged;
			_chapterSelectionModel.SelectionChangeEnded += OnChapterSelectionChangeEnded;
			_chapterSelectionModel.SingleItemReselected += OnSingleItemReselected;
		}

        public override string Description
        {
            get { return "Chapter List Model"; }
        }

        #region Overrides from base
        /// <summary>
        /// Detaches from the timeline, player and selection events so those objects no longer call
        /// into this model, then defers to the base shutdown.
        /// </summary>
        public override bool Shutdown()
        {
            if (_timelineModel != null)
                _timelineModel.PropertyChanged -= OnTimelineModel_PropertyChanged;
            if (_timelinePlayerModel != null)
                _timelinePlayerModel.PropertyChanged -= OnTimelinePlayerModel_PropertyChanged;

			if (_chapterSelectionModel != null)
			{
				_chapterSelectionModel.SingleItemReselected -= OnSingleItemReselected;
				_chapterSelectionModel.SelectionChanged -= OnChapterSelectionChanged;
				_chapterSelectionModel.SelectionChangeEnded -= OnChapterSelectionChangeEnded;
			}

			return base.Shutdown();
        }

        public override void InitializeModel()
        {
        }

        /// <summary>
        /// After the base handling, any command whose custom info carries a position moves the
        /// player to that position through the editor model.
        /// </summary>
        protected override void OnCommandExecuted(object sender, CommandExecutedEventArgs e)
        {
            base.OnCommandExecuted(sender, e);

            if (e.CustomCommandInfo as IPositionCommandInfo != null)
            {
                IPositionCommandInfo posCmdInfo = e.CustomCommandInfo as IPositionCommandInfo;
                if (EditorModel != null)
                    EditorModel.UpdatePlayerPosition(posCmdInfo.Position);
            }
        }
		#endregion
        #region overrides from DVDEditorModelBase
		/// <summary>
		/// Builds the list for a newly set document, then processes the scrubber time, which fills
		/// in the under-playhead state and command availability.
		/// </summary>
		public override void OnDocumentSet()
		{
			ChapterMarker_Update(false);
			UpdateScrubberTime();
		}

		// This gets called to make sure we're up to date.
		protected override void ForceDocumentUpdate()
		{
			DocumentUpdate(false);
		}

		public override void OnDocumentChangedUIThread(IDocument senderDocument, DocumentChangedEventArgs changedArgs)
		{
			base.OnDocumentChangedUIThread(senderDocument, changedArgs);

			// Both the start and the end of a simulation count as simulated, so drag previews
			// update marker positions without touching the selection or command availability.
			bool sim = (changedArgs.ChangeType == DocumentChangeType.Simulate_Start || changedArgs.ChangeType == DocumentChangeType.Simulate_End);

			DocumentUpdate(sim);
		}

		/// <summary>
		/// Refreshes the document and scans the reported changes. The first modified object that is
		/// a bucket or a project triggers one full ChapterMarker_Update, and the loop stops there
		/// because that rebuild rereads the whole anchor list. Outside simulation, the
		/// under-playhead state and command availability are then recomputed; unlike
		/// UpdateScrubberTime, this runs whether or not the scrubber moved.
		/// </summary>
		private void DocumentUpdate(bool sim)
		{
			if (Document == null)
                return;

            IList<ObjectChangedInfo> modificationList = Document.Refresh();

			if (modificationList != null)
			{
				foreach (ObjectChangedInfo info in modificationList)
				{
					if (info.ChangeType == ObjectChangeType.Modified)
					{
						IObjectSnapshot objSnap = Document.GetObject(info.ObjectId);
						if (objSnap != null)
						{
							if (objSnap.Is<IDVDBucket>() || objSnap.Is<IDVDProject>())
							{
								ChapterMarker_Update(sim);
								if (sim == false)
								{
									using (var psh = new GBMess(RD.User, RD.DVDEditorPerformance, "Refresh Create Return and Add Chapter Can Exec"))
									{
										UpdateChapterUnderPlayerHeadStatus();

										UpdateCanExecReturnCmd();
									UpdateCanExecAddChapterCmd();
									}
								}
								break;
							}
						}
					}
				}
			}
		}

		// Used to force that the edit menu is shown when we re-select the chapter (usually one that's being dragged outside of the chapter list)
		void OnSingleItemReselected(object sender, EventArgs e)
		{
			// Only a single selected item counts: the menu view is requested and the scrubber
			// jumps to that item's start time.
			if(ChapterSelectionModel.SelectedItems.Count == 1)
			{
				if (_timelineModel != null)
				{
					if (RequestMenuView != null)
					{
						RequestMenuView(this);
					}

					_timelineModel.ScrubberTime = ChapterSelectionModel.SelectedItems[0].StartTime;
				}
			}
		}

		/// <summary>
		/// Mirrors the selection model into each item's IsSelected flag. It is skipped while
		/// _ignoreSelectedChange is set, so the list's own add and remove calls during a rebuild or
		/// cleanup do not overwrite flags that were just taken from the document.
		/// </summary>
		private void OnChapterSelectionChanged(object sender, EventArgs e)
        {
            if (_ignoreSelectedChange)
                return;

            if (ChapterList != null)
            {
                // Set IsSelected to false for items not selected in the chapter selection model.
                foreach (IChapterListItem item in ChapterList)
                {
					if (ChapterSelectionModel.SelectedItems.Contains(item))
                    {
                        item.IsSelected = true;
                    }
                    else
                    {
                        item.IsSelected = false;
                    }
                }
            }
        }

        bool _ignoreSelectedChange = false;
        /// <summary>
        /// Pushes the finished selection to the document. Selected items that are no longer in
        /// ChapterList, such as one dragged out of the trough, are removed first, with
        /// _ignoreSelectedChange set so the removals do not rewrite item flags. A select command
        /// then replaces the document's selection: unlinked anchors are added as anchors, and
        /// chapters and returns as program chains with a flag that is true for chapters. An empty
        /// selection returns early, so the document keeps its previous selection.
        /// </summary>
        private void OnChapterSelectionChangeEnded(object sender, EventArgs e)
        {
            if (ChapterSelectionModel.SelectedItems.Count <= 0)
				return;

            _ignoreSelectedChange = true;

            // if the selection items are currently in the chapter list then
            // let the item know that it is selected.
            // if not, don't send a program chain select command.
            // this can happen if the user is dragging a chapter outside of and back into the trough.
            List<IChapterListItem> itemsToRemove = new List<IChapterListItem>();
			// Stale items are only collected here and removed in a second loop, because removing
			// them now would modify the collection being enumerated.
			foreach (IChapterListItem item in ChapterSelectionModel.SelectedItems)
			{
				if (ChapterList == null || !ChapterList.Contains(item))
                {
                    itemsToRemove.Add(item);
                    continue;
                }
            }

            foreach (IChapterListItem item in itemsToRemove)
            {
                ChapterSelectionModel.RemoveItem(item);
            }

            _ignoreSelectedChange = false;

            // send the command to the document
            IDVDProgramChainSelectCommand newSelectionCmd = CreateCommand<IDVDProgramChainSelectCommand>();
            newSelectionCmd.DVDProjectId = Document.RootObjectId;
            newSelectionCmd.AnchorSelectionType = Braveren.TaltaNia.SelectionType.Replace;

            foreach (IChapterListItem item in ChapterSelectionModel.SelectedItems)
            {
                if (item.ItemType == ChapterListItemType.Ghost)
                {
                    newSelectionCmd.AddAnchor(item.UID);
                }
                else
                {
                    newSelectionCmd.AddProgramChain(item.UID, item.ItemType == ChapterListItemType.Chapter);
                }
            }

            if (newSelectionCmd.CanDo() && CommandSequence.TryLockContext(newSelectionCmd, 0))
            {
                CommandSequence.Execute(newSelectionCmd);
            }
        }

        /// <summary>
        /// Returns the first menu in project order whose Selected flag is set, or null. Its caller,
        /// ChapterMarker_Update, has already checked Project for null.
        /// </summary>
        IDVDMenu GetSelectedMenu()
        {
            uint menuCount = Project.MenuCount;
            for (uint i = 0; i < menuCount; i++)
            {
                IDVDMenu menu = Project.GetMenu(i);
                if (menu.Selected == true)
                    return menu;
            }
            return null;
        }

        /// <summary>
        /// Scans the buttons on page 0 and returns the index of the first selected one, or null for
        /// a null menu or when nothing is selected.
        /// </summary>
        uint? GetSelectedButtonIndex(IDVDMenu Menu)
        {
            if (Menu == null)
                return null;
            uint N = Menu.Page_GetNButtons(GetPageIndex());
            for (uint i = 0; i < N; i++)
                if (Menu.Page_Button_IsSelected(GetPageIndex(), i))
                    return i;
            return null;
        }

        /// <summary>
        /// Page index used by the button lookups; it is fixed at 0.
        /// </summary>
        uint GetPageIndex()
        {
            return 0;
        }

		/// <summary>
		/// This is called when things change that would affect our chapter list.
		/// </summary>
		/// <param name="Simulation"></param>
		private void ChapterMarker_Update(bool Simulation)
        {
            // Without a project or a bucket, the list is left exactly as it is.
            if (Project == null || Bucket == null)
                return;

            using (new GBMess(RD.User, RD.DVDEditorPerformance, "ChapterMarker_Update"))
            {
				// Get the selected menu.
				_selectedMenu = GetSelectedMenu();
				uint selectedMenuIndex;
				uint selectedSequenceIndex;
				// With no selected menu, both indices are uint.MaxValue, so only anchors reporting
				// that same sequence index count as in the selected sequence.
				if (_selectedMenu == null)
				{
					selectedMenuIndex = uint.MaxValue;
					selectedSequenceIndex = uint.MaxValue;
				}
				else
				{
					selectedMenuIndex = (Project.GetMenuIndex(_selectedMenu.ObjectId));
					selectedSequenceIndex = Project.Menu_GetMenuSequenceIndex(selectedMenuIndex);
				}

				// Mark all the items as not updated (they'll get removed later if they didn't get updated which means they no longer should be there).
				foreach (IChapterListItem item in ChapterList)
				{
					item.IsUpdated = false;
				}
				uint? targetMenuIndexOfSelectedReturn = null;
				// Now fetch all the anchors.
				List<IAnchorInfo> anchorList = new List<IAnchorInfo>();
				using (new GBMess(RD.User, RD.DVDEditorPerformance, "AnchorList_GetInfo"))
				{
					Project.AnchorList_GetInfo(out anchorList);
				}

				// Start time of the first selected item in anchor order; it stays Unassigned if
				// nothing is selected.
				MTime selectedPos = MTime.Unassigned;

				// foreach anchor, add to the list
				int nAnchors = anchorList.Count;
				for (int i = 0; i < nAnchors; i++)
				{
					MTime thisTime = anchorList[i].Position;

					// Anchors with an infinite position are skipped entirely, so they are not
					// marked updated and any existing item for them is removed below.
					if (double.IsInfinity(thisTime))
						continue;

					// Each anchor becomes a fresh item, and ReconcileItem either copies it into
					// the matching existing item or adds it. Index is the anchor's position in the
					// project's anchor list, not in ChapterList.
					if (anchorList[i].AnchorType == eAnchorType.Chapter)
					{
						ChapterListItem item = new ChapterListItem(this);
						item.UID = anchorList[i].AnchorUID;

						item.LinkUID = anchorList[i].LinkUID;

						item.IsInSelectedSceneSequence = (anchorList[i].MenuSequenceIndex == selectedSequenceIndex);

						item.IsSelected = anchorList[i].IsSelected;
						item.Color = new SolidColorBrush(GetColor(anchorList[i].MenuSequenceIndex));
						item.SelectedColor = new SolidColorBrush(GetSelectedColor(anchorList[i].MenuSequenceIndex));
						item.Index = (uint)i;
						item.StartTime = thisTime;

						// Tooltip example: a link named Intro gives the chapter-marker text, a
						// colon and Intro; an empty link name falls back to the translated "none"
						// text.
						item.ToolTip = _chapterMarker_translation + ": " + ((anchorList[i].LinkName.Length > 0) ? anchorList[i].LinkName : _linknameNone_translation);
						item.Label = anchorList[i].Label;
						item.MultipleItems = anchorList[i].MultipleMenuSequences;
						item.ItemType = ChapterListItemType.Chapter;

						ReconcileItem(item);

						UpdateSelectedItemPosition(item, ref selectedPos);
					}
					else if (anchorList[i].AnchorType == eAnchorType.Return)
					{
						ChapterListItem item = new ChapterListItem(this);
						item.UID = anchorList[i].AnchorUID;

						item.LinkUID = anchorList[i].LinkUID;
						if (GLOBAL_RETURNS)
						{
							item.IsInSelectedSceneSequence = true;
						}
						else
						{
							item.IsInSelectedSceneSequence = (anchorList[i].MenuSequenceIndex == selectedSequenceIndex);
						}
						item.IsSelected = anchorList[i].IsSelected;
						if (item.IsSelected)
						{
							// A later selected return overwrites an earlier one's target menu
							// index.
							targetMenuIndexOfSelectedReturn = anchorList[i].ReturnMenuIndex;
						}
						if (GLOBAL_RETURNS)
						{
							item.Color = new SolidColorBrush(GetColor(anchorList[i].ReturnMenuSequenceIndex));
							item.SelectedColor = new SolidColorBrush(GetSelectedColor(anchorList[i].ReturnMenuSequenceIndex));
						}
						else
						{
							item.Color = new SolidColorBrush(GetColor(anchorList[i].MenuSequenceIndex));
							item.SelectedColor = new SolidColorBrush(GetSelectedColor(anchorList[i].MenuSequenceIndex));
						}
						item.Index = (uint)i;
						item.StartTime = thisTime;
						item.Label = anchorList[i].Label;

						item.ToolTip = _returnChapterMarker_translation + ": " + item.Label;
						item.MultipleItems = anchorList[i].MultipleMenuSequences;
						item.ItemType = ChapterListItemType.Return;

						ReconcileItem(item);

						UpdateSelectedItemPosition(item, ref selectedPos);
					}
					else
					{
						// Any other anchor type is shown as an unlinked ghost marker with fixed
						// white and tan brushes, a blank two-space label, link UID 0, and
						// IsInSelectedSceneSequence set to false.
						ChapterListItem item = new ChapterListItem(this);

						item.UID = anchorList[i].AnchorUID;
						item.LinkUID = 0;
						item.IsInSelectedSceneSequence = false;
						item.Color = new SolidColorBrush(Colors.White);
						item.SelectedColor = new SolidColorBrush(Colors.Tan);
						item.Index = (uint)i;
						item.StartTime = thisTime;
						item.IsSelected = anchorList[i].IsSelected;

						item.ToolTip = _unlikedChapterMarker_translation;
						item.Label = "  ";
						item.MultipleItems = false;
						item.ItemType = ChapterListItemType.Ghost;

						ReconcileItem(item);

						UpdateSelectedItemPosition(item, ref selectedPos);
					}
				}

				TargetMenuIndexOfSelectedReturn = targetMenuIndexOfSelectedReturn;

				// Create list to hold the removed items.   The ChapterSelectionModel can't be handling selection events from the chapterlist while we are doing our selection manupulation here.
				_ignoreSelectedChange = true;

				List<IChapterListItem> itemsToRemove = new List<IChapterListItem>();

				// Loop through our chapter list.  Some of them were removed from the list of anchors, and these items should not be updated.  Remove them from the selection, and we'll remove them from the list later on.
				foreach (IChapterListItem item in ChapterList)
				{
					if (!item.IsUpdated)
					{
						itemsToRemove.Add(item);
						// During simulation the selection model is left untouched: stale items
						// leave the list below but stay selected, and selection flags read from
						// the document are not mirrored into it.
						if(!Simulation && ChapterSelectionModel.IsSelected(item))
							ChapterSelectionModel.RemoveItem(item);
					}
					else if (Simulation == false)          // If we're not in a simulation, then we need to update status of items
					{
						// Update the selection logic for this item.
						if (item.IsSelected)
						{
							if (!ChapterSelectionModel.IsSelected(item))
								ChapterSelectionModel.AddItem(item);
						}
						else
						{
							if (ChapterSelectionModel.IsSelected(item))
								ChapterSelectionModel.RemoveItem(item);
						}
					}
				}

				_ignoreSelectedChange = false;

				// These are the items that couldn't be updated and therefor need to be removed.
				foreach (IChapterListItem item in itemsToRemove)
				{
					// Removal happens after the loop because ChapterList was being enumerated
					// above.
					ChapterList.Remove(item);
				}

				// Z-order is recomputed when the selected sequence index differs from the one
				// stored on the previous pass.
				if (_prevMenuSelectedSeqIndex != selectedSequenceIndex)
				{
					ChapterList.UpdateZOrder();
				}

				// This forces a refresh of the display.
				ChapterList.Refresh();

				// In the default unchecked context, uint.MaxValue (no selected menu) is stored
				// here as -1.
				_prevMenuSelectedSeqIndex = (int)selectedSequenceIndex;

				// if the updated list contains a selected chapter, update the
				//   timeline scrubber position to selected chapter
				if (selectedPos.IsAssigned && Simulation == false)
				{
					if (_timelineModel != null)
					{
						_timelineModel.ScrubberTime = selectedPos;
					}
				}

				IsChapterListEmpty = (ChapterList.Count == 0);

				// Warns when the list exceeds DVDEditorConsts.MaxNumberOfChapters, counting every
				// item type, and never during simulation. Warnings are throttled: after one is
				// shown at time T, no other appears before T plus 30 seconds. The message receives
				// the limit and the excess; for a limit L and L + 5 items, the excess passed is 5.
				if (ChapterList.Count > DVDEditorConsts.MaxNumberOfChapters && Simulation == false)
				{
					if (_lastShownError == null || (_lastShownError + TimeSpan.FromSeconds(30)) <= DateTime.Now)
					{
						IErrorHandler errorHandler = Braveren.AppFramework.PublicInterface.Get<IErrorHandler>();
						if (errorHandler == null)
						{
							// A missing error-handler service throws InvalidOperationException out
							// of the update instead of skipping the warning.
							throw new InvalidOperationException("IErrorHandler implementation is not found");
						}

						string msgTitle = StringTranslator.GetString("DVDEditorComponents.DVDChapterListModel.TooManyChapterMarkers.Title");
						string msgText = string.Format(StringTranslator.GetString("DVDEditorComponents.DVDChapterListModel.TooManyChapterMarkers.Msg"), DVDEditorConsts.MaxNumberOfChapters, (ChapterList.Count - DVDEditorConsts.MaxNumberOfChapters));
						errorHandler.ReportWarning("DVDEditor", msgText, msgTitle);
						_lastShownError = DateTime.Now;
					}
				}

			}

        }

        /// <summary>
        /// Keeps the first selected start time: once selectedPos is assigned, later selected items
        /// are ignored.
        /// </summary>
        private void UpdateSelectedItemPosition(IChapterListItem item, ref MTime selectedPos)
        {
            if (selectedPos.IsAssigned == false)
            {
                if (item.IsSelected)
                {
                    selectedPos = item.StartTime;
                }
            }
        }

        /// <summary>
        /// Only one of the two return commands is re-queried, chosen by the current flag: with no
        /// return under the playhead Create is refreshed, otherwise Delete.
        /// </summary>
        private void UpdateCanExecReturnCmd()
        {
            if (Document == null)
                return;
            // If the playhead is not over a return, then we want to enable the create return cmd
            if (IsReturnChapterUnderPlayhead == false)
            {
                _createReturnCommand.OnCanExecuteChanged();
            }
            else
            {
                _deleteReturnCommand.OnCanExecuteChanged();
            }
        }

        // This checks whether we can create a new empty anchor at the playhead position.   We don't want that if there's a chapter there.
        private void UpdateCanExecAddChapterCmd()
        {
            // Re-queries AddChapterCommandCanExecute, which builds the anchor command at the
            // current scrubber time and tests it with CanDo.
            _addChapterCommand.OnCanExecuteChanged();
        }

        // Make sure that we do not create an item that already exists.
        private void ReconcileItem(IChapterListItem UpdatedItem)
        {
            // Items match on UID, LinkUID and ItemType together, so the same anchor reported with
            // a different link or type counts as a new item and the old one is dropped as not
            // updated. A match keeps the existing object and copies the fresh values into it, so
            // selection-model entries stay valid.
            foreach (IChapterListItem item in ChapterList)
            {

                if (item.UID == UpdatedItem.UID &&
                    item.LinkUID == UpdatedItem.LinkUID &&
                    item.ItemType == UpdatedItem.ItemType)
                {
                    item.Index = UpdatedItem.Index;
                    item.Label = UpdatedItem.Label;
                    item.StartTime = UpdatedItem.StartTime;
                    item.Name = UpdatedItem.Name;
                    item.ToolTip = UpdatedItem.ToolTip;
                    item.IsSelected = UpdatedItem.IsSelected;
                    item.IsInSelectedSceneSequence = UpdatedItem.IsInSelectedSceneSequence;
                    item.Color = UpdatedItem.Color;
                    item.SelectedColor = UpdatedItem.SelectedColor;
                    item.MultipleItems = UpdatedItem.MultipleItems;

                    item.IsUpdated = true;
                    return;
                }
            }
            UpdatedItem.IsUpdated = true;
            ChapterList.Add(UpdatedItem);
        }

		/// <summary>
		/// Keeps track of when we last showed a warning dialog to the user about having too many chapters.
		/// </summary>
		DateTime? _lastShownError;


		/// <summary>
		/// Translated strings loaded once in the constructor and used to build tooltips in
		/// ChapterMarker_Update.
		/// </summary>
		string _linknameNone_translation;
		string _chapterMarker_translation;
		string _returnChapterMarker_translation;
		string _unlikedChapterMarker_translation;
		#endregion
	}
}
