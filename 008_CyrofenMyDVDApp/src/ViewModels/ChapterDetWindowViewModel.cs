/*
 * Drives a chapter-editing window: it plays a production into a native preview window through a
 * graph manager and keeps an ordered list of chapter entries in step with the production's chapter
 * markers. Init must run before SetProduction can load anything. Loading reads the existing
 * markers into the list, always starting with an entry at time 0. Seeks, manual adds, removals and
 * interval-based auto detection all edit that list, and ApplyChapters then writes it back as
 * markers, saves thumbnails and calls the editing-finished callback. Slider values run from 0 to
 * 100 and are scaled against the video duration in seconds.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

using System.Collections.Generic;

using GraphBuilderLib;
using DSChapterDetectDialogLib;
using SbdDataLib;

using Cyrofen.MyDVDApp.Commands;
using Cyrofen.MyDVDApp.Interfaces;
using Cyrofen.MyDVDApp.Models.DVDProject;

namespace Cyrofen.MyDVDApp.ViewModels
{
    public class ChapterDetWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// One chapter entry shown as a thumbnail and a marker on the slider. It reads the parent's
        /// duration and slider length to place its marker. A chapter whose Identifier is
        /// DEFAULT_CHAPTER_ID has no marker in the production yet; any other Identifier is the id
        /// the production returned for its marker.
        /// </summary>
        public class ChapterInfo : ViewModelBase
        {
            public ChapterInfo(ChapterDetWindowViewModel parent, IApplicationController ac, double startPos, ImageSource thumbnail, long id = DEFAULT_CHAPTER_ID) : base(ac)
            {
                _Parent = parent;
                StartPosition = startPos;
                Thumbnail = thumbnail;
                Identifier = id;
            }

            public double StartPosition { get; set; }
            public Thickness MarkerPosition
            {
                get
                {
                    // Maps the start time onto the slider's pixel width less 10, so a marker never
                    // runs past the end. This works out to (SliderControllerLength - 10) *
                    // StartPosition / duration; for example, a length of 510, a start of 50 and a
                    // duration of 100 give 250.
                    double pos = _Parent.SliderControllerLength * StartPosition / _Parent._VideoDuration - 10*StartPosition/_Parent._VideoDuration;
                    return new Thickness(pos, 0, 0, 0);
                }
            }
            /// <summary>
            /// Only the entry added at time 0 when the list is loaded counts as the first chapter,
            /// because positions are clamped to be at least 0.
            /// </summary>
            public bool IsFirstChapter { get { return StartPosition < double.Epsilon; } }
            public string StartPositionDesp // display in hh:mm:ss
            {
                get
                {
                    // The movie-start entry shows a localized label instead of a time.
                    return IsFirstChapter ? _AppController.GetStringResource("ChapterDet_MovieStart_Label") : FormatSeconds(StartPosition);
                }
            }
            public ImageSource Thumbnail { get; set; }
            public Int64 Identifier { get; set; }

            public bool IsDeleted
            {
                get { return _IsDeleted; }
                // A deleted chapter stays in the list until ApplyChapters removes it, so that its
                // production marker can be dropped.
                set
                {
                    _IsDeleted = value;
                    OnPropertyChanged("IsDeleted");
                }
            }

            public bool IsSelected
            {
                get { return _IsSelected; }
                set
                {
                    _IsSelected = value;
                    OnPropertyChanged("IsSelected");
                    // The border thickness depends on the selection, so bound views must be told
                    // it changed as well.
                    OnPropertyChanged("ThumbnailBorderThickness");
                }
            }

            public Thickness ThumbnailBorderThickness
            {
                get { return new Thickness(IsSelected ? 2 : 0); }
            }

            /// <summary>
            /// Called when the slider length changes, because MarkerPosition is computed from it
            /// and nothing else would raise its change.
            /// </summary>
            public void RefreshMarker()
            {
                OnPropertyChanged("MarkerPosition");
            }

            private ChapterDetWindowViewModel _Parent = null;
            private bool _IsDeleted = false;
            private bool _IsSelected = false;
        }

        /// <summary>
        /// Used to control the seeking the video.
        /// </summary>
        private enum SeekCommand
        {
            SEEKPOS = 0,
            SEEKBEGIN = 1,
            SEEKPREV = 2,
            SEEKNEXT = 3,
            SEEKEND = 4,
            SEEKTIME = 5         //!<SEEKTIME added just for backward compatibility
        }

        public ChapterDetWindowViewModel(IApplicationController ac): base(ac)
        {
            
        }

        /// <summary>
        /// Makes the graph that plays the production into the given preview window; SetProduction
        /// loads a production only after this.
        /// </summary>
        public void Init(IntPtr previewWnd)
        {
            _ParentWndHwnd = previewWnd;
            // The graph manager is created only here, so commands that use _GraphMgr need Init to
            // have run first.
            _GraphMgr = new VCEGraphManagerClass();
            _GraphMgr.SetParentWindowEx((int)previewWnd);
            // SetProduction checks this flag to decide whether it may load the production into the
            // graph.
            _IsInitCompleted = true;
        }

        public void SetProduction(object production, int dsTitleButtonID, Action doneHandler,DVDProjectManager.ChapterEditingFinishedEventHandler finishedEditingCallback)
        {
            // Calling again with the same title button id is a no-op, so the same production is
            // not reloaded.
            if (_DsTitleButtonID == dsTitleButtonID) return;

            _DsTitleButtonID = dsTitleButtonID;
            _DoneHandler = doneHandler;
            // Only the first non-null callback is kept; later calls cannot replace it.
            if(_FinishedEditingCallback == null) _FinishedEditingCallback = finishedEditingCallback;

            // Before Init this call only records the ids and handlers.
            if (_IsInitCompleted)
            {
                if (_Production != null)
                {
                    // The graph is stopped before it is switched to the new production.
                    _GraphMgr.StopGraph();
                }
                _Production = production;

                _GraphMgr.SetProduction(_Production, 0, 0);

                _GraphMgr.Preview(0);
                ResizePreviewWindow();
                // Duration is end minus start as reported by the graph. Slider scaling, marker
                // placement and the closeness checks all divide by or compare against it.
                _GraphMgr.GetGraphStartEndPos(out _VideoStartPositon, out _VideoEndPosition);

                _VideoDuration = _VideoEndPosition - _VideoStartPositon;
                OnPropertyChanged("VideoDuration");

                // Rebuilding the list also calls ApplyChapters, so loading a production already
                // writes markers back and fires the finished callback.
                InitChapterList();
            }
        }

        /// <summary>
        /// Only stores the size; ResizePreviewWindow applies it.
        /// </summary>
        public void SetPreviewSize(int Width, int Height)
        {
            _PreviewWidth = Width;
            _PreviewHeight = Height;
        }

        public void ResizePreviewWindow()
        {
            tagRECT rect;
            rect.left = 0;
            rect.top = 0;
            rect.right = _PreviewWidth;  //!<Width
            rect.bottom = _PreviewHeight;  //!<Height
            // The resize is skipped until the graph exists and both dimensions are non-zero.
            if ((null != _GraphMgr) && (0 != _PreviewHeight) && (0 != _PreviewWidth))
            {
                _GraphMgr.ResizePreviewWindow(ref rect, 1);
            }
        }

        /// <summary>
        /// chapterOrder is 1-based: order 1 seeks to entry 0, which is the movie start. Any order
        /// outside the list seeks to time 0.
        /// </summary>
        public void SwitchChapter(int chapterOrder)
        {
            int prevIdx = chapterOrder - 1;
            if (prevIdx >= 0 && prevIdx < _ChapterInfoList.Count)
                _GraphMgr.Seek(0, _ChapterInfoList[prevIdx].StartPosition);
            else
                _GraphMgr.Seek(0, 0);
        }

        public void Reset()
        {
            // Stops playback and detaches the production from the graph; does nothing before Init.
            if (_GraphMgr != null)
            {
                _GraphMgr.StopGraph();
                _GraphMgr.SetProduction(null, 0, 0);
            }
        }

        public void OnSeekStarted() // called by the secondary window as it owns the slider.
        {
            // Pauses only once, so repeated seek-start calls during one drag don't call PauseGraph
            // again.
            if (IsPaused == false && _GraphMgr != null)
            {
                IsPaused = true;
                _GraphMgr.PauseGraph();
            }
        }

        public void OnThumbnailSelectionChanged(ChapterInfo chapter)
        {
            if (ChapterInfoList.Contains(chapter))
            {
                // Writes the left Ctrl key state to the console.
                System.Console.WriteLine("leftCtrl status: " + System.Windows.Input.Keyboard.GetKeyStates(System.Windows.Input.Key.LeftCtrl).ToString());

                // Without either Ctrl key held, a click clears every other selection; with Ctrl
                // held, the clicked chapter is added to the current selection.
                if ((System.Windows.Input.Keyboard.GetKeyStates(System.Windows.Input.Key.LeftCtrl) & System.Windows.Input.KeyStates.Down) != System.Windows.Input.KeyStates.Down
                    && (System.Windows.Input.Keyboard.GetKeyStates(System.Windows.Input.Key.RightCtrl) & System.Windows.Input.KeyStates.Down) != System.Windows.Input.KeyStates.Down)
                {
                    foreach (var c in ChapterInfoList) c.IsSelected = false;
                }
                // The movie-start entry at time 0 is never marked selected, so it cannot be picked
                // for removal, but clicking it still seeks to the start.
                if (chapter.StartPosition > double.Epsilon) chapter.IsSelected = true;
                _GraphMgr.Seek(0, chapter.StartPosition);
                OnPropertyChanged("CanRemove");
            }
        }

        public void UpdatePlusMinusButtonStatus(int value, bool isSec)
        {
            // For a value outside 0..59 the field is left unchanged and a change is raised, so the
            // bound input rereads the stored value and drops the bad entry.
            if (value < 0 || value > 59)
            {
                if(isSec)
                {
                    OnPropertyChanged("IntervalSec");
                } else
                {
                    OnPropertyChanged("IntervalMin");
                }
                return;
            }

            if(isSec) _IntervalSec = value; else _IntervalMin = value;

            if (value == 0)
            {
                // At 0 the minus button for that unit is disabled, so the value can't go below
                // zero.
                if (isSec) EnableMinusSecBtn = false; else EnableMinusMinBtn = false;
            }
            else if (value == 1)
            {
                if (isSec) EnableMinusSecBtn = true; else EnableMinusMinBtn = true;
            }
            else if (value == 5 & isSec && _IntervalMin == 0)
            {
                // With 0 minutes, 5 seconds is the lowest interval allowed, so the seconds minus
                // button is disabled at 5. This also keeps the auto-detect interval from being
                // zero.
                EnableMinusSecBtn = false;
            }
            else if (value == 6 & isSec)
            {
                // Going from 5 back up to 6 seconds turns the seconds minus button on again.
                EnableMinusSecBtn = true;
            }
            else if (value == 58)
            {
                if (isSec) EnablePlusSecBtn = true; else EnablePlusMinBtn = true;
            }
            else if (value == 59)
            {
                // At 59 the plus button for that unit is disabled; 58 turns it on again.
                if (isSec) EnablePlusSecBtn = false; else EnablePlusMinBtn = false;
            }
            else
            {
                if(isSec)
                {
                    EnableMinusSecBtn = true;
                    EnablePlusSecBtn = true;
                } else
                {
                    EnableMinusMinBtn = true;
                    EnablePlusMinBtn = true;
                }
            }

        }

        private void NotifyGraphPositionEventHandler(uint dwGraphType, double dblPos)
        {
            // Scales the graph position in seconds onto the 0..100 slider; for example, 50 s of a
            // 200 s video gives 25. The backing field is set directly so the property setter does
            // not seek the graph again.
            _CurrentSliderPosition = (MaxSliderValue - MinSliderValue) * (dblPos / _VideoDuration);
            OnPropertyChanged("CurrentSliderPosition");
            OnPropertyChanged("PositionLabel");

            bool isOnChapterPoint = false;
            foreach (ChapterInfo chapter in ChapterInfoList)
            {
                // Converts the 10-pixel marker width into seconds. For example, with a 200 s video
                // on a 500 px slider, a chapter within 4 s of the current position counts as being
                // under the playhead.
                double thumbnailWidth = 10 * _VideoDuration / SliderControllerLength;

                // The loop stops at the first chapter that matches, so the entries after it keep
                // their earlier IsSelected value.
                chapter.IsSelected = (Math.Abs(chapter.StartPosition - ConvertSliderPosToVideoPos()) <= thumbnailWidth);
                if (chapter.IsSelected == true)
                {
                    isOnChapterPoint = true;
                    break;
                }
            }
            // True only while the playhead sits on some chapter's marker.
            ToggleChapterEditingCommand = isOnChapterPoint;
        }

        private static string FormatSeconds(double time)
        {
            // Formats as hours:minutes:seconds:milliseconds; for example, 3725.5 s gives
            // 01:02:05:500, because D2 pads to at least two digits and milliseconds can take
            // three.
            var ts = TimeSpan.FromSeconds(time);
            return string.Format("{0:D2}:{1:D2}:{2:D2}:{3:D2}", ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds);
        }

        // ----------- Properties ------------
        public string VideoDuration
        {
            get
            {
                // Shows zero until Init has run.
                return _IsInitCompleted ? FormatSeconds(_VideoDuration) : FormatSeconds(0);
            }
        }

        public bool IsSpinnerVisible
        {
            // The spinner also shows while auto detection runs, even when its own flag is false.
            get { return _IsSpinnerVisible || IsAutoDetectRunning; }
            set
            {
                _IsSpinnerVisible = value;
                // EnableInput and MainGridOpacity are derived from this, so their changes are
                // raised as well.
                OnPropertyChanged("IsSpinnerVisible");
                OnPropertyChanged("EnableInput");
                OnPropertyChanged("MainGridOpacity");
            }
        }
        public bool EnableInput
        {
            get { return !IsSpinnerVisible; }
        }

        public double MainGridOpacity
        {
            get { return IsSpinnerVisible ? .7 : 1; }
        }

        private double ConvertSliderPosToVideoPos()
        {
            // Inverse of the scaling in NotifyGraphPositionEventHandler: slider 25 on a 200 s
            // video gives 50 s.
            return _VideoDuration * _CurrentSliderPosition / (MaxSliderValue - MinSliderValue);
        }

        private double ConvertSliderPosToMarkerPos()
        {
            // Same placement rule as ChapterInfo.MarkerPosition, using the current slider fraction
            // instead of a chapter's start time.
            double currPos = (_CurrentSliderPosition / (MaxSliderValue - MinSliderValue));
            return SliderControllerLength * currPos - 10 * currPos;
        }

        public double CurrentSliderPosition
        {
            get { return _CurrentSliderPosition; }
            set 
            { 
                _CurrentSliderPosition = value; 
                OnPropertyChanged("CurrentSliderPosition");
                OnPropertyChanged("PositionLabel");
                // Setting the slider from the view seeks the graph to the matching time. _GraphMgr
                // must therefore exist, which means Init must have run.
                _GraphMgr.Seek(0, ConvertSliderPosToVideoPos());
            }
        }

        /// <summary>
        /// Slider range 0..100. All conversions divide by its width, so this range must not be
        /// empty.
        /// </summary>
        public static double MinSliderValue
        {
            get { return 0; }
        }

        public static double MaxSliderValue
        {
            get { return 100; }
        }

        public string PositionLabel
        {
            get
            {
                double pos = ConvertSliderPosToVideoPos();
                return FormatSeconds(pos);
            }
        }

        public bool IsPaused
        {
            get { return _IsPaused; }
            set
            {
                _IsPaused = value;
                OnPropertyChanged("IsPaused");
            }
        }

        public bool CanRemove
        {
            get
            {
                // Starts at 1 because entry 0 is the movie start, which can never be removed.
                for(int i=1; i < ChapterInfoList.Count; i++)
                {
                    if (ChapterInfoList[i].IsSelected == true) return true;
                }
                return false;
            }
        }

        public int IntervalMin
        {
            get { return _IntervalMin; }
            set
            {
                _IntervalMin = value;
                OnPropertyChanged("IntervalMin");
            }
        }

        public int IntervalSec
        {
            get { return _IntervalSec; }
            set
            {
                _IntervalSec = value;
                OnPropertyChanged("IntervalSec");
            }
        }

        public bool EnablePlusMinBtn
        {
            get { return _EnablePlusMinBtn; }
            set
            {
                _EnablePlusMinBtn = value;
                OnPropertyChanged("EnablePlusMinBtn");
            }
        }

        public bool EnableMinusMinBtn
        {
            get { return _EnableMinusMinBtn; }
            set
            {
                _EnableMinusMinBtn = value;
                OnPropertyChanged("EnableMinusMinBtn");
            }
        }

        public bool EnablePlusSecBtn
        {
            get { return _EnablePlusSecBtn; }
            set
            {
                _EnablePlusSecBtn = value;
                OnPropertyChanged("EnablePlusSecBtn");
            }
        }


        public bool EnableMinusSecBtn
        {
            get { return _EnableMinusSecBtn; }
            set
            {
                _EnableMinusSecBtn = value;
                OnPropertyChanged("EnableMinusSecBtn");
            }
        }

        public bool IsAutoDetectRunning
        {
            get { return _IsAutoDetectRunning; }
            set
            {
                // The button text, the spinner and the inverse flag all depend on this value, so
                // their changes are raised here. The auto-detect worker reads this flag on every
                // step to learn whether it should stop.
                _IsAutoDetectRunning = value;
                OnPropertyChanged("GoBtnText");
                OnPropertyChanged("IsSpinnerVisible");
                OnPropertyChanged("IsAutoDetectNotRunning");
            }
        }

        public bool IsAutoDetectNotRunning
        {
            get { return _IsAutoDetectRunning == false; }
        }

        public string GoBtnText
        {
            get { return IsAutoDetectRunning ? _AppController.GetStringResource("Preview_Project_Stop") : _AppController.GetStringResource("ChapterDet_Go_Btn");}
        }

        public bool FixedSliderPos
        {
            get { return _FixedSliderPos; }
            set
            {
                _FixedSliderPos = value;
                OnPropertyChanged("FixedSliderPos");
            }
        }

        public double SliderControllerLength
        {
            get { return _SliderControllerLength; }
            set
            {
                _SliderControllerLength = value;
                OnPropertyChanged("SliderControllerLength");

                // Marker positions scale with the slider length, so each one is recomputed.
                foreach (ChapterInfo chapter in ChapterInfoList)
                    chapter.RefreshMarker();
            }
        }
        public bool ToggleChapterEditingCommand
        {
            get { return _ToggleChapterEditingCommand; }
            set
            {
                _ToggleChapterEditingCommand = value;
                OnPropertyChanged("ToggleChapterEditingCommand");
            }
        }

        public ObservableCollection<ChapterInfo> ChapterInfoList { get { return _ChapterInfoList; } }

        // ------------ Private methods ------------------
        private void InitChapterList()
        {
            // Rebuilds the list from the production's chapter markers. The production must
            // implement IMarker.
            ChapterInfoList.Clear();

            IMarker chapterListObj = _Production as IMarker;
            int count = chapterListObj.MarkerGetCount((int)eMarker.eventChapter);

            // The movie-start entry is always added first, with no marker id, so each later
            // chapter can be inserted after it in order.
            AddChapter(new ChapterInfo(this, _AppController, 0, GenerateChapterThumbnail(0)));

            for (int i = 0; i < count; i++)
            {
                tagMarker marker;
                chapterListObj.MarkerGetByIndex(i, (int)eMarker.eventChapter, out marker);
                // Negative marker times are clamped to the movie start.
                if (marker.fTime < 0) marker.fTime = 0;
                // A marker at time 0 falls within MIN_TIME_DIFF of the start entry, so the user is
                // asked whether to replace it. Answering Yes removes the start entry because it
                // has no marker id. Markers within MIN_TIME_PROXIMITY_LAST of the end are rejected
                // with a message.
                if(!HandleCloseIssue(marker.fTime)) // if the position of current chapter is very close to the first or last chapter, ignore this one.
                {
                    continue;
                }
                AddChapter(new ChapterInfo(this, _AppController, marker.fTime, GenerateChapterThumbnail(marker.fTime), marker.ID));
            }

            _GraphMgr.Seek(0, 0);
            IsSpinnerVisible = false;

            // From here on the slider may move.
            FixedSliderPos = false;

            // Writes the rebuilt list straight back to the production, including the handling of
            // near-zero start entries that ApplyChapters performs.
            ApplyChapters(false);
            System.Console.WriteLine("InitChapterList finished!");
        }
        
        /// <summary>
        /// Hanlde the issues that the new chapter is acceptable or not because of the location of its existent chapters position.
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        private bool HandleCloseIssue(double position)
        {
            // Rejects a negative position, and one whose time plus MIN_TIME_PROXIMITY_LAST is past
            // the end. For example, with a 600 s video, 590 + 15 = 605 > 600, so the position is
            // refused with a message.
            if (position < 0) {
                MessageBox.Show(_AppController.GetStringResource("ChapterDet_Chapter_Close_To_Start"));
                return false;
            } else if (position + MIN_TIME_PROXIMITY_LAST > _VideoDuration)
            {
                MessageBox.Show(_AppController.GetStringResource("ChapterDet_Chapter_Close_To_End"));
                return false;
            }

            List<ChapterInfo> chapterToDeleteList = new List<ChapterInfo>();
            for (int i = 0; i < ChapterInfoList.Count; i++)
            {
                // Entries already flagged deleted are ignored, so they don't trigger the prompt a
                // second time.
                if(!ChapterInfoList[i].IsDeleted && Math.Abs(ChapterInfoList[i].StartPosition - position) < MIN_TIME_DIFF)
                {
                    chapterToDeleteList.Add(ChapterInfoList[i]);                    
                }
            }
            if (chapterToDeleteList.Count > 0)
            {
                // Answering Yes drops each close chapter (with RemoveChapter's rules) and accepts
                // the new position; answering No rejects it.
                if (MessageBox.Show(_AppController.GetStringResource("ChapterDet_Chapter_Too_Short_Recreate"), "", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    foreach (var chapter in chapterToDeleteList)
                    {
                        RemoveChapter(chapter);
                    }                        
                    return true;
                }
                else return false;
            }
      
            return true;
        }

        private void AddChapter(ChapterInfo newChapterInfo)
        {
            // Keeps the list sorted by StartPosition. Scanning from the end, the chapter is
            // inserted after the last entry that starts strictly earlier, and an empty list takes
            // it directly.
            if (newChapterInfo != null)
            {
                if (ChapterInfoList.Count == 0) ChapterInfoList.Add(newChapterInfo);
                else {
                    for (int i = ChapterInfoList.Count - 1; i >= 0; i--)
                    {
                        if (ChapterInfoList[i].StartPosition < newChapterInfo.StartPosition)
                        {
                            ChapterInfoList.Insert(i + 1, newChapterInfo);
                            break;
                        }
                    }
                }
            }
        }

        private ImageSource GenerateChapterThumbnail(double position)
        {
            object prodisc;
            _GraphMgr.GetProductionData(out prodisc);

            string picSavedTo = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "TempThumbnail.png");
            // The temp file is deleted first so it holds only this extraction. File.Delete does
            // not throw when the file is missing.
            System.IO.File.Delete(picSavedTo);
            _ChapterDetectHelper.ExtractThumbnail(prodisc, _GraphMgr, position, picSavedTo);
            return null;
        }

        private void SaveChapterThumbnails()
        {
            foreach(var chapter in _ChapterInfoList)
            {
                // Saves a thumbnail at the start time of every entry in the list, including ones
                // flagged deleted.
                _ChapterDetectHelper.SaveChapterThumbnail(_GraphMgr, chapter.StartPosition);
            }
        }

        private void ApplyChapters(bool isCancel)  // communicate back to the main production.
        {
            if(!isCancel)
            {
                // When called with isCancel set, this method does nothing; an empty list also
                // returns early, so no callback is fired for it.
                if (_ChapterInfoList.Count == 0) return;

                if(IsPaused == false)
                {
                    // Pauses the graph before markers change, without updating IsPaused.
                    _GraphMgr.PauseGraph();
                }

                IMarker proMarker = _Production as IMarker;

                ObservableCollection<ChapterInfo> deletedChapterList = new ObservableCollection<ChapterInfo>();

                foreach (var chapter in _ChapterInfoList)
                {
                    // Only chapters that already have a production marker and are flagged deleted
                    // need the marker rebuild below.
                    if (chapter.Identifier > 0 && chapter.IsDeleted == true)
                    {
                        deletedChapterList.Add(chapter);
                    }
                }
                ChapterInfo firstChapter = _ChapterInfoList[0];
                // An unmarked first entry within 5 s of the start is flagged deleted, so it is
                // neither written as a marker nor given a thumbnail, but it stays in the list.
                if(firstChapter.StartPosition < 5) // handle double chapter points close to 0
                {
                    if(!firstChapter.IsDeleted && firstChapter.Identifier == DEFAULT_CHAPTER_ID)
                    {
                        firstChapter.IsDeleted = true;
                    }
                }

                foreach (var deletedChapter in deletedChapterList)
                {
                    // workaround to prevent crash
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        _ChapterInfoList.Remove(deletedChapter);
                    }));
                }
                // The production drops markers only all at once: when chapters with a marker were
                // removed, its markers are cleared and every chapter left is added again below.
                if (deletedChapterList.Count > 0)
                {
                    // The ids are reset so the loop below adds a fresh marker for every chapter
                    // that remains.
                    proMarker.MarkerClear();
                    foreach (var chapter in _ChapterInfoList) chapter.Identifier = DEFAULT_CHAPTER_ID;
                }
                foreach (var chapter in _ChapterInfoList)
                {
                    // Each unmarked chapter that is not deleted gets a new production marker, and
                    // the id that comes back is stored, so running this again does not add a
                    // duplicate marker.
                    if (chapter.Identifier == DEFAULT_CHAPTER_ID && chapter.IsDeleted == false)
                        chapter.Identifier = proMarker.MarkerAdd(chapter.StartPosition, eMarkerType.mrkCHAPTER_POINT, tagENM_MARKER_STATE.enStateNormal);
                }
                foreach(var chapter in _ChapterInfoList)
                {
                    if (!chapter.IsDeleted)
                    {
                        _ChapterDetectHelper.SaveChapterThumbnail(_GraphMgr, chapter.StartPosition);
                    }
                }

                // Reports back with the title button id and done handler that SetProduction
                // stored.
                if (_FinishedEditingCallback != null) _FinishedEditingCallback.Invoke(_DsTitleButtonID, _DoneHandler);
            }
        }

        // ------------------ Commands -------------------
        public ICommand PlayCommand
        {
            get
            {
                if (_PlayCommand == null)
                {
                    _PlayCommand = new DelegateCommand(() =>
                    {
                        // Does nothing until a production is loaded. Otherwise it toggles between
                        // play and pause and flips IsPaused to match.
                        if (_Production == null) return;
                        if (IsPaused)
                            _GraphMgr.PlayGraph();
                        else
                            _GraphMgr.PauseGraph();

                        IsPaused = !IsPaused;
                    });
                }
                return _PlayCommand;
            }
        }

        public ICommand PreviousFrameCommand
        {
            get
            {
                if (_PreviousFrameCommand == null)
                {
                    _PreviousFrameCommand = new DelegateCommand(() =>
                    {
                        // Seek's first argument is a SeekCommand value; for a frame step the time
                        // argument is not used.
                        _GraphMgr.Seek((int)SeekCommand.SEEKPREV, 0);
                    });
                }
                return _PreviousFrameCommand;
            }
        }

        public ICommand NextFrameCommand
        {
            get
            {
                if (_NextFrameyCommand == null)
                {
                    _NextFrameyCommand = new DelegateCommand(() =>
                    {
                        _GraphMgr.Seek((int)SeekCommand.SEEKNEXT, 0);
                    });
                }
                return _NextFrameyCommand;
            }
        }

        public ICommand RewindCommand
        {
            get
            {
                if (_RewindCommand == null)
                {
                    _RewindCommand = new DelegateCommand(() =>
                    {
                        // Plays backwards through the graph manager; this does not change
                        // IsPaused.
                        _GraphMgr.PlayReview();
                    });
                }
                return _RewindCommand;
            }
        }

        public ICommand FastForwardCommand
        {
            get
            {
                if (_FastForwardCommand == null)
                {
                    _FastForwardCommand = new DelegateCommand(() =>
                    {
                        _GraphMgr.PlayCue();
                    });
                }
                return _FastForwardCommand;
            }
        }

        public ICommand GoStartCommand
        {
            get
            {
                if (_GoStartCommand == null)
                {
                    _GoStartCommand = new DelegateCommand(() =>
                    {
                        // Jumps to the start and marks the view as paused, without calling
                        // PauseGraph.
                        _GraphMgr.Seek((int)SeekCommand.SEEKBEGIN, 0);
                        IsPaused = true;
                    });
                }
                return _GoStartCommand;
            }
        }

        public ICommand GoEndCommand
        {
            get
            {
                if (_GoEndCommand == null)
                {
                    _GoEndCommand = new DelegateCommand(() =>
                    {
                        _GraphMgr.Seek((int)SeekCommand.SEEKEND, 0);
                        IsPaused = true;
                    });
                }
                return _GoEndCommand;
            }
        }

        public ICommand AddChapterCommand
        {
            get
            {
                if(_AddChapterCommand == null)
                {
                    _AddChapterCommand = new DelegateCommand(() =>
                    {
                        // Pauses first so the chapter is taken at a fixed position.
                        if(IsPaused == false)
                        {
                            _GraphMgr.PauseGraph();
                            IsPaused = true;
                        }
                        // The count includes the movie-start entry, so at most 98 chapters can be
                        // added after it.
                        if(ChapterInfoList.Count == MAX_CHAPTER_NUM)
                        {
                            MessageBox.Show(_AppController.GetStringResource("ChapterDet_Max_Chapter_Num"));
                        } else
                        {
                            // The close-to-start, close-to-end and close-to-other-chapters rules
                            // run before anything is added. This can also remove nearby chapters
                            // if the user agrees.
                            if (!HandleCloseIssue(ConvertSliderPosToVideoPos())) return;

                            ChapterInfo newChapter = new ChapterInfo(this, _AppController, ConvertSliderPosToVideoPos(), GenerateChapterThumbnail(ConvertSliderPosToVideoPos()));
                            AddChapter(newChapter);
                            // Each manual add is written to the production at once, which also
                            // fires the finished callback.
                            ApplyChapters(false);
                        }
                    });
                }
                return _AddChapterCommand;
            }
        }

        private void RemoveChapter(ChapterInfo chapter)
        {
            if (ChapterInfoList.Contains(chapter))
            {
                // A chapter with no production marker can simply leave the list. A marked one is
                // only flagged, so ApplyChapters can clear and rebuild the markers without it.
                if (chapter.Identifier == DEFAULT_CHAPTER_ID)
                {
                    ChapterInfoList.Remove(chapter);
                }
                else
                {
                    chapter.IsDeleted = true;
                }
            }
        }

        private void RemoveChapters(bool selectedOnly)
        {
            // Starts at 1 to keep the movie-start entry. The index steps back after each RemoveAt
            // so the entry that moves into that slot is not skipped.
            for(int i = 1; i < ChapterInfoList.Count; i++)
            {
                if(selectedOnly)
                {
                    if (ChapterInfoList[i].IsSelected == true)
                    {
                        if (ChapterInfoList[i].Identifier == DEFAULT_CHAPTER_ID)
                        {
                            ChapterInfoList.RemoveAt(i);
                            i--;
                        }
                        else
                        {
                            ChapterInfoList[i].IsDeleted = true;
                        }
                    }
                } else
                {
                    if (ChapterInfoList[i].Identifier == DEFAULT_CHAPTER_ID)
                    {
                        ChapterInfoList.RemoveAt(i);
                        i--;
                    }
                    else
                    {
                        ChapterInfoList[i].IsDeleted = true;
                    }
                }
            }
            // Removals are written to the production at once.
            ApplyChapters(false);
        }

        public ICommand RemoveChapterCommand
        {
            get
            {
                if (_RemoveChapterCommand == null)
                {
                    _RemoveChapterCommand = new DelegateCommand(() =>
                    {
                        RemoveChapters(true);
                        OnPropertyChanged("CanRemove");
                    });
                }
                return _RemoveChapterCommand;
            }
        }

        public ICommand SelectAllChaptersCommand
        {
            get
            {
                if(_SelectAllChaptersCommand == null)
                {
                    _SelectAllChaptersCommand = new DelegateCommand(() =>
                    {
                        // Entry 0 is skipped, matching the rule that the movie start can't be
                        // selected.
                        for (int i = 1; i < ChapterInfoList.Count; i++) ChapterInfoList[i].IsSelected = true;
                        OnPropertyChanged("CanRemove");
                    });
                }
                return _SelectAllChaptersCommand;
            }
        }

        public ICommand AutoDetectChaptersCommand
        {
            get
            {
                if (_AutoDetectChaptersCommand == null)
                {
                    _AutoDetectChaptersCommand = new DelegateCommand(() =>
                    {
                        if(IsAutoDetectRunning)
                        {
                            // While running, the same command is a stop request: clearing the flag
                            // makes the worker loop exit on its next step.
                            IsAutoDetectRunning = false;
                        } else
                        {
                            // The interval in seconds comes from the minute and second fields. A
                            // zero interval makes the quotient infinite, so the next check refuses
                            // it.
                            double chapterInterval = IntervalMin * 60 + _IntervalSec;
                            double numInterval = _VideoDuration / chapterInterval;
                            // For example, 3600 s split every 30 s gives 120 chapters, more than
                            // 99, so the run is refused with a message.
                            if(Math.Floor(numInterval) > MAX_CHAPTER_NUM)
                            {
                                MessageBox.Show(_AppController.GetStringResource("ChapterDet_Auto_Detect_Max_Chapter_Num"));
                                return;
                            }

                            if(ChapterInfoList.Count > 1)
                            {
                                // Existing chapters other than the movie start are removed only if
                                // the user agrees. RemoveChapters also applies the change and
                                // fires the callback.
                                if (MessageBox.Show(_AppController.GetStringResource("ChapterDet_Delete_Chapters"), "", MessageBoxButton.YesNo) == MessageBoxResult.No) return;
                                RemoveChapters(false);
                            }

                            IsAutoDetectRunning = true;

                            bool skipedSomeChpaters = false;

                            Thread autoDetectThread = new Thread(delegate ()
                            {
                                // Adds a chapter at each multiple of the interval from 1 up to the
                                // floor of the count minus 1. For example, 600 s every 60 s gives
                                // chapters at 60 through 540 s.
                                for (int i=1; i < Math.Floor(numInterval); i++)
                                {
                                    if (IsAutoDetectRunning)
                                    {
                                        // Stops at the first point within MIN_TIME_PROXIMITY_LAST
                                        // seconds of the end and later tells the user that some
                                        // chapters were not added.
                                        if(_VideoDuration - i * chapterInterval < MIN_TIME_PROXIMITY_LAST)
                                        {
                                            skipedSomeChpaters = true;
                                            break;
                                        }
                                        // Thumbnail extraction and list insertion run on the UI
                                        // thread, where the bound collection and the graph are
                                        // used.
                                        Application.Current.Dispatcher.Invoke(new Action(() => {
                                            ImageSource chapterThumbnail = GenerateChapterThumbnail(i * chapterInterval);
                                            AddChapter(new ChapterInfo(this, _AppController, i * chapterInterval, chapterThumbnail));
                                        }));
                                        // The short pause between additions lets the UI thread
                                        // process its own work.
                                        Thread.Sleep(50);
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                                IsAutoDetectRunning = false;
                                IsSpinnerVisible = false;
                                if (skipedSomeChpaters) MessageBox.Show(_AppController.GetStringResource("ChapterDet_Some_Chapters_Not_Added_Tip"));
                                // Runs on the worker thread. ApplyChapters sends its list removals
                                // to the dispatcher itself.
                                ApplyChapters(false);
                            });
                            // The worker is created as a single-threaded apartment thread.
                            autoDetectThread.SetApartmentState(ApartmentState.STA);
                            autoDetectThread.Start();
                        }
                    });
                }
                return _AutoDetectChaptersCommand;
            }
        }

        public void UnselectAllChapters()
        {
            // Entry 0 is skipped because it is never selected.
            for (int i = 1; i < ChapterInfoList.Count; i++)
            {
                ChapterInfoList[i].IsSelected = false;
            }
        }

        public ICommand IntervalPlusMinCommand
        {
            get
            {
                if(_IntervalPlusMinCommand == null)
                {
                    _IntervalPlusMinCommand = new DelegateCommand(() =>
                    {
                        // The property setter raises the change but does not clamp the value. The
                        // range is held by the button enabling that UpdatePlusMinusButtonStatus
                        // computes.
                        IntervalMin ++;
                    });
                }
                return _IntervalPlusMinCommand;
            }
        }

        public ICommand IntervalMinusMinCommand
        {
            get
            {
                if (_IntervalMinusMinCommand == null)
                {
                    _IntervalMinusMinCommand = new DelegateCommand(() =>
                    {
                        IntervalMin--;
                    });
                }
                return _IntervalMinusMinCommand;
            }
        }

        public ICommand IntervalPlusSecCommand
        {
            get
            {
                if (_IntervalPlusSecCommand == null)
                {
                    _IntervalPlusSecCommand = new DelegateCommand(() =>
                    {
                        IntervalSec ++;
                    });
                }
                return _IntervalPlusSecCommand;
            }
        }

        public ICommand IntervalMinusSecCommand
        {
            get
            {
                if (_IntervalMinusSecCommand == null)
                {
                    _IntervalMinusSecCommand = new DelegateCommand(() =>
                    {
                        IntervalSec --;
                    });
                }
                return _IntervalMinusSecCommand;
            }
        }
        /// <summary>
        /// Set by Init. SetProduction and VideoDuration check it.
        /// </summary>
        private bool _IsInitCompleted = false;
        private GraphBuilderLib.VCEGraphManager _GraphMgr;
        private object _Production;
        private IntPtr _ParentWndHwnd; // WPF window handle.
        private DVDProjectManager.ChapterEditingFinishedEventHandler _FinishedEditingCallback;
        
        private int _DsTitleButtonID;
        private Action _DoneHandler;

        private int _PreviewWidth;
        private int _PreviewHeight;

        private double _VideoDuration;
        private double _VideoStartPositon;
        private double _VideoEndPosition;
        private bool _IsSpinnerVisible;

        private double _CurrentSliderPosition;
        /// <summary>
        /// Sorted by StartPosition. Entry 0 is normally the movie start, which removal and
        /// selection skip.
        /// </summary>
        private ObservableCollection<ChapterInfo> _ChapterInfoList = new ObservableCollection<ChapterInfo>();

        /// <summary>
        /// Marks a chapter with no production marker yet.
        /// </summary>
        private const Int64 DEFAULT_CHAPTER_ID = -1;

        private const uint MAX_MARKERS = 99;
        private const uint MIN_TIME_PROXIMITY = 5;   //!< don't add new marker or editing marker if close
        private const uint MIN_TIME_PROXIMITY_FIRST = 0; //!< don't add new marker if close to movie start
        /// <summary>
        /// Seconds a chapter must keep from the end of the video; used by HandleCloseIssue and auto
        /// detection.
        /// </summary>
        private const uint MIN_TIME_PROXIMITY_LAST = 15;  //!< don't add new marker if close to movie end
        /// <summary>
        /// Seconds a new chapter must keep from every chapter that is not deleted; HandleCloseIssue
        /// offers to replace any that are closer.
        /// </summary>
        private const uint MIN_TIME_DIFF = 5;  //!< don't add new marker if close to the existing markers

        private bool _IsPaused = true;

        private DelegateCommand _PlayCommand;
        private DelegateCommand _PreviousFrameCommand;
        private DelegateCommand _NextFrameyCommand;
        private DelegateCommand _RewindCommand;
        private DelegateCommand _FastForwardCommand;
        private DelegateCommand _GoStartCommand;
        private DelegateCommand _GoEndCommand;
        private DelegateCommand _AddChapterCommand;
        private DelegateCommand _RemoveChapterCommand;
        private DelegateCommand _SelectAllChaptersCommand;
        private const int MAX_CHAPTER_NUM = 99;

        ChapterDetectionDlgClass _ChapterDetectHelper = new ChapterDetectionDlgClass();

        private DelegateCommand _AutoDetectChaptersCommand;
        private DelegateCommand _IntervalPlusMinCommand;
        private DelegateCommand _IntervalMinusMinCommand;
        private DelegateCommand _IntervalPlusSecCommand;
        private DelegateCommand _IntervalMinusSecCommand;
        private int _IntervalMin = 0;
        /// <summary>
        /// The defaults give a 5 s interval, the lowest that UpdatePlusMinusButtonStatus allows
        /// while the minute field is 0.
        /// </summary>
        private int _IntervalSec = 5;
        private bool _EnablePlusMinBtn = true;
        private bool _EnableMinusMinBtn = true;
        private bool _EnablePlusSecBtn = true;
        private bool _EnableMinusSecBtn = true;
        private bool _IsAutoDetectRunning = false;
        /// <summary>
        /// The slider starts fixed and is freed once a production's chapter list has been loaded.
        /// </summary>
        private bool _FixedSliderPos = true;
        private double _SliderControllerLength = 0;
        private bool _ToggleChapterEditingCommand = false;
    }
}
