/*
 * Connects a timeline media editor model to a document and sequence, and handles its editing
 * commands: effect library filtering and hover, clip waveform and speed data, effect stack
 * reordering, keyframe navigation and deselection, zoom and overlap notifications, and markers.
 * The owner first calls OnlySetDocumentAndSequence to swap the document subscription and resolve
 * the sequence, then RefreshAfterSetDocumentAndSequence to clear per-clip caches and rebuild the
 * editor and marker list. Initialize hooks the parent movie model's transport and the per-frame
 * render event. Marker positions are mapped into source time the same way in SetPosition and
 * Marker_Add: Position minus RecIn plus _markIn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Input;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;


using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;

using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using ICommand = System.Windows.Input.ICommand;


namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
  public partial class TimelineMediaEditorModel : EditorModel, IMediaEditorKeyframeContentModel, IMediaEditorKeyframeMunipulatorContorl, IMediaEditorKeyframeGroupContentModel
  {
    #region Storage

    #region Create / Dispose

    /// <summary>
    /// Called by owner when document and sequence are setup.
    /// </summary>
    /// <remarks>
    /// Scenario for use...
    ///   SetDocumentAndModel(null, null);
    ///   uses SetDocumentAndModel 
    ///   SetDocumentAndModel(NewDoc, NewSeq); // View will redraw after all Models are ready.
    /// </remarks>
    /// <param name="document"></param>
    /// <param name="sequence">If null then Sequence Model needs to be created</param>
    public void OnlySetDocumentAndSequence(IDocument document, ISequence sequence)
    {
      // The document is looked up again by id, so the model holds the instance the document
      // manager owns rather than the reference it was handed.
      var docMgr = PublicInterface.Get<IDocumentManager>();

      // Unhook the previous document before replacing it, so it stops calling OnDocumentChanged
      // and a repeated set does not add a second handler.
      if (_doc != null)
      {
        _doc.Changed -= OnDocumentChanged;
      }

      // A null document clears the model's document, which in turn forces the sequence to null
      // below.
      _doc = (document == null) ? null : docMgr.GetDocument(document.DocumentId);

      if (sequence != null)
      {
        // The sequence is looked up inside the resolved document by its ObjectId, so a sequence
        // passed without a document still gives a null _seq.
        _seq = (_doc == null) ? null : _doc.GetObject(sequence.ObjectId).As<ISequence>();
      }
      else
      {
        _seq = null;
      }

      if (_doc != null)
      {
        _doc.Changed += OnDocumentChanged;
      }

      // Clip selection is only refreshed when the editor is active and a sequence was actually
      // resolved.
      if (IsActive && _seq != null)
      {
        UpdateCurSelectClip();
      }
    }

    /// <summary>
    /// Second half of the set-up pair: it runs after OnlySetDocumentAndSequence and rebuilds what
    /// depends on the new sequence.
    /// </summary>
    public void RefreshAfterSetDocumentAndSequence()
    {
      // These per-clip edit state caches belong to the previous sequence, so they are emptied
      // before anything is rebuilt.
      _clipEditStateDictonary.Clear();
      _clipEditColorDictionary.Clear();
      _clipEditCorrectionsDictionary.Clear();

      if (InitVectorColorEvent != null)
      {
        InitVectorColorEvent();
      }

      if (IsActive && _seq != null)
      {
        // The out value from RefreshCurSelectClip is not used by this method.
        bool bSetVisibilityManually = false;

        RefreshCurSelectClip(out bSetVisibilityManually);

        RefreshEditor(false);
      }

      // Marker_Update does its own feature, validity and active checks, so it is safe to call even
      // when the block above was skipped.
      Marker_Update();

      OnPropertyChanged("VideoFormat");
      // The split-screen flag is derived from _seq and pushed to all four effect editors; _seq may
      // still be null at this point.
      EffectEditor.IsEditSplitScreenProject = SequenceHelper.IsEditSplitScreenProject(_seq);
      PropertyEffectEditor.IsEditSplitScreenProject = SequenceHelper.IsEditSplitScreenProject(_seq);
      CorrectionEffectEditor.IsEditSplitScreenProject = SequenceHelper.IsEditSplitScreenProject(_seq);
      ColorEffectEditor.IsEditSplitScreenProject = SequenceHelper.IsEditSplitScreenProject(_seq);
    }

    /// <summary>
    /// Takes the transport from the preview model of the parent movie editor, so this model must
    /// sit under a parent that implements IMovieEditorModel.
    /// </summary>
    public override void Initialize(MVCInfo info)
    {
      base.Initialize(info);

      // The effects helper is given the same command sequence so its edits join the model's undo
      // chain.
      _effects._CommandSequence = CommandSequence;

      var movieModel = FindParentModel(typeof(IMovieEditorModel)) as IMovieEditorModel;
      var previewModel = movieModel.TimelinePreviewModel;

      M_Transport = previewModel.M_Transport;

      if (M_Transport != null)
      {
        // Transport property changes are observed so the editor can follow the playhead.
        M_Transport.PropertyChanged += TransportChanged;
      }

      // CompositionTarget.Rendering is a static WPF event that fires once per rendered frame.
      System.Windows.Media.CompositionTarget.Rendering += CompositionTarget_Rendering;
    }
    #endregion

    #region CommandSequence

    /// <summary>
    /// Setting the command sequence also pushes it to the path editor and the effects helper, so
    /// all three record their commands into one sequence.
    /// </summary>
    public override ICommandSequence CommandSequence
    {
      get
      {
        return base.CommandSequence;
      }

      set
      {
        base.CommandSequence = value;
        _pathEditorModel.CommandSequence = CommandSequence;
        _effects._CommandSequence = CommandSequence;
      }
    }
    #endregion

    #region Commands
    #region EffectLibrary
    /// <summary>
    /// Called when the pointer leaves the effect library: it stops the hover timer and clears the
    /// description shown for the hovered item.
    /// </summary>
    public void OnEffectLibMouseLeave()
    {
      if (_hoverTimer != null)
      {
        _hoverTimer.Stop();
      }
      ResetEffectDescription();

      // If we're in the middle of simulating an effect on the canvas and we're no longer hovering
      // over the effect item, cancel the simulation.
      if (_SimulatingAddEffect)
      {
        CommandSequence.CancelSimulation();
        _SimulatingAddEffect = false;
      }

    }
    #endregion
    #region Audio

    /// <summary>
    /// Refresh the clip's waveform when the audio for the clip has been modified.
    /// </summary>
    public void RefreshWaveform()
    {
      // Get the clip's speed. We are interested in variable speed and time freeze.
      SpeedMode speedMode = _track.GetSpeedMode(_clipIndex);
      // Only Stretch and Keyframe speed modes count as variable speed; any other mode keeps the
      // defaults set below.
      bool isVariableSpeed = (speedMode == SpeedMode.Stretch ||
                               speedMode == SpeedMode.Keyframe);

      // Initialize SpeedData.
      bool shouldOverrideDuration = false;
      // Defaults describe a clip at constant normal speed: speed 1.0, no speed keyframes and
      // anchor 0.
      double speed = 1.0;
      List<SpeedKeyframe> keyframes = new List<SpeedKeyframe>();
      double anchor = 0.0;

      // For variable speed, override the duration when clip speed is not 100%.
      if (isVariableSpeed)
      {
        var speedObject = _track.GetClipSpeed(_clipIndex);
        anchor = speedObject.Anchor;
        speed = _track.GetSpeedValue(_clipIndex);
        // Stretch uses a single speed value and keeps the clip duration; Keyframe mode overrides
        // the duration and copies every speed keyframe.
        if (speedMode == SpeedMode.Stretch)
        {
          shouldOverrideDuration = false;
        }
        else if (speedMode == SpeedMode.Keyframe)
        {
          shouldOverrideDuration = true;

          foreach (var keyframe in speedObject.Keyframes)
          {
            // Each keyframe keeps its timeline position and speed value.
            SpeedKeyframe k = new SpeedKeyframe(keyframe.TLPos, keyframe.Speed);
            keyframes.Add(k);
          }
        }
      }

      MTime leftSpeed, rightSpeed;
      // Only the left freeze section is kept, as LeftLackofTime.
      GetFreezeSections(out leftSpeed, out rightSpeed);
      LeftLackofTime = (double)leftSpeed;

      SpeedData = new SpeedDataCollection(isVariableSpeed, shouldOverrideDuration, speed, keyframes, _track.GetClipIn(_clipIndex), anchor);

      TimeFreezeItem[] TimeFreeze = SequenceHelper.GetTimeFreeze(_track, _clipIndex);
      List<Point> tempFreezeData = new List<Point>();
      for (int ix2 = 0; ix2 < TimeFreeze.Length; ix2++)
      {
        // Each freeze becomes a Point with X as its start and Y as its duration; a freeze starting
        // at 2.0 lasting 1.5 gives Point(2.0, 1.5).
        Point p = new Point(TimeFreeze[ix2].Start, TimeFreeze[ix2].Duration);
        tempFreezeData.Add(p);
      }
      TimeFreezeData = new TimeFreezeCollection(tempFreezeData);

      // Refresh the waveform image.
      IBaseClip myClip = this._track.GetClip(_clipIndex);
      // The waveform is rebuilt only for a clip that exists and exposes ICategories.
      if (myClip != null)
      {
        ICategories categories = myClip.As<ICategories>();

        if (categories != null)
        {

          // Refresh the waveform image.
          IMediaExtern mediaExtern = myClip.As<IMediaExtern>();
          // The explicit cast requires the clip's source to implement IWavform.
          GetWaveData((IWavform)myClip.As<ISource>());
        }
      }

    }
    #endregion
    #region MoveEffect

    /// <summary>
    /// Reorders an effect in the stack. Both indices must lie in [0, Count), so with 3 entries a
    /// move from 0 to 2 proceeds and any index of 3 is ignored. Each display index is resolved to
    /// its operator id, index and categories before the move, and an index that cannot be resolved
    /// also cancels it.
    /// </summary>
    public void MoveFxStackEffect(TimelineFxCollection fx_col, int iOldIdx, int iNewIdx)
    {
      if (fx_col != null && iOldIdx >= 0 && iOldIdx < fx_col.Count && iNewIdx >= 0 && iNewIdx < fx_col.Count)
      {
        OperatorId cid;
        int iIdx;
        EffectUsage usage;
        SourceCategories cats;

        if (fx_col.GetEffectIDIdx(iOldIdx, out cid, out iIdx, out usage, out cats))
        {
          OperatorId pdata;
          int iEffectIndex;
          EffectUsage eff_usage;
          SourceCategories pdata_cats;
          if (fx_col.GetEffectIDIdx(iNewIdx, out pdata, out iEffectIndex, out eff_usage, out pdata_cats))
          {
            if (fx_col == _fxEffect) // Only this collection supports Move.
            {
              _effects.Move_Effect(cid, iIdx,cats, pdata, iEffectIndex,pdata_cats);
            }
          }
        }
      }
    }
    #endregion
    #region Keyframe

    /// <summary>
    /// Next keyframe depends on what is being edited: Pan and Zoom uses its own stepper (false
    /// means forward), Time Remapping steps speed keyframes, and anything else goes to the current
    /// effect model if it holds an effect.
    /// </summary>
    public void NextKeyframe()
    {
      if (CurEditID == null)
      {
        return;
      }

      if (this._curEditEffect == CurEditEffectType.PanAndZoom)
      {
        KeyFrame_Previous_Next_PanAndZoom(false);
        return;
      }
      else if (this._curEditEffect == CurEditEffectType.TimeRemapping)
      {
        this.ExcuteNextSpeedKeyframe(null);
        return;
      }

      if (this.CurrentEffectModel.TheEffect == null)
      {
        return;
      }

      this.CurrentEffectModel.NextKeyframe();
    }

    /// <summary>
    /// Mirror of NextKeyframe; the Pan and Zoom stepper gets true to move backward.
    /// </summary>
    public void PreviousKeyframe()
    {
      if (CurEditID == null)
      {
        return;
      }

      if (this._curEditEffect == CurEditEffectType.PanAndZoom)
      {
        KeyFrame_Previous_Next_PanAndZoom(true);
        return;
      }
      else if (this._curEditEffect == CurEditEffectType.TimeRemapping)
      {
        this.ExcutePreSpeedKeyframe(null);
        return;
      }

      if (this.CurrentEffectModel.TheEffect == null)
      {
        return;
      }

      this.CurrentEffectModel.PreviousKeyframe();
    }
    #endregion
    #region Zoom

    /// <summary>
    /// Zoom keeps no state here; the property change is a signal for the view, sent only while a
    /// clip edit id is set.
    /// </summary>
    public void ZoomIn()
    {
      if (CurEditID == null)
      {
        return;
      }

      OnPropertyChanged("NeedZoomIn");
    }

    public void ZoomOut()
    {
      if (CurEditID == null)
      {
        return;
      }

      OnPropertyChanged("NeedZoomOut");
    }
    #endregion
    #region IsOverlap

    /// <summary>
    /// Lets other code ask bindings to read IsOverlap again.
    /// </summary>
    public void NotifyIsOverlapChanged()
    {
      OnPropertyChanged("IsOverlap");
    }
    #endregion
    #region SelectCategory

    public ICommand SelectCategoryCommand
    {
      get { return _SelectCategoryCommand; }
    }

    /// <summary>
    /// The parameter is the name of the subcategory to toggle; a parameter that is not a string
    /// passes null. The filter then follows whatever subcategory is selected after the toggle.
    /// </summary>
    public virtual void SelectCategoryCommandExecute(object Parameter)
    {
      if (Categories == null)
      {
        return;
      }

      Categories.ToggleSubCategory(Parameter as string);

      SetFXLibraryFilter(Categories.SelectedSubCategory);
      _CurrentCategory = Parameter as string;
      ResetEffectDescription();
    }
    #endregion

    #region ColorGrayderSeek

    public ICommand ColorGradingSeekCommand
    {
      get;
      set;
    }
    #endregion

    #region ColorGradingPlay

    public ICommand ColorGradingPlayCommand
    {
      get;
      set;
    }
    #endregion
    #endregion

    #region Markers

    public virtual IMarkerList Markers
    {
      get
      {
        return _markers;
      }
    }

    public ICommand ToggleMarkerCommand
    {
      get { return _toggleMarkerCommand; }
    }
    private void ExecuteToggleMarker(object parameter)
    {
      ToggleMarkers();
    }

    public ICommand ToggleMarkerPanelCommand
    {
      get { return _toggleMarkerPanelCommand; }
    }
    private void ExecuteToggleMarkerPanel(object parameter)
    {
      // The marker panel only opens or closes while the marker panel feature is enabled.
      if (IsFeatureEnabled[PixieFeatureenum.PxlMarkerPanel.ToString()])
      {
        _markers.Properties.IsListPanelActivated = !_markers.Properties.IsListPanelActivated;
      }
    }

    public ICommand PrevMarkerCommand
    {
      get { return _prevMarkerCommand; }
    }
    private void ExecutePrevMarker(object parameter)
    {
      _markers.GoToPrevious();
    }

    public ICommand NextMarkerCommand
    {
      get { return _nextMarkerCommand; }
    }
    private void ExecuteNextMarker(object parameter)
    {
      _markers.GoToNext();
    }

    // Toggles the marker.
    // Does not add marker if marker already exists and user might be trying to delete.
    private void ToggleMarkers()
    {
      if (_markers.Properties.IsMarkerUnderPlayhead)
      {
        Marker_Delete();

      }
      else
      {
        Marker_Add();
      }
    }

    /// <summary>
    /// Rebuilds the marker list from a snapshot of the current source. It needs the feature flag, a
    /// valid document and sequence, a source and an active editor; the frame rate is set first so
    /// the list converts times with it.
    /// </summary>
    public void Marker_Update()
    {
      if (!IsFeatureEnabled[PixieFeatureenum.PxlMarkerPanel.ToString()])
      {
        return;
      }

      if (_doc == null || !_doc.IsValid || _seq == null || !_seq.Valid  || _source == null || !IsActive)
      {
        return;
      }

      _markers.FrameRate = FrameRate;

      IObjectSnapshot os = _source.As<IObjectSnapshot>();
      MarkersCommandsHandler.UpdateList(os, _markers);
    }

    private void Marker_Add()
    {
      if (!IsFeatureEnabled[PixieFeatureenum.PxlMarkerPanel.ToString()])
      {
        return;
      }

      var strMarker = StringTranslator.GetString("MECNS.MarkerTitle");

      // The counter is post-incremented, so with NextInsertMarkerIdx at 3 the title ends in 3 and
      // the counter becomes 4, even if the add then does nothing.
      strMarker = strMarker + (_markers.NextInsertMarkerIdx++).ToString();

      // Position is timeline time; subtracting RecIn makes it clip-relative and adding _markIn
      // moves it into source time. With Position 12, RecIn 10 and _markIn 5 the marker lands at 7,
      // with zero duration and the currently chosen color.
      MarkersCommandsHandler.AddMarker(CommandSequence, _source, strMarker, (MTime)(Position - RecIn + _markIn), new MTime(0.0), _markers.Properties.CurrentMarkerColorIdx);
    }

    private void Marker_Delete()
    {
      if (!IsFeatureEnabled[PixieFeatureenum.PxlMarkerPanel.ToString()])
      {
        return;
      }

      // Deletion goes through the marker list, which finds the marker under the playhead itself.
      _markers.DeleteMarkerUnderPlayhead();
    }

    private void Marker_DeleteMarker(int Index)
    {
      if (!IsFeatureEnabled[PixieFeatureenum.PxlMarkerPanel.ToString()])
      {
        return;
      }

      MarkersCommandsHandler.DeleteMarker(CommandSequence, _source, Index);
    }

    private void Marker_ModifyMarker(int Index, string title, MTime position, MTime duration, string comment, int color, bool bCommit)
    {
      if (!IsFeatureEnabled[PixieFeatureenum.PxlMarkerPanel.ToString()])
      {
        return;
      }

      // Position and duration are snapped to whole frames before the change is sent; bCommit is
      // passed through unchanged.
      MTime newPos = position.Align(VideoFormat.FrameLength);
      MTime newDur = duration.Align(VideoFormat.FrameLength);

      MarkersCommandsHandler.ModifyMarker(CommandSequence, _source, _markers[Index], title, newPos, newDur, comment, color, bCommit);
    }

    #endregion

    #region VisHelperMethods

    /// <summary>
    /// The three notifications are raised only on a real change, because ShowEffectLibrary and
    /// ShowingFxStack are read together with this flag.
    /// </summary>
    public bool ShowingQuickEffects
    {
      get
      {
        return _ShowingQuickEffects;
      }
      set
      {
        if (value != _ShowingQuickEffects)
        {
          _ShowingQuickEffects = value;
          OnPropertyChanged("ShowingQuickEffects");
          OnPropertyChanged("ShowEffectLibrary");
          OnPropertyChanged("ShowingFxStack");
        }
      }
    }

    /// <summary>
    /// A null category clears the search. A filter or transition category builds a search on the
    /// deepest selected subcategory path. A composition category lists compositions newest first.
    /// Applying the same filter pattern again clears it, so repeated selection toggles the filter.
    /// </summary>
    public void SetFXLibraryFilter(EffectCategory effectCategory)
    {
      if (effectCategory == null)
      {
        M_EffectLib.CurrentViewFilter.SearchPattern = null;
      }
      else if (effectCategory.AssetType == AssetDbHelper.GetTypeId("Filter") ||
                effectCategory.AssetType == AssetDbHelper.GetTypeId("Transition"))
      {
        string path = effectCategory.Path;
        EffectCategory search_category = effectCategory;
        // Walk down the chain of selected subcategories so the search uses the most specific path.
        while (search_category != null && search_category.SelectedSubCategory != null && search_category.IsSubCategorySelected)
        {
          search_category = search_category.SelectedSubCategory;
          path = search_category.Path;
        }

        bool bAllowMotionFollow = true;

        // For the motion tracking group, other tracks are scanned for clips of the listed types
        // overlapping this clip's in to out range. If any is found, the flag becomes false and the
        // pattern below keeps the Follow Object effect; otherwise that effect is excluded.
        if (path.CompareTo(StringTranslator.GetString("__AUTO__Motion Tracking")) == 0)
        {
          uint index = _clipIndex;
          uint iTrackIndex = _trackIndex;
          MTime clipInTime = (MTime)_track.GetClipTime(index, (int)TimePropertyType.In);
          MTime clipOutTime = (MTime)_track.GetClipTime(index, (int)TimePropertyType.Out);
          ITrack tempTrack;
          uint iTrackCount = _seq.GetTrackCount();

          for (uint trackIndex = 0; trackIndex < iTrackCount; trackIndex++)
          {
            // The clip's own track is skipped.
            if (trackIndex != iTrackIndex)
            {
              tempTrack = _seq.GetTrack(trackIndex);
              uint clipStartIndex = 0, clipEndIndex = 0;
              if (tempTrack.GetRange(clipInTime, clipOutTime, out clipStartIndex, out clipEndIndex))
              {
                // The loop stops before clipEndIndex, so the end index from GetRange is treated as
                // exclusive.
                for (uint subIndex = clipStartIndex; subIndex < clipEndIndex; subIndex++)
                {
                  IBaseClip clip = tempTrack.GetClip(subIndex);
                  ObjectType clipType = clip.ObjectType;

                  if (clipType == ObjectType.Audio_Clip ||
                    clipType == ObjectType.AV_Clip ||
                    clipType == ObjectType.Span ||
                    clipType == ObjectType.LiveMedia ||
                    clipType == ObjectType.Sequence ||
                    clipType == ObjectType.Encapsulation
                    )
                  {
                    if (bAllowMotionFollow)
                      bAllowMotionFollow = false;
                  }
                }
              }
            }
          }
        }
        string pattern = "";

        if (bAllowMotionFollow)
        {
          // Matches the exact group or any group under "path/", in both cases leaving out items
          // matching the Follow Object name.
          pattern = "\"effectgroup:exact:" + path + "\" AND NOT \"" + StringTranslator.GetString("__AUTO__Follow Object") + "\" OR \"effectgroup:starts:" + path + "/\" AND NOT \"" + StringTranslator.GetString("__AUTO__Follow Object") + "\"";
        }
        else
        {
          pattern = "\"effectgroup:exact:" + path + "\" OR \"effectgroup:starts:" + path + "/\"";
        }



        // The same pattern as the one in force, or an empty path, clears the filter. The recursive
        // call takes the null branch, which does not recurse again.
        if (pattern == M_EffectLib.CurrentViewFilter.SearchPattern || String.IsNullOrEmpty(path))
        {
          SetFXLibraryFilter(null);
          return;
        }
        else
        {
          M_EffectLib.CurrentViewFilter.SearchPattern = pattern;
          M_EffectLib.ItemDisplayOptions = ItemDisplayOptions.OnlyEffects;
          M_EffectLib.SortKey = BrowserSortKey.Name;
          // The type mask is narrowed to filters in effect editor mode or to transitions while
          // editing a transition in or out; otherwise the current mask is kept.
          if (IsEffectEditorMode)
          {
            M_EffectLib.CurrentViewFilter.MediaTypeMask = new AssetTypeSet(new uint[] { AssetDbHelper.GetTypeId("Filter") });
          }
          else
            if (_curEditEffect == CurEditEffectType.TransitionIn || _curEditEffect == CurEditEffectType.TransitionOut)
          {
            M_EffectLib.CurrentViewFilter.MediaTypeMask = new AssetTypeSet(new uint[] { AssetDbHelper.GetTypeId("Transition") });
          }
          M_EffectLib.CurrentViewFilter.RequiredStatusFlags = DbRecordStatusFlags.Available;
        }
      }
      else if (effectCategory.AssetType == AssetDbHelper.GetTypeId(EffectCompositionModel.AssetTypeString))
      {
        // Compositions are shown without a search pattern, sorted by date, with no required status
        // flags.
        M_EffectLib.CurrentViewFilter.SearchPattern = string.Empty;
        M_EffectLib.ItemDisplayOptions = ItemDisplayOptions.OnlyCompositions;
        M_EffectLib.SortKey = BrowserSortKey.Date;
        M_EffectLib.CurrentViewFilter.MediaTypeMask = new AssetTypeSet(new uint[] { AssetDbHelper.GetTypeId(EffectCompositionModel.AssetTypeString) });
        M_EffectLib.CurrentViewFilter.RequiredStatusFlags = DbRecordStatusFlags.None;
      }
      // The view is refreshed at once for any non-null category; the null path only resets the
      // search pattern.
      if (effectCategory != null)
      {
        M_EffectLib.IsUpdateViewEnabled = true;
        M_EffectLib.UpdateDbViewImmediate();
      }


      OnPropertyChanged("ShowEffectLibrary");
    }
    #endregion
    #region CheckKeyframeLock
    /// <summary>
    /// query if current effect has locked keyframes
    /// </summary>
    /// <returns>true if current effect has locked keyframes</returns>
    public bool IsKeyFrameLocked()
    {
      // Only the first entry of the current collection is checked. Edit types with no collection,
      // such as Pan and Zoom or transitions, return false.
      TimelineFxCollection fx_collection = GetCurFxCollection();
      if (fx_collection != null && fx_collection.Count() > 0 && fx_collection[0].IsKeyframeTimeLocked)
      {
        return true;
      }
      return false;
    }
    #endregion

    #region 

    /// <summary>
    /// Walks nested property bags depth first and clears keyframe selection on each property that
    /// has keyframes enabled and at least one keyframe; Notify tells the view to reset its items.
    /// </summary>
    private void UnSelectKeyframeAll(ValuePropertyBag bag)
    {
      if (bag == null)
      {
        return;
      }

      for (int ix = 0; ix < bag.Count; ix++)
      {
        ValuePropertyBag tmpBag = bag[ix] as ValuePropertyBag;

        if (tmpBag != null)
        {
          UnSelectKeyframeAll(tmpBag);
        }

        ExtendedParameterValueProperty epvp = bag[ix] as ExtendedParameterValueProperty;
        if (epvp != null && epvp.KeyframesEnabled && epvp.Keyframes != null && epvp.Keyframes.Count != 0)
        {
          // Inform the model to reset current keyframe selected state and reset current timeline item content.
          epvp.UnSelectAll();
          epvp.Notify("UnSelectAll");
        }
      }
    }

    /// <summary>
    /// Clears keyframe selection for each selected keyframe control, resetting its model, its
    /// button visuals and its paste stage. The root bag found through the first control is then
    /// cleared recursively and the selection rectangle reset. With no controls, pBag stays null and
    /// the recursive clear returns at once.
    /// </summary>
    public void UnSelectAllKeyframeControl()
    {
      ValuePropertyBag pBag = null;

      System.Collections.Generic.IList<TimelineKeyframeControl> controlList = this.SelectKeyframeControl;
      for (int ix = 0; ix < controlList.Count; ix++)
      {
        // Notify the model that all keyframes are not selected.
        ExtendedParameterValueProperty epvp = controlList[ix].DataContext as ExtendedParameterValueProperty;

        if (pBag == null)
        {
          pBag = epvp.GetRootPropertyBag();
        }

        epvp.UnSelectAll();

        // Reset current keyframes content.
        for (int ix2 = 0; ix2 < controlList[ix].timelinePanel.Children.Count; ix2++)
        {
          // Each child of the timeline panel is expected to be a TimelineItem whose content is a
          // TimelineKeyframeButton.
          TimelineItem ti = controlList[ix].timelinePanel.Children[ix2] as TimelineItem;
          TimelineKeyframeButton tkb = ti.Content as TimelineKeyframeButton;
          tkb.IsSelected = false;
        }

        epvp.IsPasteStage = false;
      }

      UnSelectKeyframeAll(pBag);
      SelectKeyframeRect = new Rect();
    }

    /// <summary>
    /// Records where and on which property a value changed, so the keyframe created there can be
    /// selected afterwards.
    /// </summary>
    public void SetNeedSelectChangedKeyframe(ValuePropertyBase sender)
    {
      LastChangedPosition = Position;
      LastChangedValueProperty = sender;
      NeedSelectChangedKeyframe = true;
    }
    #endregion

    #region SelectKeyframe
    /// <summary>
    /// Maps the current edit type to its effect collection; Pan and Zoom, Time Remapping and both
    /// transitions have none and give null.
    /// </summary>
    private TimelineFxCollection GetCurFxCollection()
    {
      switch (this.CurEditEffect)
      {
        case CurEditEffectType.ChannelMixer:
          return _fxChannelMixer;
        case CurEditEffectType.Color:
          return _fxColor;
        case CurEditEffectType.Corrections:
          return _fxCorrections;
        case CurEditEffectType.Effect: //FX
          return _fxEffect;
        case CurEditEffectType.PanAndZoom:
          return null;
        case CurEditEffectType.Property:
          return _fxProperty;
        case CurEditEffectType.TimeRemapping:
          return null;
        case CurEditEffectType.TransitionIn:
          return null;
        case CurEditEffectType.TransitionOut:
          return null;
        default:
          return null;
      }
    }
    #endregion
    #region SetPosition
    /// <summary>
    /// The effect model and format bag get clip-relative time (position minus RecIn), while markers
    /// get source time by also adding _markIn. With position 12, RecIn 10 and _markIn 5 they get 2,
    /// 2 and 7.
    /// </summary>
    private void SetPosition(double value)
    {
      // _isUpdate stays true while the new position is pushed out and the change is raised,
      // letting handlers tell this update apart from a user change.
      _isUpdate = true;

      _position = value;

      this.CurrentEffectModel.CurrentPos = (MTime)(_position - RecIn);
      _formatOpBag.CurrentPos = (MTime)(_position - RecIn);
      _markers.PlayerPos = (MTime)(_position - RecIn + _markIn);

      OnPropertyChanged("Position");

      // Jump through some hoops in order to avoid endless recursion
      _isUpdate = false;
    }
    #endregion

    public ModelCommand SaveEffectCompositionCommand
    {
      get { return _SaveEffectCompositionCommand; }
    }

    /// <summary>
    /// Builds an unnamed composition from the current effects and their categories and runs the
    /// save dialog; the categories are rebuilt afterwards so a saved composition can appear in the
    /// library.
    /// </summary>
    public void SaveEffectCompositionCommandExecute(object Parameter)
    {
      EffectCompositionModel model = new EffectCompositionModel("", _effects.Effects);
      model.BagFromEffects(EffectCategories);
      EffectCompositionSaveDialog.RunDialog(model);

      RebuildFxCategories();
    }

    /// <summary>
    /// Saving is only offered while effects are active.
    /// </summary>
    public bool SaveEffectCompositionCommandCanExecute(object Parameter)
    {
      return EffectsActive;
    }

    /// <summary>
    /// Clip editing and transition editing each set up their own panel visibility.
    /// </summary>
    private void RefreshVisible()
    {
      if (IsEditClip)
      {
        RefreshVisible_Clip();
      }
      else
      {
        RefreshVisible_Transition();
      }
    }

    /// <summary>
    /// Transition editing hides every clip panel and starts from the fade-in category and
    /// Transition In edit type.
    /// </summary>
    private void RefreshVisible_Transition()
    {
      EffectCategories = SourceCategories.FadeInEffect;
      _curEditEffect = CurEditEffectType.TransitionIn;
      IsTransitionVis = true;
      IsPropertyVis = false;
      IsChannelMixerVis = false;
      IsCorrectionsVis = false;
      IsColorVis = false;
      IsEffectVis = false;
      PanoramaVisible = false;
      PanAndZoomVisible = false;
      TimeRemappingEnable = false;

      var clip = _source.As<IBaseClip>();
      var objectType = clip.ObjectType;

      bool clipIsVideo = (objectType == ObjectType.Audio_Clip ||
                        objectType == ObjectType.AV_Clip ||
                        objectType == ObjectType.Span ||
                        objectType == ObjectType.LiveMedia ||
                        objectType == ObjectType.Sequence ||
                        objectType == ObjectType.Encapsulation
                        );

      bool clipIsAudio = (objectType == ObjectType.Audio_Clip ||
                        objectType == ObjectType.Span ||
                        objectType == ObjectType.Sequence ||
                        objectType == ObjectType.SourceAudio);

      // EffectCategories was just set to FadeInEffect, so only the type lists decide. Audio_Clip,
      // Span and Sequence are in both lists, so only a SourceAudio object switches to the fade-out
      // category.
      if ((EffectCategories == SourceCategories.FadeInEffect && !clipIsVideo) && clipIsAudio)
      {
        EffectCategories = SourceCategories.FadeOutEffect;
      }

      // The effect categories are rebuilt after the fade category is settled, so the library
      // matches it.
      RebuildFxCategories();

      this.OnPropertyChanged("CurEditEffect");
    }
    #endregion
  }
}
