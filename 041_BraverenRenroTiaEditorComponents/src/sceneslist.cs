/*
 * Holds a clip's scene boundaries as observable rows for the editor and turns row actions into
 * events for whatever owns the scene data. UpdateScenes merges a fresh boundary list into the rows
 * by inserting, updating or removing ScenesListItem objects. After each change UpdateSceneImpl
 * derives a row's end time from the next row's start. Hiding a scene, moving a start time or
 * deleting selected rows is not applied here but raised as NewIsHidden, NewStartTime or
 * DeleteScenes. A hide queues a seek that the next UpdateScenes performs. ConvertPosition maps
 * between clip time and the time left once hidden scenes are cut out, and seek positions reach
 * SeekCommand as strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.ComponentModel;			// INotifyPropertyChanged
using System.Windows.Input;

using Braveren.TaltaNia;			// MTime, SceneBoundary

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
	/// <summary>
	/// One row per scene boundary. It wraps a SceneBoundary together with the row index and an end
	/// time set by ScenesList, and raises PropertyChanged for each derived property that a change
	/// affects.
	/// </summary>
	public class ScenesListItem : INotifyPropertyChanged
{
  private Braveren.TaltaNia.SceneBoundary _sInfo;
  private double _EndTime;
  private bool _IsSceneSelected;
  /// <summary>
  /// Stays -1 until the constructor sets it; ScenesList keeps it equal to the row's position.
  /// </summary>
  private int _iIdx = -1;

  public ScenesListItem
  (
    int iIdx,
    Braveren.TaltaNia.SceneBoundary sInfo
  )
  {
    _iIdx = iIdx;
    _sInfo = sInfo;
  }

  public bool Update( int iIdx, Braveren.TaltaNia.SceneBoundary sInfo)
  {
    // Computed before any setter runs, because the setters overwrite the values being compared.
    // True tells ScenesList that end times must be recomputed.
    bool bRV = _iIdx != iIdx || IsHidden != sInfo.IsHidden || IsRehide != sInfo.bRehide || StartTime != sInfo.SceneStart.Seconds;
    _iIdx = iIdx;
    StartTime = sInfo.SceneStart.Seconds;
    IsHidden = sInfo.IsHidden;
    IsRehide = sInfo.bRehide;
    return bRV;
  }

  public double ThumbnailTime
  {
    get
    {
      // An infinite start is shown as a thumbnail taken at 0.
      if (!_sInfo.SceneStart.IsInfinity)
      {
        return _sInfo.SceneStart.Seconds;
      }
      return 0;
    }
  }

  public double StartTime
  {
    get
    {
      return _sInfo.SceneStart.Seconds;
    }
    set
    {
      if (_sInfo.SceneStart.Seconds != value)
      {
        // A new start also changes ThumbnailTime and Duration, hence the three notifications.
        _sInfo.SceneStart = new MTime(value);
        OnPropertyChanged("StartTime");
        OnPropertyChanged("ThumbnailTime");
        OnPropertyChanged("Duration");
      }
    }
  }

  /// <summary>
  /// Written by ScenesList.UpdateSceneImpl from the next row's start.
  /// </summary>
  public double EndTime
  {
    get
    {
      return _EndTime;
    }
    set
    {
      if (_EndTime != value)
      {
        _EndTime = value;
        OnPropertyChanged("EndTime");
        OnPropertyChanged("Duration");
      }
    }
  }

  /// <summary>
  /// For example, start 12 and end 20 give 8. A last row whose end was set to its own start reports
  /// 0.
  /// </summary>
  public double Duration
  {
    get
    {
      if (!OrigStartTime.IsInfinity)
      {
        return _EndTime - StartTime;
      }
      return 0;
    }
  }

  public int Idx
  {
    get { return _iIdx; }
    set { _iIdx = value; }
  }

  /// <summary>
  /// Exposes the raw MTime, infinity included, which UpdateScenes and ConvertPosition compare
  /// against.
  /// </summary>
  public MTime OrigStartTime
  {
    get { return _sInfo.SceneStart; }
  }

  public bool IsRehide
  {
    get { return _sInfo.bRehide; }
    set
    {
      if (_sInfo.bRehide != value)
      {
        _sInfo.bRehide = value;
        OnPropertyChanged("IsRehide");
      }
    }
  }

  public bool IsHidden
  {
    get { return _sInfo.IsHidden; }
    set
    {
      if (_sInfo.IsHidden != value)
      {
        _sInfo.IsHidden = value;
        OnPropertyChanged("IsHidden");
      }
    }
  }

  /// <summary>
  /// Indicates wether the item is selected for batch operations.
  /// E.g. deleting.
  /// </summary>
  public bool IsSceneSelected
  {
    get { return _IsSceneSelected; }
    set
    {
      if (_IsSceneSelected != value)
      {
        _IsSceneSelected = value;
        OnPropertyChanged("IsSceneSelected");
      }
    }
  }

  public event PropertyChangedEventHandler PropertyChanged;
  protected virtual void OnPropertyChanged(string propertyName)
  {
    if (PropertyChanged != null)
    {
      PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }
  }

  public event SetNewIsHiddenEventArgsEventHandler NewIsHidden;
  /// <summary>
  /// Informs the EventHandler that the value for IsHidden has changed.
  /// </summary>
  /// <param name="bNewIsHidden"></param>
  public void SetNewIsHidden(bool bNewIsHidden)
  {
    if (NewIsHidden != null)
    {
      // Sends _iIdx, which Update and RemoveSceneAt keep in step with the item's position in
      // ScenesList.
      NewIsHidden(this, new SetNewIsHiddenEventArgs(_iIdx, bNewIsHidden));
    }
  }
}


public class ScenesList : System.Collections.ObjectModel.ObservableCollection<ScenesListItem>
{
  private MTime _StartPos = 0;
  private MTime _EndPos = 0;
  /// <summary>
  /// Set by a hide request so that the next UpdateScenes seeks to dAdjustPosition, the hidden
  /// scene's start.
  /// </summary>
  private bool bAdjustPosition = false;
  private double dAdjustPosition;
  private bool _IsHidingScenes;
  public event EventHandler ScenesUpdated;
  private MTime _SeekOffset = new MTime(0);
  /// <summary>
  /// Total length of hidden scenes, rebuilt by UpdateScenes and reset by ClearScenes.
  /// </summary>
  private MTime _HiddenTime = new MTime(0);
  int idxSelectedScene = -1;

  public ScenesList()
  {
  }

  public MTime StartPos
  {
    get
    {
      return _StartPos;
    }
    set
    {
      if (value != _StartPos)
      {
        _StartPos = value;
        if (Count > 0)
        {
          // A new range only refreshes end times around the first row and raises ScenesUpdated.
          // Rows are not filtered by it.
          UpdateSceneImpl(0);
        }
      }
    }
  }

  public MTime EndPos
  {
    get
    {
      return _EndPos;
    }
    set
    {
      if (value != _EndPos)
      {
        _EndPos = value;
        if (Count > 0)
        {
          UpdateSceneImpl(Count - 1);
        }
      }
    }
  }

  /// <summary>
  /// The previous row ends where this row starts, and this row ends where the next one starts, or
  /// at its own start when it is last. For example, with starts 0, 5 and 9, iIdx 1 sets row 0 to
  /// end at 5 and row 1 to end at 9.
  /// </summary>
  void UpdateSceneImpl(int iIdx)
  {
    if (iIdx > 0)
    {
      this[iIdx - 1].EndTime = this[iIdx].StartTime;
    }
    if (iIdx < Count - 1)
    {
      this[iIdx].EndTime = this[iIdx + 1].StartTime;
    }
    else
    {
      this[iIdx].EndTime = this[iIdx].StartTime;
    }
    if (ScenesUpdated != null)
    {
      ScenesUpdated(this, new EventArgs());
    }
  }

  private void InsertSceneAt(int iIdx, SceneBoundary sInfo)
  {
    // iIdx equal to Count appends; any index outside 0..Count is ignored.
    if (iIdx < 0 || iIdx > Count)
    {
      return;
    }
    ScenesListItem s = new ScenesListItem(iIdx, sInfo);
    Insert(iIdx, s);
    // The row's hide requests reach ScenesListItem_NewIsHidden until RemoveSceneAt or ClearScenes
    // detaches them.
    SubscribeEvents(s);
    UpdateSceneImpl(iIdx);
  }

  /// <summary>
  /// Offset from start of Clip to the _StartPos.
  /// </summary>
  public MTime SeekOffset
  {
    get { return _SeekOffset; }
    set { _SeekOffset = value; }
  }

  /// <summary>
  /// Seek command to set the playing position in the Player.
  /// </summary>
  public ICommand SeekCommand { get; set; }

  public event SetNewStartTimeEventArgsEventHandler NewStartTime;
  public event SetNewIsHiddenEventArgsEventHandler NewIsHidden;
  public event SetNewSelectedSceneEventArgsEventHandler NewSelectedScene;
  public event SetDeleteEventArgsEventHandler DeleteScenes;

  /// <summary>
  /// Informs about a new start time of a scene and seeks the player to it.
  /// </summary>
  /// <param name="iIdx"></param>
  /// <param name="_NewStartTime"></param>
  /// <param name="bCommit"></param>
  public void SetNewStartTime(int iIdx, MTime _NewStartTime, bool bCommit)
  {
    if (NewStartTime != null)
    {
      NewStartTime(this, new SetNewStartTimeEventArgs(iIdx, _NewStartTime.Seconds, bCommit));
    }

    if (SeekCommand != null)
    {
      // Shifts the position by SeekOffset, then subtracts the hidden time before that point.
      double dPosInClip = ConvertPosition(_NewStartTime + SeekOffset, true).Seconds;

      // convert the parameter to string
      string strValue;
      // ToString formats the number with the current culture.
      strValue = dPosInClip.ToString();
      SeekCommand.Execute(strValue);
    }
  }

  void ScenesListItem_NewIsHidden(object sender, SetNewIsHiddenEventArgs e)
  {
    if (NewIsHidden != null)
    {
      // e.iSceneIdx must be a valid row index. A seek is queued only when a listener exists.
      dAdjustPosition = this[e.iSceneIdx].StartTime;
      bAdjustPosition = true;
      NewIsHidden(sender, e);
    }
  }

  public void SetNewHiddenScene(int _iIdx, bool bHidden)
  {
    if (NewIsHidden != null)
    {
      NewIsHidden(this, new SetNewIsHiddenEventArgs(_iIdx, bHidden));
    }
  }

  public void SetNewSelectedScene(int _iIdx)
  {
    if (NewSelectedScene != null)
    {
      NewSelectedScene(this, new SetNewSelectedSceneEventArgs(_iIdx));
    }
  }

  public void RemoveSceneAt(int iIdx)
  {
    if (iIdx < 0 || iIdx >= Count)
    {
      return;
    }

    // Detached while the row is still at iIdx, so the removed row's hide requests no longer reach
    // this list.
    UnSubscribeEvents(this[iIdx]);
    RemoveAt(iIdx);
    // The items after it move up one place, and their indices with them.
    for (int i = iIdx; i < Count; ++i)
    {
      this[i].Idx = i;
    }

    // Recomputes around the row that moved into iIdx, which also fixes the previous row's end. If
    // the last row was removed, the new last row ends at its own start.
    if (iIdx < Count)
    {
      UpdateSceneImpl(iIdx);
    }
    else if (Count > 0)
    {
      UpdateSceneImpl(Count - 1);
    }
  }


  public void SetSceneAt(int iIdx, SceneBoundary sInfo)
  {
    // Negative indices are ignored. An index past Count is passed on, but InsertSceneAt accepts
    // only Count itself.
    if (iIdx >= 0)
    {
      if (iIdx < Count)
      {
        UpdateSceneInfo(iIdx, sInfo);
      }
      else
      {
        InsertSceneAt(iIdx, sInfo);
      }
    }
  }

  public void UpdateSceneInfo(int iIdx, SceneBoundary sInfo)
  {
    if (iIdx >= 0 && iIdx < Count)
    {
      // End times are recomputed only when Update reports a changed index, hidden state, rehide
      // flag or start.
      if (this[iIdx].Update(iIdx, sInfo))
      {
        UpdateSceneImpl(iIdx);
      }
    }
  }

  public void RemoveScene(ScenesListItem sli)
  {
    int iIdx = this.IndexOf(sli);
    if (iIdx < 0)
    {
      return;
    }
    RemoveSceneAt(iIdx);
  }
  
  void SubscribeEvents(ScenesListItem s)
  {
    s.NewIsHidden += new SetNewIsHiddenEventArgsEventHandler(ScenesListItem_NewIsHidden);
  }
  void UnSubscribeEvents(ScenesListItem s)
  {
    s.NewIsHidden -= new SetNewIsHiddenEventArgsEventHandler(ScenesListItem_NewIsHidden);
  }
  public MTime GetHiddenTime()
  {
    return _HiddenTime;
  }

  /// <summary>
  /// i walks scenes and j walks the rows. They stay equal because j grows once per scene. A scene
  /// is inserted instead of written over row j when the list is shorter than scenes and row j's
  /// original start equals the following scene's start. For example, rows 0 and 25 with scenes 0,
  /// 10 and 25: i=0 updates row 0, i=1 finds row 1 at 25 matching scenes[2] and inserts 10 at 1,
  /// and i=2 updates the shifted row, setting its index to 2.
  /// </summary>
  public void UpdateScenes(IList<SceneBoundary> scenes)
  {
    _HiddenTime = new MTime(0);
    MTime PrevStart = new MTime(0);
    bool PrevIsHidden = false;
    for (int i = 0, j = 0; i < scenes.Count; ++i)
    {
      // A hidden scene counts from its start to the next scene's start, so a hidden last scene
      // adds nothing. Starts 0, 10 and 25 with the middle scene hidden give 15.
      if (PrevIsHidden)
      {
        _HiddenTime += scenes[i].SceneStart - PrevStart;
      }

      PrevStart = scenes[i].SceneStart;
      PrevIsHidden = scenes[i].IsHidden;

      if (Count < scenes.Count && j < Count && 
        i < scenes.Count - 1 &&
        this[j].OrigStartTime == scenes[i + 1].SceneStart)
      {
        InsertSceneAt(j, scenes[i]);
      }
      else
      {
        SetSceneAt(j, scenes[i]);
      }
      j += 1;
    }
    // Rows beyond the incoming count are dropped from the end.
    while (scenes.Count < Count)
    {
      RemoveSceneAt(Count - 1);
    }
    // Runs after the rows carry the new hidden states, so ConvertPosition already cuts the newly
    // hidden scene. Here SeekOffset is added after converting.
    if (bAdjustPosition)
    {
      double dPosInClip = (ConvertPosition(dAdjustPosition, true) + SeekOffset).Seconds;
      if (SeekCommand != null)
      {
        // convert the parameter to string
        string strValue;
        strValue = dPosInClip.ToString();
        SeekCommand.Execute( strValue );
      }
      bAdjustPosition = false;
    }
    if (ScenesUpdated != null)
    {
      ScenesUpdated(this, new EventArgs());
    }
  }

  /// <summary>
  /// Carries SelectedScene and IsHidingScenes changes apart from the collection's own
  /// notifications.
  /// </summary>
  public event PropertyChangedEventHandler PropertyChanged2;
  protected virtual void OnPropertyChanged2(string propertyName)
  {
    if (PropertyChanged2 != null)
    {
      PropertyChanged2(this, new PropertyChangedEventArgs(propertyName));
    }
  }

  public int SelectedScene
  {
    get { return idxSelectedScene; }
    set
    {
      if (idxSelectedScene != value)
      {
        idxSelectedScene = value;
        OnPropertyChanged2("SelectedScene");
      }
    }
  }

  public bool IsHidingScenes
  {
    get { return _IsHidingScenes; }
    set
    {
      if (value != _IsHidingScenes)
      {
        _IsHidingScenes = value;
        OnPropertyChanged2("IsHidingScenes");
      }
    }
  }
  
  /// <summary>
  /// Resets the list for the new subclip
  /// </summary>
  public void ClearScenes()
  {
    // Clear does not go through RemoveSceneAt, so each row's handler is detached here. No
    // ScenesUpdated is raised.
    foreach (ScenesListItem i in this)
    {
      UnSubscribeEvents(i);
    }
    Clear();
    _HiddenTime = new MTime(0);
  }

  /// <summary>
  /// Walks the rows in order, skips infinite starts, and sums into mCrop each hidden span before
  /// the stopping row; spans count only while IsHidingScenes is set. With bSub true, mPos is clip
  /// time and the result drops that hidden time. With false, mPos is trimmed time, tested as mPos +
  /// mCrop, and the spans are added back. For example, with starts 0, 10 and 25 and the middle
  /// hidden, 30 maps to 15 and 15 maps back to 30.
  /// </summary>
  public MTime ConvertPosition(MTime mPos, bool bSub)
  {
    MTime mCrop = 0;
    bool bIsHidden = false;
    MTime mPrevTime = 0;
    foreach (ScenesListItem i in this)
    {
      if (!i.OrigStartTime.IsInfinity)
      {
        if (bIsHidden)
        {
          // A span is added when the row after it is reached, before the break test, so it counts
          // even when that row ends the walk.
          mCrop += i.OrigStartTime - mPrevTime;
        }

        if (bSub)
        {
          if (i.OrigStartTime >= mPos)
          {
            break;
          }
        }
        else
        {
          if (i.OrigStartTime >= mPos + mCrop)
          {
            break;
          }
        }
        mPrevTime = i.OrigStartTime;
        bIsHidden = i.IsHidden && IsHidingScenes;
      }
    }
    return mPos + ((bSub) ? -1 : 1)*mCrop;
  }

  /// <summary>
  /// Rows stay in the list here. No event is raised for an empty list or when nothing is selected.
  /// </summary>
  public void DeleteSelectedScenes()
  {

    System.Collections.ArrayList iList = new System.Collections.ArrayList();

    if (Count == 0)
    {
      return;
    }

    foreach (ScenesListItem i in this)
    {
      if (i.IsSceneSelected)
      {
        // Boxed as uint because ToArray(typeof(uint)) needs every element to be of that type; the
        // array reaches listeners in ascending order.
        iList.Add((uint)i.Idx);
      }
    }

    if (0 < iList.Count)
    {
      iList.Sort();
      uint[] scenesToDelete;
      scenesToDelete = (uint[])iList.ToArray(typeof(uint));

      if (DeleteScenes != null)
      {
        DeleteScenes(this, new SetDeleteEventArgs(scenesToDelete));
      }
    }
  }
}

}
