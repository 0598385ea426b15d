/*
 * Connects a storyline to the clip it currently concerns, exposing that clip's start time, end
 * time and clip type as the connected range. It listens to a timeline model and a storyline model.
 * Focus changes from either model connect directly to the focused clip, with sender "Timeline" or
 * "Storyline". Document, sequence and focused-clip changes rerun RefreshConnectionCore with no
 * sender. Connection is allowed only while the storyline is active and not in drag-and-drop mode,
 * and Shutdown detaches every handler the constructor attaches.
 */
using System.Collections.Generic;
using System.ComponentModel;

using Braveren.AppFramework;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
  public class StorylineConnectorModel : BaseRangeConnectorModel<MTime>, IStorylineConnectorModel
  {
    #region Members

    private ITimelineModel _timelineModel;
    private IStorylineModel _storylineModel;

    private string _connectedClipType;
    
    #endregion

    #region Constructor

    public StorylineConnectorModel(ITimelineModel timelineModel, IStorylineModel storylineModel)
    {
      _timelineModel = timelineModel;
      _storylineModel = storylineModel;
      
      // Both models share one document handler; the two focus handlers differ because each focus
      // event carries different arguments.
      _timelineModel.FocusChanged += OnTimelineModelFocusChanged;
      _timelineModel.DocumentChanged += OnPinnedModelDocumentChanged;

      _storylineModel.FocusChanged += OnStorylineModelFocusChanged;
      _storylineModel.DocumentChanged += OnPinnedModelDocumentChanged;
      _storylineModel.PropertyChanged += OnStorylineModelPropertyChanged;
    }

    #endregion

    #region Test

    private void OnPinnedModelDocumentChanged(
      IDocument document,
      DocumentChangeType changeType,
      IList<ObjectChangedInfo> changedInfos )
    {
      switch (changeType)
      {
        // Plain modifications and locking leave the connection as it is; any other change type
        // recomputes it.
        case DocumentChangeType.Modified:
        case DocumentChangeType.Locking:
          return;

        default:
          RefreshConnection("");
          break;
      }
    }

    #endregion

    #region IStorylineConnectorModel: public

    public string ConnectedClipType
    {
      get { return _connectedClipType; }
      private set
      {
        if (_connectedClipType != value)
        {
          _connectedClipType = value;

          OnPropertyChanged("ConnectedClipType");
        }
      }
    }

    #endregion

    #region IStorylineConnectorModel: private

    private void OnStorylineModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      switch (e.PropertyName)
      {
        case "Sequence":
          RefreshConnection("");
          break;

        case "IsActive":
        case "IsDragDropMode":
          // Recomputed from both flags whenever either one changes. The base class refreshes the
          // connection only when the resulting value flips.
          IsConnectionAllowed = (_storylineModel.IsActive &&
                                 !_storylineModel.IsDragDropMode);
          break;

        case "FocusedClipIndex":
          RefreshConnection("");
          break;
      }
    }

    #endregion

    #region Connection

    protected override bool RefreshConnectionCore()
    {
      // After Shutdown the storyline model is null, so this returns false.
      if (_storylineModel != null)
      {
        if (IsConnectionAllowed)
        {
          uint focusClipIndex = uint.MaxValue;

          if (_storylineModel.Sequence != null &&
              _storylineModel.TrackIndex < _storylineModel.Sequence.GetTrackCount())
          {
            uint sequenceFocusTrackIndex;
            uint sequenceFocusClipIndex;

            // The first choice is the sequence's own focus, provided it lies on this storyline's
            // track and names a clip index other than the uint.MaxValue sentinel.
            if (_storylineModel.Sequence.GetFocus(out sequenceFocusTrackIndex, out sequenceFocusClipIndex) &&
                sequenceFocusTrackIndex == _storylineModel.TrackIndex &&
                sequenceFocusClipIndex < uint.MaxValue)
            {
              return SetupConnection(_storylineModel.Sequence.GetTrack(_storylineModel.TrackIndex), sequenceFocusClipIndex);
            }

            ITrack track = _storylineModel.Sequence.GetTrack(_storylineModel.TrackIndex);
            
            uint cnt = track.GetClipCount();

            // Otherwise the selection decides: exactly one selected clip connects, and two or more
            // return false at once. Example: if only clip 2 is selected, focusClipIndex becomes 2.
            // If clips 1 and 3 are selected, the loop fails when it reaches 3.
            for (uint i = 0; i < cnt; i++)
            {
              if (track.IsSelected(i))
              {
                if (focusClipIndex < uint.MaxValue)
                {
                  return false;
                }

                focusClipIndex = i;
              }
            }

            // With no selected clip the sentinel remains, and the method ends in false.
            if (focusClipIndex < uint.MaxValue)
            {
              return SetupConnection(track, focusClipIndex);
            }
          }
        }
      }

      return false;
    }

    private bool SetupConnection(ITrack track, MTime position)
    {
      uint clipStart;
      uint clipEnd;

      // The same time is passed as both bounds, and only the returned start index is used. An
      // index at or past the clip count means no clip lies at that time.
      track.GetRange(position, position, out clipStart, out clipEnd);

      if (clipStart >= track.GetClipCount())
      {
        return false;
      }

      return SetupConnection(track, clipStart);
    }

    private bool SetupConnection(ITrack track, uint clipIndex)
    {
      // An out-of-range index returns false without touching the range or the clip type.
      if (clipIndex >= track.GetClipCount())
      {
        return false;
      }

      ConnectionStart = track.GetRecIn(clipIndex);
      // The end is rec-in plus duration; for example, a rec-in of 100 and a duration of 40 give a
      // range of 100 to 140.
      ConnectionEnd = ConnectionStart + track.GetDuration(clipIndex);
      ConnectedClipType = SequenceHelper.GetClipType(track, clipIndex);

      return true;
    }

    private void OnTimelineModelFocusChanged(uint focusTrackIndex, uint focusClipIndex)
    {
      // Timeline focus on any other track is ignored.
      if (_storylineModel.TrackIndex == focusTrackIndex)
      {
        // As in RefreshConnection, the connection drops and the sender is set before reconnecting.
        // The view therefore sees "Timeline" and can pick the pin registered under that id. The
        // IsConnected setter still refuses to connect while connection is not allowed.
        IsConnected = false;

        ConnectionSenderId = "Timeline";

        IsConnected = SetupConnection(_timelineModel.Sequence.GetTrack(focusTrackIndex), focusClipIndex);
      }
    }

    private void OnStorylineModelFocusChanged( uint focusClipIndex )
    {
      // Always disconnects, and the sender is set even when no clip is focused.
      IsConnected = false;

      ConnectionSenderId = "Storyline";

      // When no clip is focused, or the clip index is out of range, the connection stays off.
      if( focusClipIndex != uint.MaxValue )
      {
        IsConnected = SetupConnection( _storylineModel.Sequence.GetTrack( _storylineModel.TrackIndex ), focusClipIndex );
      }
    }

    #endregion

    #region Model methods

    public override bool Shutdown()
    {
      _timelineModel.FocusChanged -= OnTimelineModelFocusChanged;
      _timelineModel.DocumentChanged -= OnPinnedModelDocumentChanged;

      _storylineModel.FocusChanged -= OnStorylineModelFocusChanged;
      _storylineModel.DocumentChanged -= OnPinnedModelDocumentChanged;
      _storylineModel.PropertyChanged -= OnStorylineModelPropertyChanged;

      _timelineModel = null;
      _storylineModel = null;

      base.Shutdown();

      MemDebug.ShouldCollect(this, GetType().Name, "Model");

      return true;
    }

    #endregion
  }
}
