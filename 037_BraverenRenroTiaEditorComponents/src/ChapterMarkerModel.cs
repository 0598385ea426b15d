/*
 * Keeps an observable list of chapter-marker items in step with the chapter list of the document's
 * root sequence, and offers add, delete, move, rename and select actions that it runs as commands
 * against that sequence. Document change events are sent to the UI dispatcher, which refreshes the
 * document; when a modified object is a sequence, the list is rebuilt by matching UIDs, stale
 * items are dropped and the selection model is synced. Scrubber time from the timeline model
 * decides whether a chapter sits under the playhead and refreshes the add and delete button
 * states. Those refreshes are deferred while playing or while a simulated command runs, and are
 * applied when playback stops or a real command starts. Selection edits made in the list go back
 * to the sequence as select commands, and a shared flag stops the model's own selection edits from
 * feeding back into item state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Collections.ObjectModel;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.Api.MovieEditor;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.ElromexTools;
using ICommand = System.Windows.Input.ICommand;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
  /// <summary>
  /// Any chapter action first needs a document whose root object is a sequence; without one, the
  /// rebuild and most command methods return early.
  /// </summary>
  public class ChapterMarkerModel: CommandEnabledModel, IChapterMarkerModel
  {
    /// <summary>
    /// Moves the PropertyChanged subscription from the old player model to the new one, so only the
    /// current player reports here; assigning null just detaches.
    /// </summary>
    public IBasePlayerModel TimelinePlayerModel
    {
      get { return _timelinePlayerModel; }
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
    /// Only the end of playback matters here: a scrubber update flagged while playing is applied
    /// once IsPlaying turns false.
    /// </summary>
    private void OnTimelinePlayerModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if ( e.PropertyName == "IsPlaying" )
      {
        if ( _timelinePlayerModel != null )
        {
          if ( !_timelinePlayerModel.IsPlaying )
          {
            //Update our ScrubberTime
            if ( _scrubberTimeNeedsUpdating )
              UpdateScrubberTime();
          }
        }
      }
    }
 
    /// <summary>
    /// Swaps the PropertyChanged subscription the same way as the player model; this model's
    /// ScrubberTime and IsScrubbing changes drive the playhead status and button states.
    /// </summary>
    public ITimelineModel TimelineModel 
    { 
      get { return _timelineModel; } 
      set 
      {
        if ( _timelineModel != null )
          _timelineModel.PropertyChanged -= OnTimelineModel_PropertyChanged;

        _timelineModel = value; 

        if ( _timelineModel != null )
          _timelineModel.PropertyChanged += OnTimelineModel_PropertyChanged;
      }
    }

    /// <summary>
    /// While the user drags the scrubber, time changes are ignored and one update runs when
    /// IsScrubbing goes false; during playback or a simulated command, the change is only flagged
    /// for later.
    /// </summary>
    private void OnTimelineModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      //Check to see if the TimelineModel has a new time value
      if ( _timelineModel != null )
      {
        if ( e.PropertyName == "ScrubberTime" )
        {
          if ( _timelineModel.IsScrubbing )
            return;

          // Because && binds tighter than ||, this reads as simulation mode OR (a player exists
          // AND it is playing).
          if ( _isCmdExecSimMode || _timelinePlayerModel != null && _timelinePlayerModel.IsPlaying )
          {
            _scrubberTimeNeedsUpdating = true;
          }
          else
          {
            UpdateScrubberTime();
          }
        }
        else if ( e.PropertyName == "IsScrubbing" )
        {
          if ( !_timelineModel.IsScrubbing )
            UpdateScrubberTime();
        }
      }
    }

    /// <summary>
    /// Records whether the starting command is a simulation; before a real command runs, any
    /// deferred scrubber update is flushed so playhead status and button states match the current
    /// time.
    /// </summary>
    protected override void OnCommandExecuting(object sender, CommandExecutingEventArgs e)
    {
      _isCmdExecSimMode = e.CustomCommandInfo.Simulate;

      if ( !_isCmdExecSimMode )
      {
        if (_scrubberTimeNeedsUpdating )
          UpdateScrubberTime();
      }

      base.OnCommandExecuting(sender, e);
    }

    /// <summary>
    /// Clears the pending flag first, so even an early return leaves no stale deferral. Returns
    /// true only when the time differs from the last one seen, after refreshing playhead status and
    /// button states; false means nothing was refreshed, which OnDocumentSet relies on to refresh
    /// on its own.
    /// </summary>
    bool UpdateScrubberTime()
    {
      _scrubberTimeNeedsUpdating = false;

      if ( _timelineModel == null )
        return false;

      double scrubberTime = _timelineModel.ScrubberTime;

      // Exact double comparison: a new time of 12.5 after a previous 12.5 returns false and skips
      // the refresh.
      if ( _prevScrubberTime == scrubberTime )
        return false;

      _prevScrubberTime = scrubberTime;

      UpdateChapterUnderPlayerHeadStatus();
      UpdateCanExecCmd();

      return true;
    }

    /// <summary>
    /// A chapter counts as under the playhead only when its StartTime exactly equals the scrubber
    /// time, as tested in GetChapterUidUnderPlayhead.
    /// </summary>
    void UpdateChapterUnderPlayerHeadStatus()
    {
      //See if there is a Chapter Marker under the PlayerHead
      if (GetChapterUidUnderPlayhead() != null)
      {
        IsChapterUnderPlayhead = true;
      }
      else
      {
        IsChapterUnderPlayhead = false;
      }
    }

    IDocument _document;

    /// <summary>
    /// Only the document's root object is looked at; if there is no document or the root is not a
    /// sequence, the cached sequence becomes null.
    /// </summary>
    void UpdateSequence()
    {
      if ( Document != null )
      {
        IObjectSnapshot objCurrent = Document.GetObject(Document.RootObjectId);
        if ( objCurrent.Is<ISequence>() )
        {
          _sequence = objCurrent.As<ISequence>();
          return;
        }
      }
      _sequence = null;
    }


    /// <summary>
    /// Scrolls the timeline so nextItem stays inside the visible range with a margin of 10% of the
    /// visible span. Example: start 10, span 20, margin 2; an item at 29 gives 31 &gt; 30, so the
    /// start becomes 31 - 20 = 11; an item at 11 gives 9 &lt; 10, so the start becomes max(0, 9) =
    /// 9.
    /// </summary>
    public void UpdateScrollArea(IChapterMarkerItem nextItem)
    {
      if (_timelineModel == null)
        return;

      if ((nextItem.StartTime + ((MTime)(_timelineModel.VisibleTimespan * 0.1))) > ((MTime)(_timelineModel.VisibleStartTime + _timelineModel.VisibleTimespan)))
      {
        double updatedStart = (double)(nextItem.StartTime + ((MTime)(_timelineModel.VisibleTimespan * 0.1))) - ((MTime)_timelineModel.VisibleTimespan);
        _timelineModel.VisibleStartTime = updatedStart;
      }
      else if ((nextItem.StartTime - (((MTime)(_timelineModel.VisibleTimespan * 0.1))) < (_timelineModel.VisibleStartTime)))
      {
        double updatedStart = Math.Max(0, (double)(nextItem.StartTime - (((MTime)(_timelineModel.VisibleTimespan * 0.1)))));
        _timelineModel.VisibleStartTime = updatedStart;
      }
    }

    /// <summary>
    /// Raises CanExecuteChanged on the add and delete-under-playhead commands only.
    /// </summary>
    void UpdateCanExecCmd()
    {
      _addChapterCommand.OnCanExecuteChanged();
      _deleteChapterCommand.OnCanExecuteChanged();
    }
    
    //Updates our Collection of Chapter Markers
    //This comes from the Chapter Marker Track
    void ChapterMarker_Update(bool Simulation)
    {
      if ( Sequence == null )
        return;
      using (new GBMess(RD.User, RD.MovieeditorPerformance, "ChapterMarker_Update"))
      {
        //Set all existing Chapter Marker Items to outdated
        foreach (IChapterMarkerItem item in ChapterList)
        {
          item.IsUpdated = false;
        }

        //Get List of all chapter marker items
        List<IChapterInfo> chapterList = new List<IChapterInfo>();
        using (new GBMess(RD.User, RD.MovieeditorPerformance, "ChaptermarkerModel::ChapterMarker_Update--GetChapterList"))
        {
          // Chapter data is read fresh from the sequence on every rebuild; the list is not patched
          // from change details.
          Sequence.GetChapterList(out chapterList);
        }
        //Update or add 
        int count = chapterList.Count;
        MTime selectChapterPos = MTime.Unassigned;
        for (int i = 0; i < count; i++)
        {
          // Chapters at an infinite position are skipped, but i still counts them, so Index
          // follows the position in the sequence's full list.
          MTime position = chapterList[i].Position;
          if (!Double.IsInfinity(position))
          {
            IChapterMarkerItem item = new ChapterMarkerItem(this);
            item.UID = chapterList[i].ChapterUID;
            item.ChapterName = chapterList[i].ChapterName;
            // The label and the default name come from Index + 1, so index 0 gives the label "C1"
            // and a default name ending in " 1".
            item.Index = (UInt32)i;
            item.StartTime = position;
            item.IsSelected = chapterList[i].IsSelected;
            item.ToolTip = _unlikedChapterMarker_translation;

            item.Label = "C" + (item.Index + 1).ToString();
            if (String.IsNullOrEmpty(item.ChapterName))
            {
              item.ChapterName = StringTranslator.GetString("Braveren.RenroTia.EditorComponents.MovieEditorComponents.ChapterMarkerModel.ChapterString") + " " + (item.Index + 1).ToString();
            }
            // Copies the data into the existing item with the same UID, or adds this new item;
            // then the start time of the first selected chapter is remembered for the scrubber
            // jump below.
            ReconcileItem(item);
            UpdateSelectedItemPosition(item, ref selectChapterPos);
          }
        }
        //Now remove old items
                _ignoreSelectedChange = true;

        // While _ignoreSelectedChange is set, the AddItem and RemoveItem calls below do not
        // rewrite item IsSelected values, which have just been taken from the sequence.
        List<IChapterMarkerItem> removeItems = new List<IChapterMarkerItem>();
        foreach (IChapterMarkerItem item in ChapterList)
        {
          if (item.IsUpdated == false)
          {
            removeItems.Add(item);
            // In simulation (undo or redo), the selection model is left as is; only the list
            // contents change.
            if ( Simulation == false && ChapterSelectionModel.IsSelected(item))
            {
              ChapterSelectionModel.RemoveItem(item);
            }
            continue;
          }
          else
          {
            if ( Simulation == false)
            {
              if (item.IsSelected == true)
              {
                if (!ChapterSelectionModel.IsSelected(item))
                {
                   ChapterSelectionModel.AddItem(item);
                }  
              }
              else
              {
                if (ChapterSelectionModel.IsSelected(item))
                {
                    ChapterSelectionModel.RemoveItem(item);
                }
              }}
          }
        }

                _ignoreSelectedChange = false;

        // Stale items are removed in a second loop because ChapterList is being enumerated in the
        // loop above.
        foreach (IChapterMarkerItem item in removeItems)
        {
          ChapterList.Remove(item);
        }

        ChapterList.Refresh();

        //Sync Selected items
        UpdateSelectChapterItem();

        // The playhead jumps to the selected chapter only after one of this model's own commands
        // set _chapterCommandExec, and the flag is consumed so later outside changes do not move
        // it. Example: after selecting the next chapter, which starts at 40, the scrubber moves to
        // 40.
        if ( Simulation == false && selectChapterPos.IsAssigned && _timelineModel != null)
        {
          if (_chapterCommandExec)
          {
            _chapterCommandExec = false;
            _timelineModel.ScrubberTime = (double)selectChapterPos;
          }
        }

        // This runs before the warning check, so the empty flag is current even when the throttle
        // below returns early.
        IsChapterListEmpty = ChapterList.Count == 0;
        //We only support the first 99 Chapter Markers.  No more can be added
        if (ChapterList.Count > 99 && !Simulation)
        {
          //Circumvent the Maximum number of chapter markers reached from showing too often because 
          //of song that has too many beats.
          if (_lastShownError != null)
            if (_lastShownError + TimeSpan.FromSeconds(30) > DateTime.Now)
              return;

          // The warning is shown at most once per 30 seconds; a rebuild 10 seconds after the last
          // warning returns before this point. With 105 chapters, the message gets 99 and 6.
          IErrorHandler errorHandler = PublicInterface.Get<IErrorHandler>();
          if (errorHandler == null)
          {
            // A missing error handler makes the rebuild throw, after the list itself has already
            // been updated.
            throw new InvalidOperationException("IErrorHandler implementation is not found");
          }

          string strHead = StringTranslator.GetString("MovieEditorComponents.ChapterMarkerModel.TooManyChapterMarkers.Title");
          string strMsg = String.Format(StringTranslator.GetString("MovieEditorComponents.ChapterMarkerModel.TooManyChapterMarkers.Msg"), 99, ChapterList.Count - 99);
          
          errorHandler.ReportWarning("MovieEditor", strMsg, strHead);

          _lastShownError = DateTime.Now;
        }
      }
    }

    /// <summary>
    /// Keeps only the first selected item's start time in sequence order; once a value is assigned,
    /// later calls do nothing.
    /// </summary>
    private void UpdateSelectedItemPosition(IChapterMarkerItem item, ref MTime selectedPos)
    {
      if (selectedPos.IsAssigned)
        return;

      if (item.IsSelected)
      {
        selectedPos = item.StartTime;
      }
    }

    /// <summary>
    /// The current item is the first item in the selection model, or else the first chapter, or
    /// else null; setting it raises change notices for the edit-name properties.
    /// </summary>
    void UpdateSelectChapterItem()
    {
      if (ChapterSelectionModel.SelectedItems.Count != 0 )
      {
        SelectItem = ChapterSelectionModel.SelectedItems[0];
      }
      else
      {
        if (ChapterList.Count != 0)
          SelectItem = ChapterList[0];
        else
          SelectItem = null;
      }
    }

    /// <summary>
    /// Document events may arrive on another thread, so handling is queued to the UI dispatcher at
    /// Send priority; nothing happens if there is no dispatcher or the sender is not an IDocument.
    /// </summary>
    private void OnDocumentChanged(object sender, DocumentChangedEventArgs e)
    {
      if (Dispatcher != null && (sender is IDocument))
      {
        Dispatcher.BeginInvoke(DispatcherPriority.Send, new OnDocumentChangedDelegate(OnDocumentChangedUIThread), sender as IDocument, new object[] { e });
      }
    }

    /// <summary>
    /// Runs a full non-simulated rebuild. When UpdateScrubberTime returns false (no timeline, or
    /// the same time as before), playhead status and button states are refreshed here so they match
    /// the new document.
    /// </summary>
    public void OnDocumentSet()
    {
      ChapterMarker_Update(false);
      bool needsUpdateCommands = !UpdateScrubberTime();
      if ( needsUpdateCommands )
      {
        UpdateChapterUnderPlayerHeadStatus();
        UpdateCanExecCmd();
      }
    }

    public delegate void OnDocumentChangedDelegate(IDocument Document, DocumentChangedEventArgs changedArgs);
    /// <summary>
    /// Undo and redo are treated as simulation: the list is rebuilt, but selection sync, the
    /// scrubber jump and the too-many warning are skipped.
    /// </summary>
    public void OnDocumentChangedUIThread(IDocument senderDocument, DocumentChangedEventArgs changedArgs)
    {

      bool sim = changedArgs.ChangeType == DocumentChangeType.Undone ||
                 changedArgs.ChangeType == DocumentChangeType.Redone;
      DocumentUpdate(sim);
    }

    /// <summary>
    /// Document.Refresh reports changed objects; the first Modified one that is a sequence triggers
    /// a single rebuild and ends the loop. Other change types and non-sequence objects are passed
    /// over.
    /// </summary>
    void DocumentUpdate(bool sim)
    {
      if (Document == null) return;
      IList<ObjectChangedInfo> updateResult = Document.Refresh();
      if (updateResult != null)
      {
        foreach (ObjectChangedInfo newListInfo in updateResult)
        {
          switch (newListInfo.ChangeType)
          {
            case ObjectChangeType.Modified:
              {
                IObjectSnapshot obj = Document.GetObject(newListInfo.ObjectId);
                if (obj != null && obj.Is<ISequence>())
                {
                  ChapterMarker_Update(sim);

                  // After undo or redo, playhead status and button states are not refreshed here;
                  // scrubber changes and real commands refresh them later.
                  if (sim == false)
                  {
                    using (new GBMess(RD.User, RD.MovieeditorPerformance, "Refresh Add Chapter Can Exec"))
                    {
                      UpdateChapterUnderPlayerHeadStatus();

                      UpdateCanExecCmd();
                    }
                  }
                  return;
                }
                break;
              }
          }
        }
      }
    }

    //Adds a Chapter Marker at Timeline Player Head
    //If there is an existing Chapter Marker at this position, then no
    //Chapter Marker will be added.
    public ICommand AddChapterCommand { get { return _addChapterCommand; } }

    /// <summary>
    /// The UI button passes its command parameter straight through; no can-do test happens before
    /// this call.
    /// </summary>
    void ExecuteAddChapter(object parameter) { AddChapterCommand_Do(false, parameter); }
    /// <summary>
    /// Always enabled; the position checks run only when the command executes.
    /// </summary>
    bool AddChapterCommandCanExecute(object parameter) { return true; }

    /// <summary>
    /// The parameter picks the position. "True" means 0 and skips the position checks; a number
    /// string such as "12.5" means 12.5; "False", any other value or null means the scrubber time.
    /// Returns false when there is no document, timeline or sequence, when the position is
    /// rejected, or when the command cannot run or lock.
    /// </summary>
    private bool AddChapterCommand_Do(bool CanDoTestOnly, object parameter = null)
    {
      if(Document == null || TimelineModel == null || Sequence == null)
        return false;

      bool isStartPosition = false;
      double atPosition;
      if (parameter != null)
      {
        bool tmp = false;
        if (bool.TryParse(parameter.ToString(), out tmp))
          isStartPosition = tmp;
        if (isStartPosition)
          atPosition = 0.0;
        else
        {
          if (!double.TryParse(parameter.ToString(), out atPosition))
            atPosition = TimelineModel.ScrubberTime;
        }
      }
      else
      {
        atPosition = TimelineModel.ScrubberTime;
      }

      // With isAddChapter true, a rejected position also shows a message box to the user.
      if (!isStartPosition && !CheckChapterPostition(atPosition, true))
        return false;
        
      IAddChapterMarkerCommand cmd = CreateCommand<IAddChapterMarkerCommand>();
      cmd.SetEditMode(SequenceEditMode.Immediate);
      cmd.SetSequence(Sequence.ObjectId);
      // The default name is numbered from the current count: with 3 chapters it ends in " 4". A
      // later rebuild renumbers names that were not customized by index.
      cmd.ChapterName = StringTranslator.GetString("Braveren.RenroTia.EditorComponents.MovieEditorComponents.ChapterMarkerModel.ChapterString") + " " + (ChapterList.Count + 1).ToString();
      
      cmd.Position = (MTime)atPosition;

      if ( CanDoTestOnly )
        return cmd.CanDo();
      else
      {
        // The command context must be locked before Execute; setting _chapterCommandExec makes the
        // next rebuild move the scrubber to the selected chapter.
        if (cmd.CanDo() && CommandSequence.TryLockContext(cmd))
        {
          CommandSequence.Execute(cmd);
          _chapterCommandExec = true;
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// 
    /// Deletes Chapter Marker(s) at Timeline Player head
    /// If there are no Chapter Markers at this position, no
    /// Chapter Markers will be deleted.
    /// 
    /// </summary>
    public ICommand DeleteChapterCommand { get { return _deleteChapterCommand; } }
    /// <summary>
    /// Deletes only the first chapter in list order whose start equals the scrubber time; nothing
    /// is sent if no chapter is there.
    /// </summary>
    void ExecuteDeleteChapter(object parameter)
    {
      IDeleteChapterMarkerCommand cmd = CreateCommand<IDeleteChapterMarkerCommand>();
      cmd.SetEditMode(SequenceEditMode.Immediate);
      cmd.SetSequence(Sequence.ObjectId);

      uint? chapterUid = GetChapterUidUnderPlayhead();
      if ( chapterUid == null )
        return;

      //Add ChapterMarker UID
      IList<uint> chapterMarkerList = new List<uint>();
      chapterMarkerList.Add((uint)chapterUid);
      cmd.ChapterUIDs = chapterMarkerList;

      if (cmd.CanDo() && CommandSequence.TryLockContext(cmd))
      {
        CommandSequence.Execute(cmd);
        _chapterCommandExec = true;
      }
    }

    /// <summary>
    /// False when no chapter is under the playhead, or when that chapter starts at zero, which
    /// keeps the initial chapter from being deleted.
    /// </summary>
    bool DeleteChapterCanExecute(object parameter)
    {
      uint? chapterUid = GetChapterUidUnderPlayhead();
      if ( chapterUid == null )
        return false;

      foreach ( IChapterMarkerItem item in ChapterList )
      {
        if ( item.UID == chapterUid )
        {
          //We cannot delete the initial chapter
          if ( item.StartTime == MTime.Zero )
          {
            return false;
          }
          break;
        }
      }
      return true;
    }

    /// <summary>
    /// 
    /// Deletes Chapter Marker(s) Selected in Chapter Marker List
    /// If there no selected Chapter Markers in the list, no
    /// Chapter Markers will be deleted.
    /// 
    /// </summary>
    public ICommand DeleteSelectedChaptersCommand { get { return _deleteSelectedChaptersCommand; } }

    /// <summary>
    /// Collects the UIDs of all items marked selected; an empty collection sends no command.
    /// </summary>
    void ExecuteDeleteSelectedChapters(object parameter)
    {

      IList<uint> chapterDeleteList = new List<uint>();
      foreach (IChapterMarkerItem item in ChapterList)
      {
        if (item.IsSelected)
        {
          chapterDeleteList.Add(item.UID);
        }
      }
      IDeleteChapterMarkerCommand cmd = CreateCommand<IDeleteChapterMarkerCommand>();
      cmd.SetEditMode(SequenceEditMode.Immediate);
      cmd.SetSequence(Sequence.ObjectId);
      //Make sure we have something to delete
      if (chapterDeleteList.Count == 0)
        return;

      cmd.ChapterUIDs = chapterDeleteList;

      if (cmd.CanDo() && CommandSequence.TryLockContext(cmd))
      {
        CommandSequence.Execute(cmd);
        _chapterCommandExec = true;
      }
    }

        /// <summary>
        /// isChapterZero stays true only while no selected item starts at zero. Example: items at 0
        /// and 40 selected gives false; only 40 selected gives true, so the command is enabled.
        /// </summary>
        bool DeleteSelectedChaptersCanExecute(object parameter)
        {
          bool isChapterZero = true;

          IList<uint> chapterDeleteList = new List<uint>();
          foreach (IChapterMarkerItem item in ChapterList)
          {
            if (item.IsSelected)
            {
              if (item.StartTime == MTime.Zero)
              {
                isChapterZero = false;
              }

              chapterDeleteList.Add(item.UID);
            }
          }

          return chapterDeleteList.Count != 0 && isChapterZero;
        }

    //This command does not have an associated undo history
    //This is meant to simulate a movement of the Chapter Marker
    public void ChapterCommand_Cancel()
    {
      // Discards the state of simulated moves, such as a drag that is abandoned.
      CommandSequence.CancelSimulation();
    }

    /// <summary>
    /// Test-only call: builds the move command and returns its CanDo result without running it.
    /// </summary>
    public bool MoveChapterCommand_CanDo(IChapterMarkerItem Item, MTime position)
    {
      return DoMoveChapterCommand(Item, position, false, /*CanDoCheckOnly*/ true);
    }

    public void MovechapterCommand_Do(IChapterMarkerItem Item, MTime position, bool bCommit)
    {
      DoMoveChapterCommand(Item, position, bCommit, /*CanDoCheckOnly*/ false);
    }

    /// <summary>
    /// A chapter at zero never moves. The target is checked for start and end distance only: nearby
    /// chapters are not tested and no message box is shown. A non-commit move runs as an
    /// asynchronous simulation while dragging; a commit runs synchronously and enters history.
    /// </summary>
    private bool DoMoveChapterCommand(IChapterMarkerItem Item, MTime position, bool bCommit, bool CanDoCheckOnly)
    {
      if (Item.StartTime == MTime.Zero || !CheckChapterPostition((double)position, false))
        return false;

      IMoveChapterMarkerCommand cmd = CreateCommand<IMoveChapterMarkerCommand>();
      cmd.SetEditMode(SequenceEditMode.Immediate);
      cmd.SetSequence(Sequence.ObjectId);
      cmd.ChapterUID = Item.UID;
      // Aligns the target to the video frame length and uses the timeline's magnetic frames for
      // snapping.
      cmd.Position = position.Align(TimelineModel.VideoFormat.FrameLength);
      cmd.SnapFrames = TimelineModel.MagneticFrames;
      cmd.Simulate = !bCommit;
      if ( CanDoCheckOnly )
        return cmd.CanDo();

      if (cmd.CanDo())
      {
        if (CommandSequence.TryLockContext(cmd))
        {
          if (bCommit)
          {
            CommandSequence.Execute(cmd);
          }
          else
          {
            CommandSequence.ExecuteAsync(cmd, null, null);
          }
          _chapterCommandExec = true;
        }
        // True means CanDo passed; it is returned even when the context lock fails and nothing
        // runs.
        return true;
      }
      return false;
    }

    public ICommand SelectPreviousChapter { get { return _selectPreviousChapter; } }

    /// <summary>
    /// Moves the selection one chapter back in list order, wrapping from the first chapter to the
    /// last.
    /// </summary>
    void ExecuteSelectPreviousChapter(object parameter)
    {
      DoSelectNextChapter(false);
    }

    public ICommand SelectNextChapter { get { return _selectNextChapter; } }

    /// <summary>
    /// Moves the selection one chapter forward in list order, wrapping from the last chapter to the
    /// first.
    /// </summary>
    void ExecuteSelectNextChapter(object parameter)
    {
      DoSelectNextChapter(true);
    }

    //Selects the next chapter marker relative to the selected one
    //If next is true, select the next chapter after the current selected
    //chapter in the ChapterMarkerList.  Otherwise, select the one before
    private void DoSelectNextChapter(bool next)
    {
      //Selection is based on the order in ChapterList
      //so each item will correspond to the item
      //specified in SelectItem

      for (int i = 0; i < ChapterList.Count; i++)
      {
        // The current item is matched by UID, so this still works after a rebuild has replaced
        // objects.
        if (SelectItem.UID == ChapterList[i].UID)
        {

          //We found our selected item
          int newIndex = i;

          if (next)
            newIndex++;
          else
            newIndex--;

          //Circularly wrap the index
          newIndex = (newIndex + ChapterList.Count) % ChapterList.Count;

          // Wrap example with 4 chapters: previous from index 0 gives (-1 + 4) % 4 = 3; next from
          // index 3 gives (4 + 4) % 4 = 0.
          IList<uint> selectChapterList = new List<uint>();
          selectChapterList.Add(ChapterList[newIndex].UID);

          ISelectChapterMarkerCommand cmd = CreateCommand<ISelectChapterMarkerCommand>();
          cmd.SetEditMode(SequenceEditMode.Immediate);
          cmd.SetSequence(Sequence.ObjectId);
          cmd.ChapterUIDs = selectChapterList;
          // The selection goes to the sequence as a command; the list and selection model catch up
          // in the rebuild that follows, which also moves the scrubber because the flag is set.
          if (cmd.CanDo() && CommandSequence.TryLockContext(cmd))
          {
            CommandSequence.Execute(cmd);
            _chapterCommandExec = true;
          }

          break;
        }
      }
    }

    #region SetChapterNameCommand
    public ICommand SetChapterNameCommand { get { return _setChapterNameCommand; } }
    /// <summary>
    /// Enabled whenever there is a current item; its state is updated only when ModelCommand
    /// re-queries it.
    /// </summary>
    bool CanExecuteSetChapterNameCommand(object parameter)
    {
      return SelectItem != null;
    }

    //Initiate a change to the SelectedChapter 
    //ChapterName or ChapterDescription
    //ChapterDescription can be set to null
    public void SetChapterNameDescription(string ChapterName, string ChapterDescription)
    {
      // The name is both the search key and the value written, so the name itself stays the same;
      // in effect the call sets the description and marks the item as customized.
      IChapterMarkerItem item = null;
      IMotifyChapterMarkerNameCommand cmd = CreateCommand<IMotifyChapterMarkerNameCommand>();
      cmd.SetEditMode(SequenceEditMode.Immediate);
      cmd.SetSequence(Sequence.ObjectId);

      // The chapter is found by name. The first item whose current name equals ChapterName is the
      // target; with no such item nothing is changed.
      foreach (IChapterMarkerItem ciItem in ChapterList)
      {
        if (ciItem.ChapterName == ChapterName)
        {
          cmd.ChapterUID = ciItem.UID;
          item = ciItem;
          break;
        }
      }
      cmd.ChapterName = ChapterName;
      cmd.ChapterDescription = ChapterDescription;

      cmd.Simulate = false;
      if (item != null && cmd.CanDo() && CommandSequence.TryLockContext(cmd))
      {
        CommandSequence.Execute(cmd);
        // Marking the name as customized makes ReconcileItem keep the sequence's name instead of
        // writing the default numbered one.
        item.IsCustomizeChapterName = true;
        _chapterCommandExec = true;
      }
    }

    /// <summary>
    /// Parameters that are not strings are ignored. An empty string raises SelectedEditChapterName
    /// again so a bound text box reads back the current name.
    /// </summary>
    void ExecuteSetChapterNameCommand(object parameter)
    {

      if (parameter is string)
      {
        string chapterName = parameter as string;

        //Handle null case
        if (String.IsNullOrEmpty(chapterName))
        {
          //Undo what might have been done to text edit box
          OnPropertyChanged("SelectedEditChapterName");
          return;
        }

        IMotifyChapterMarkerNameCommand cmd = CreateCommand<IMotifyChapterMarkerNameCommand>();
        cmd.SetEditMode(SequenceEditMode.Immediate);
        cmd.SetSequence(Sequence.ObjectId);
        cmd.ChapterUID = SelectItem.UID;
        cmd.ChapterName = chapterName;

        cmd.Simulate = false;
        if ( cmd.CanDo() && CommandSequence.TryLockContext(cmd) )
        {
          CommandSequence.Execute(cmd);
          SelectItem.IsCustomizeChapterName = true;
          _chapterCommandExec = true;
        }
      }
    }
    #endregion

    /// <summary>
    /// Holds the reconciled items in sequence order; items are added and removed only during a
    /// rebuild.
    /// </summary>
    public ChapterMarkerCollection ChapterList { get { return _chapterList; } }
    /// <summary>
    /// Raises the change notice only when the value actually changes.
    /// </summary>
    public bool IsChapterListEmpty {  get { return _isChapterListEmtpy; } set
      {
        if(_isChapterListEmtpy != value)
        {
          _isChapterListEmtpy = value;
          OnPropertyChanged("IsChapterListEmpty");
        }
      }
    }

    public int ChapterCount
    {
      get { return this.ChapterList.Count; }
    }

    /// <summary>
    /// The setter is private; the instance is created once in the constructor, which also
    /// subscribes its events.
    /// </summary>
    public SelectionModel<IChapterMarkerItem> ChapterSelectionModel { get { return _chapterSelectionModel; } private set { _chapterSelectionModel = value; } }

    public String Description { get { return "Chapter Marker Model"; } }

    /// <summary>
    /// Adds no behavior of its own; it only calls the base handler.
    /// </summary>
    protected override void OnCommandExecuted(object sender, CommandExecutedEventArgs e)
    {
      base.OnCommandExecuted(sender, e);
    }

    /// <summary>
    /// Detaches the timeline, player and selection-model handlers that this model subscribed, then
    /// runs the base shutdown.
    /// </summary>
    public override bool Shutdown()
    {
      if (_timelineModel != null)
        _timelineModel.PropertyChanged -= OnTimelineModel_PropertyChanged;

      if (_timelinePlayerModel != null)
        _timelinePlayerModel.PropertyChanged -= OnTimelinePlayerModel_PropertyChanged;

      if (ChapterSelectionModel != null)
      {
        ChapterSelectionModel.SingleItemReselected -= OnSingleItemReselected;
        ChapterSelectionModel.SelectionChanged -= OnChapterSelectionChanged;
        ChapterSelectionModel.SelectionChangeEnded -= OnChapterSelectionChangeEnded;
      }

      return base.Shutdown();
    }

    /// <summary>
    /// Clicking again on the only selected chapter moves the scrubber to its start.
    /// </summary>
    private void OnSingleItemReselected(object sender, EventArgs e)
    {
      if (ChapterSelectionModel.SelectedItems.Count == 1 && _timelineModel != null)
      {
        _timelineModel.ScrubberTime = (double)ChapterSelectionModel.SelectedItems[0].StartTime;
      }
    }

    //Our ChapterSelectionModel has changed, update
    //our selected state of our ChapterMarkerItems
    private void OnChapterSelectionChanged(object sender, EventArgs e)
    {
      // Mirrors the selection model into each item's IsSelected, except while the model is
      // changing the selection itself.
      if (_ignoreSelectedChange) return;

      if (ChapterList != null)
      {
        foreach (IChapterMarkerItem item in ChapterList)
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

    /// <summary>
    /// When a selection gesture ends, items no longer in the list are dropped from the selection,
    /// and the rest are sent to the sequence as one select command. An empty selection sends
    /// nothing, so clearing the selection is not written to the sequence.
    /// </summary>
    private void OnChapterSelectionChangeEnded(object sender, EventArgs e)
    {
      if (ChapterSelectionModel.SelectedItems.Count > 0)
      {
        _ignoreSelectedChange = true;

        //First Check to see whether our selection is valid.
        List<IChapterMarkerItem> removeItems = new List<IChapterMarkerItem>();
        foreach (IChapterMarkerItem item in ChapterSelectionModel.SelectedItems)
        {
          if (ChapterList == null || !ChapterList.Contains(item) )
          {
            removeItems.Add(item);
          }
        }
        foreach (IChapterMarkerItem item in removeItems)
        {
          ChapterSelectionModel.RemoveItem(item);
        }

        _ignoreSelectedChange = false;

        IList<uint> selectedList = new List<uint>();
        foreach (IChapterMarkerItem item in ChapterSelectionModel.SelectedItems)
        {
          selectedList.Add(item.UID);
        }

        if (selectedList.Count == 0)
          return;

        ISelectChapterMarkerCommand cmd = CreateCommand<ISelectChapterMarkerCommand>();
        cmd.SetEditMode(SequenceEditMode.Immediate);
        cmd.SetSequence(Sequence.ObjectId);
        cmd.ChapterUIDs = selectedList;
        if (cmd.CanDo() && CommandSequence.TryLockContext(cmd))
        {
          CommandSequence.Execute(cmd);
          _chapterCommandExec = true;
        }
      }
    }

    //Returns the UID of the chapter marker under our ScrubberTime/Playerhead
    uint? GetChapterUidUnderPlayhead()
    {
      // The match is exact after converting the scrubber double to MTime: a chapter at 12.5 is
      // under the playhead at 12.5 but not at 12.49.
      if (ChapterList == null)
        return null;

      if (TimelineModel == null)
        return null;

      foreach (IChapterMarkerItem item in ChapterList)
      {
        if (item.StartTime == (MTime)TimelineModel.ScrubberTime)
        {
          return item.UID;
        }
      }
      return null;
    }

    //Called by ChapterMarker_Update when a chapter track item has already
    //been created, and we have new data
    void ReconcileItem(IChapterMarkerItem UpdatedItem)
    {
      // The UID is the identity key; an existing item takes the new values and is marked updated.
      foreach (IChapterMarkerItem item in ChapterList)
      {
        if (item.UID == UpdatedItem.UID)
        {
          item.Index = UpdatedItem.Index;
          // Default names are rebuilt from the index, so deleting an earlier chapter renumbers the
          // later ones: index 1 gives a name ending in " 2".
          if (item.IsCustomizeChapterName)
          {
            item.ChapterName = UpdatedItem.ChapterName;
          }
          else
          {
            item.ChapterName = StringTranslator.GetString("Braveren.RenroTia.EditorComponents.MovieEditorComponents.ChapterMarkerModel.ChapterString") + " " + (UpdatedItem.Index + 1).ToString();
          }
          item.StartTime = UpdatedItem.StartTime;
          item.ToolTip = UpdatedItem.ToolTip;
          item.IsSelected = UpdatedItem.IsSelected;
          item.Color = UpdatedItem.Color;
          item.SelectedColor = UpdatedItem.SelectedColor;
          item.Label = UpdatedItem.Label;
          item.IsUpdated = true;
          return;
        }
      }
      //Just Add, no oldItemFound
      {
        // A new item starts with a name that is not customized.
        UpdatedItem.IsUpdated = true;
        UpdatedItem.IsCustomizeChapterName = false;
        ChapterList.Add(UpdatedItem);
      }
    }

    /// <summary>
    /// Rejects positions closer to the start than MIN_TIME_PROXIMITY_FIRST, too close to the end of
    /// the longest track, or, when adding, within MIN_CHAPTER_DISTANCE of an existing chapter. A
    /// message box is shown only when adding.
    /// </summary>
    bool CheckChapterPostition(double toPosition, bool isAddChapter)
    {
      if (Sequence == null)
      {
        return false;
      }

      uint count = Sequence.GetTrackCount();

      MTime maxDuration = MTime.Zero;

      bool CloseToEndDetect = false;

      for (int i = 0; i < count; i++)
      {
        ITrack track = Sequence.GetTrack((UInt32)i);
        MTime outMin, outMax;
        // The end check applies only if at least one track's GetMinMax returns true; the end is
        // the largest track maximum.
        CloseToEndDetect |= track.GetMinMax(out outMin, out outMax);
        maxDuration = maxDuration > outMax ? maxDuration : outMax;
      }
      bool CloseToStartDetected = false;
      bool CloseToEndDetected = false;
      bool CloseToOtherDetected = false;

      string err = "";
      // Cannot add to starting pos
      if (toPosition < MIN_TIME_PROXIMITY_FIRST)
      {
        // Example: a position of 3 is below 5 and is rejected as too close to the start.
        CloseToStartDetected = true;
        err = StringTranslator.GetString("MovieEditorComponents.ChapterMarkerModel.CloseToStart");
      }
      else if (CloseToEndDetect && (MTime)toPosition > maxDuration - (MTime)MIN_TIME_PROXIMITY_LAST)
      {  // too close to end
        // Example: with a longest track ending at 100, any position after 85 is rejected.
        CloseToEndDetected = true;
        err = StringTranslator.GetString("MovieEditorComponents.ChapterMarkerModel.CloseToEnd");
      }
      else if (isAddChapter)
      {        // Compare current chapter locations
        // Example: an existing chapter at 40 and a new position of 40.5 differ by 0.5, which is
        // below 1, so the position is rejected.
        foreach (IChapterMarkerItem currentChapText in ChapterList)
        {
          if (Math.Abs((double)(currentChapText.StartTime - (MTime)toPosition)) < MIN_CHAPTER_DISTANCE)
          {
            CloseToOtherDetected = true;
            err = StringTranslator.GetString("MovieEditorComponents.ChapterMarkerModel.CloseToPoint");
            break;
          }
        }
      }
      // If any of the tests fail, we won't add a chapter
      if ((CloseToStartDetected || CloseToEndDetected || CloseToOtherDetected) && isAddChapter)
      {
        // The dialog uses the same title string as the too-many-chapters warning.
        string strTitle = StringTranslator.GetString("MovieEditorComponents.ChapterMarkerModel.TooManyChapterMarkers.Title");
        BraverenMessageBox.Show(Application.Current.MainWindow, err, strTitle, MessageBoxButton.OK);
      }
      return !(CloseToStartDetected || CloseToEndDetected || CloseToOtherDetected);
    }

    IBasePlayerModel _timelinePlayerModel;
    ITimelineModel _timelineModel;
    ISequence _sequence;

    /// <summary>
    /// These limits are in the same units as chapter positions and scrubber times.
    /// </summary>
    double MIN_CHAPTER_DISTANCE = 1;
    double MIN_TIME_PROXIMITY_FIRST = 5;
    double MIN_TIME_PROXIMITY_LAST = 15;

    Dispatcher _dispatcher;
    /// <summary>
    /// Taken once from the current Application and cached.
    /// </summary>
    protected Dispatcher Dispatcher
    {
      get
      {
        if (_dispatcher == null)
          _dispatcher = System.Windows.Application.Current.Dispatcher;
        return _dispatcher;
      }
    }

    /// <summary>
    /// Unsubscribes the old document, then updates the cached sequence before subscribing and
    /// rebuilding, so OnDocumentSet works on the new sequence.
    /// </summary>
    public IDocument Document
    {
      get { return _document; }
      set
      {
        if (_document != null)
        {
          _document.Changed -= OnDocumentChanged;
        }

        _document = value;

        UpdateSequence();

        if (_document != null)
        {
          _document.Changed += OnDocumentChanged;
          OnDocumentSet();
        }
      }
    }

    public ISequence Sequence { get { return _sequence; } }

    /// <summary>
    /// Starts true to match the empty list.
    /// </summary>
    private bool _isChapterListEmtpy = true;
    ChapterMarkerCollection _chapterList = new ChapterMarkerCollection();

    //Our button states
    ModelCommand _addChapterCommand;
    ModelCommand _deleteChapterCommand;
    ModelCommand _deleteSelectedChaptersCommand;
    ModelCommand _selectPreviousChapter;
    ModelCommand _selectNextChapter;

    /// <summary>
    /// Raises its change notice on every set, even when the value is unchanged.
    /// </summary>
    public bool IsChapterUnderPlayhead
    {
      get { return _isChapterUnderPlayhead; }
      private set
      {
        _isChapterUnderPlayhead = value;
        OnPropertyChanged("IsChapterUnderPlayhead");
      }
    }
    bool _isChapterUnderPlayhead;

    /// <summary>
    /// Shows a translated placeholder when there is no current item.
    /// </summary>
    public string SelectedEditChapterName
    {
      get
      {
        if (SelectItem == null)
          return StringTranslator.GetString("Braveren.RenroTia.EditorComponents.MovieEditorComponents.ChapterMarkerModel.NoChapterString");
        else return SelectItem.ChapterName;
      }
    }

    public bool CanEditChapterName
    {
      get { return SelectItem != null ? true : false; }
    }
    /// <summary>
    /// Setting this raises notices for the two properties that depend on it.
    /// </summary>
    public IChapterMarkerItem SelectItem
    {
      get { return _selectItem; }
      set
      {
        _selectItem = value;
        OnPropertyChanged("CanEditChapterName");
        OnPropertyChanged("SelectedEditChapterName");
      }
    }
    IChapterMarkerItem _selectItem;

    ModelCommand _setChapterNameCommand;

    SelectionModel<IChapterMarkerItem> _chapterSelectionModel;

    /// <summary>
    /// Starts at 0, so a first scrubber time of 0 counts as unchanged.
    /// </summary>
    double _prevScrubberTime;
    /// <summary>
    /// True while the command currently starting is a simulation; scrubber updates are deferred
    /// then.
    /// </summary>
    bool _isCmdExecSimMode;
    /// <summary>
    /// Set when a scrubber update was skipped during playback or simulation, and cleared by
    /// UpdateScrubberTime.
    /// </summary>
    bool _scrubberTimeNeedsUpdating;
    /// <summary>
    /// Time of the last too-many-chapters warning, used for the 30-second throttle.
    /// </summary>
    DateTime? _lastShownError = null;

    string _unlikedChapterMarker_translation;
    /// <summary>
    /// Stops OnChapterSelectionChanged from rewriting IsSelected while the model itself edits the
    /// selection.
    /// </summary>
    bool _ignoreSelectedChange;
    /// <summary>
    /// Set after this model runs a chapter command, and consumed by the next non-simulated rebuild
    /// that finds a selected chapter.
    /// </summary>
    bool _chapterCommandExec;

    /// <summary>
    /// Creates all commands; previous and next have no can-execute test. The selection model is
    /// nested and subscribed here, and Shutdown detaches those handlers.
    /// </summary>
    public ChapterMarkerModel()
    {
      //Create  _unlikedChapterMarker_translation
      _unlikedChapterMarker_translation = StringTranslator.GetString("MovieEditorComponents.UnLinkedChapterMarker");

      _addChapterCommand = new ModelCommand(ExecuteAddChapter, AddChapterCommandCanExecute);
      _deleteChapterCommand = new ModelCommand(ExecuteDeleteChapter, DeleteChapterCanExecute);
      _deleteSelectedChaptersCommand = new ModelCommand(ExecuteDeleteSelectedChapters, DeleteSelectedChaptersCanExecute);
      _setChapterNameCommand = new ModelCommand(ExecuteSetChapterNameCommand, CanExecuteSetChapterNameCommand);
      _selectPreviousChapter = new ModelCommand(ExecuteSelectPreviousChapter);
      _selectNextChapter = new ModelCommand(ExecuteSelectNextChapter);

      ChapterSelectionModel = new SelectionModel<IChapterMarkerItem>();
      AddNestedModel(ChapterSelectionModel);
      ChapterSelectionModel.SelectionChanged += OnChapterSelectionChanged;
      ChapterSelectionModel.SelectionChangeEnded += OnChapterSelectionChangeEnded;
      ChapterSelectionModel.SingleItemReselected += OnSingleItemReselected;
    }
  }
}
