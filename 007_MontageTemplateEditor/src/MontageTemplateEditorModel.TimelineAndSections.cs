/*
 * Part of the montage template editor model that ties the preview player, pan/zoom view, library
 * browser and the open document to the properties the view binds to. Document change events arrive
 * off the UI thread, are posted to the UI dispatcher, and then refresh input properties, graph
 * selection, picture-in-picture items, video format and keyframes. Section boundaries live in the
 * sectionpoints list in formatter time, which is offset from the preview's StartPos; they are
 * edited by _UpdateSection and written back through a set-sections command. Keyframe enable, add
 * and delete go to clip property commands when PipEditEnable is true, and to split-graph keyframe
 * commands otherwise.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.ElromexTools;
using static Braveren.RenroTia.ElromexTools.JalreVia;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using EditorModel = Braveren.RenroTia.ElromexTools.EditorModel;
using KeyframedParametersList = Braveren.RenroTia.EditorComponents.ClipEditorComponents.KeyframedParametersList;

namespace MontageTemplateEditor
{
    public partial class MontageTemplateEditorModel : EditorModel, IPublicInterface, IMontageTemplateEditorModel
    {
        /// <summary>
        /// The shape video edit mode button shows only while both the split graph bag and the clip
        /// property bag are visible.
        /// </summary>
        public bool IsShapeVideoEditModeBtnVisible
        {
            get { return IsSplitGraphPropertyBagVisible && IsClipPropertyBagVisible; }
        }

        /// <summary>
        /// Fills the aspect ratio lookup that maps translated labels to width/height ratios. The
        /// custom entry is added first with ratio 0, because GetAspectRatioString falls back to
        /// element 0 and GetAspectRatio treats index 0 as "no fixed ratio". Clear runs first so
        /// that a repeat call does not throw on duplicate keys.
        /// </summary>
        private void InitAspectRatioDictionary()
        {
            _aspectRatioDictionary.Clear();
            _aspectRatioDictionary.Add(StringTranslator.GetString("MontageTemplate.PropertyBag.AspectRatio_Customize"), 0);
            _aspectRatioDictionary.Add(StringTranslator.GetString("MontageTemplate.PropertyBag.AspectRatio_1X1"), 1);
            _aspectRatioDictionary.Add(StringTranslator.GetString("MontageTemplate.PropertyBag.AspectRatio_4X3"), 4.0 / 3.0);
            _aspectRatioDictionary.Add(StringTranslator.GetString("MontageTemplate.PropertyBag.AspectRatio_16X9"), 16.0 / 9.0);
            _aspectRatioDictionary.Add(StringTranslator.GetString("MontageTemplate.PropertyBag.AspectRatio_2X1"), 2);
        }

        /// <summary>
        /// Finds a label by matching the ratio within 0.01 rather than by exact equality, because
        /// ratios such as 16/9 are not exact in double. For example, 1.78 is 0.0022 from 1.7778 and
        /// returns the 16X9 label, while 1.5 matches nothing and returns the custom label.
        /// </summary>
        public string GetAspectRatioString(double aspectRatio)
        {
            // Returns null while the lookup has not been filled, so callers must handle a missing
            // label.
            if (_aspectRatioDictionary == null || _aspectRatioDictionary.Count == 0)
            {
                return null;
            }

            foreach (var item in _aspectRatioDictionary)
            {
                if (Math.Abs(item.Value - aspectRatio) < 0.01)
                {
                    return item.Key;
                }
            }

            return _aspectRatioDictionary.ElementAt(0).Key;
        }

        /// <summary>
        /// Maps a list index to its ratio by dictionary order. Index 0 (custom) and any index
        /// outside the list both return 0. For example, index 3 returns 16/9, about 1.7778.
        /// </summary>
        public double GetAspectRatio(int index)
        {
            if (index <= 0 || index >= _aspectRatioDictionary.Count)
            {
                return 0;
            }
            return _aspectRatioDictionary.ElementAt(index).Value;
        }

        /// <summary>
        /// Property changes are dropped while document updates are disabled, so the view is not
        /// told about ratio changes made during internal updates.
        /// </summary>
        private void OnSplitGraphAspectRatioChange(ValuePropertyBase sender, string propertyName)
        {
            if (IsUpdateDocumentEnable == false)
            {
                return;
            }

            OnPropertyChanged("SplitGraphAspectRatio");
        }

        public IRichLibraryModel CompactLibraryModel
        {
            get { return _compactLibraryModel; }
        }

        /// <summary>
        /// Opens executed library items in a nested editor. Document-type assets are filtered out
        /// first, and nothing opens when the Scenes view is active or when no items remain.
        /// </summary>
        private void OnBrowserItemExecute(object sender, BrowserItemExecuteEventArgs e)
        {
            // check if it is in Scenes tab, then don not open template
            if (_compactLibraryModel.LibraryModel.IsScenesViewActive)
            {
                return;
            }

            var assetRegistry = PublicInterface.Get<IAssetTypeRegistry>();
            if (assetRegistry != null)
            {
                // Walks the list backwards so that RemoveAt does not shift the items still to be
                // checked.
                for (var i = e.ExecutedDbObjects.Count - 1; i >= 0; --i)
                {
                    if (assetRegistry.IsDocumentAsset(e.ExecutedDbObjects[i].Record.AssetType))
                    {
                        e.ExecutedDbObjects.RemoveAt(i);
                    }
                }
            }

            if (e.ExecutedDbObjects.Count == 0)
            {
                return;
            }

            var editorModelManager = PublicInterface.Get<IEditorModelManager>();
            if (editorModelManager != null)
            {
                var editorModel =
                    editorModelManager.GetEditorModel(e.ExecutedDbObjects, null, null);

                if (editorModel == null)
                {
                    return;
                }

                //To reuse library from this editor.
                var nav = _compactLibraryModel.CreateContextNavigator();
                editorModel.SetContextNavigationModel(nav, true);

                // A reused editor model may already be initialized, so Initialize runs only once
                // per model.
                if (!editorModel.IsInitialized)
                {
                    editorModel.Initialize(default(MVCInfo));
                }
                AddNestedEditorModel(editorModel);
            }
        }

        public IPanZoomModel PanZoomModel
        {
            get { return _panZoomModel; }
        }

        public IPreviewMediaPlayerModel PreviewModel
        {
            get { return _previewModel; }
        }

        public IEditorBottomBarModel EditorBottomBarModel
        {
            get { return _editorBBModel; }
        }

        /// <summary>
        /// Routes preview player property changes by name. OriginalSize resets the clip size
        /// limits, StartPos/EndPos recompute the preview duration, and IsPlaying/Position update
        /// graph selection and keyframe state.
        /// </summary>
        private void OnPreviewModelChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "OriginalSize")
            {
                // The pan/zoom model needs the source size to compute its scaling. The size
                // properties are then given the frame size as their defaults, with limits from
                // MinClipSizeValue to 200.
                _panZoomModel.OriginalContentSize = _previewModel.OriginalSize;
                var sizeH = TheClipPropertyBag.GetProperty(EnumHelper.GetStringValue(PropertyID.SizeH)) as ValuePropertyDouble;
                var sizeV = TheClipPropertyBag.GetProperty(EnumHelper.GetStringValue(PropertyID.SizeV)) as ValuePropertyDouble;
                sizeH.MinRange = MinClipSizeValue;
                sizeV.MinRange = MinClipSizeValue;
                sizeH.MaxRange = 200;
                sizeV.MaxRange = 200;
                sizeH.Default = _previewModel.OriginalSize.Width;
                sizeV.Default = _previewModel.OriginalSize.Height;
                RefreshValuePropertyBag();
            }

            if (e.PropertyName == "StartPos" || e.PropertyName == "EndPos")
            {
                // _PreviewDuration is the length of the preview range (EndPos - StartPos). The
                // section operations do nothing while it is 0, and UpdateSectionProperties skips
                // its notifications while it is 0 or less.
                _PreviewDuration = (double)(_previewModel.EndPos - _previewModel.StartPos);
                UpdateSectionProperties();
                // Returns early, so a range change never falls through to the playback and
                // position handling below.
                return;
            }

            if (e.PropertyName == "IsPlaying")
            {
                // Input properties stop refreshing while playback runs and resume when it stops.
                foreach (InputValueproperty inputProperty in _inputPropList)
                {
                    inputProperty.RefreshEnable = !PreviewModel.IsPlaying;
                }

                // After playback stops, the selected graph is re-picked at the current time, but
                // only when a graph selection exists (SelectIndex >= 0).
                if (!PreviewModel.IsPlaying)
                {
                    if (SelectIndex >= 0)
                    {
                        SelectedGraph = GetSplitGraphAtCurrentTime();
                    }
                    RefreshPipItems();
                    OnPropertyChanged("ExternSplitGraph");
                }
            }
            else if (e.PropertyName == "Position")
            {
                if (Keyframes != null)
                {
                    // The keyframe list's playhead is kept relative to the preview start, matching
                    // formatter time.
                    Keyframes.PlayerPos = PreviewModel.Position - PreviewModel.StartPos;
                }

                // While the player is playing, position ticks skip the selection and
                // picture-in-picture refresh; they still update the playhead and
                // CanToggleKeyframe.
                if (!PreviewModel.IsPlaying)
                {
                    if (SelectIndex >= 0)
                    {
                        SelectedGraph = GetSplitGraphAtCurrentTime();
                    }
                    RefreshPipItems();
                    OnPropertyChanged("ExternSplitGraph");
                }

                OnPropertyChanged("CanToggleKeyframe");
            }
        }

        private void OnPanZoomModelChanged(object sender, PropertyChangedEventArgs e)
        {
            // Canvas size and scroll bar notifications are raised only after the pan/zoom
            // calculator is initialized, so bindings never read values from an uninitialized
            // calculator.
            if (_panZoomModel != null && _panZoomModel.PnZCal != null && _panZoomModel.PnZCal.IsInitialized)
            {
                this.OnPropertyChanged("PanZoomModelChange");
                this.OnPropertyChanged("PreviewCanvasWidth");
                this.OnPropertyChanged("PreviewCanvasHeight");
                this.OnPropertyChanged("PreviewScrollBarVis");
            }
        }

        #region //Timeline
        /// <summary>
        /// Length of the timeline's visible range. Change notification is raised only when the
        /// value actually changes.
        /// </summary>
        public double VisibleTimespan
        {
            get { return _VisibleTimespan; }

            set
            {
                if (_VisibleTimespan != value)
                {
                    _VisibleTimespan = value;
                    this.OnPropertyChanged("VisibleTimespan");
                }
            }
        }

        public double VisibleStartTime
        {
            get { return _VisibleStartTime; }

            set
            {
                if (_VisibleStartTime != value)
                {
                    _VisibleStartTime = value;
                    this.OnPropertyChanged("VisibleStartTime");
                }
            }
        }

        /// <summary>
        /// Sets the visible timeline range to the sequence's clip in point and clip duration, so
        /// the timeline shows the whole template.
        /// </summary>
        private void UpdatePreviewRange()
        {
            VisibleStartTime = _sequence.ClipIn;
            VisibleTimespan = _sequence.ClipDuration;
        }
        #endregion

        public VideoFormat VideoFormat
        {
            get { return _videoFormat; }
            set { _videoFormat = value; }
        }

        /// <summary>
        /// Changing the source object reloads the input property list when the document contains
        /// that object. It then runs a prepare-for-editing command on the new ID whenever a
        /// document is open, with Simulate false so the document is changed. Setting the same ID
        /// again does nothing.
        /// </summary>
        private ID SourceID
        {
            get { return _sourceID; }
            set
            {
                if (value != _sourceID)
                {
                    _sourceID = value;

                    if (_document != null)
                    {
                        var sourceObject = _document.GetObject(_sourceID);
                        if (sourceObject != null)
                        {
                            LoadInputPropList();
                        }

                        var reg = PublicInterface.Get<ICommandRegistry>();
                        if (reg != null)
                        {
                            var cmd = reg.CreateCommand<IMontagePrepareForEditingCommand>();
                            if (cmd != null)
                            {
                                cmd.TargetObjectId = _sourceID;

                                cmd.Simulate = false;
                                CommandSequence.Execute(cmd);
                            }
                        }
                    }
                }
            }
        }

        public ITrack GetParentTrack()
        {
            return _parentTrack;
        }

        public void SetParentTrack(ITrack track)
        {
            _parentTrack = track;
        }

        public ISequence Sequence
        {
            get { return _sequence; }
            set { _sequence = value; }
        }

        public ISequence GetParentSequence()
        {
            return _parentSequence;
        }

        public void SetParentSequence(ISequence Sequence)
        {
            _parentSequence = Sequence;
        }

        public bool ParentTrackDisabled
        {
            get { return _ParentTrackDisabled; }
            set
            {
                if (_ParentTrackDisabled != value)
                {
                    _ParentTrackDisabled = value;
                    OnPropertyChanged("ParentTrackDisabled");
                }
            }
        }

        public IDocument Document
        {
            get { return _document; }
        }

        /// <summary>
        /// Unhooks the change handler before dropping the reference, so a closed document can no
        /// longer call back into this model.
        /// </summary>
        private void CloseDocument()
        {
            if (_document != null)
            {
                _document.Changed -= OnDocumentChanged;
            }

            _document = null;
        }

        //The method may be called more than once
        public void SetDocument(IDocument document, ID sourceID)
        {
            // CloseDocument runs first so that repeat calls never leave more than one Changed
            // handler attached.
            CloseDocument();

            if (document == null)
            {
                return;
            }

            _document = document;

            IBaseClip sourceClip = null;

            if (_document != null)
            {
                // Refresh runs before the handler is attached and before the input properties are
                // loaded, so they are read from current document state.
                _document.Refresh();
                _document.Changed += OnDocumentChanged;
                LoadInputPropList();
            }

            SetClip(sourceClip);
            // The editor name is set only when it is still empty, so a later SetDocument call does
            // not rename the editor. The document name is used if it has one, otherwise the file
            // name without its path.
            if (String.IsNullOrEmpty(Name))
            {
                if (!String.IsNullOrEmpty(document.Name))
                {
                    SetEditorName(document.Name);
                }
                else
                {
                    SetEditorName(Path.GetFileName(document.FileName));
                }
            }

            if (_previewModel != null)
            {
                // The preview is pointed at the sequence and rewound to 0 each time a document is
                // set.
                _previewModel.SetClip(_sequence);
                _previewModel.Seek(0);
            }

            UpdatePreviewRange();
        }

        //called from worker thread
        private void OnDocumentChanged(object sender, DocumentChangedEventArgs e)
        {
            // The handler checks the sender against the current document and re-checks on the UI
            // thread. A document replaced or closed in the meantime is ignored, because the posted
            // callback finds a different _document.
            var document = sender as IDocument;
            if (document != null && _document == document)
                if (_uiDispatcher != null)
                    _uiDispatcher.BeginInvoke(DispatcherPriority.Send,
                        new OnDocumentChangedDelegate(OnDoucmentChangedUIThread), document, e);
        }

        /// <summary>
        /// Applies a document change on the UI thread. A null result from Refresh means there is
        /// nothing to apply.
        /// </summary>
        private void OnDoucmentChangedUIThread(IDocument Document, DocumentChangedEventArgs e)
        {
            if (_document == null || _document != Document)
            {
                return;
            }

            var objectChanges = Document.Refresh();
            if (objectChanges == null)
            {
                return;
            }

            // When the sequence duration differs from the stored one, the document is set again
            // from the sequence's object ID, which reloads the preview and resets the visible
            // range. The remaining refresh steps still run afterwards.
            if (DocumentDuration != _sequence.ClipDuration)
            {
                DocumentDuration = _sequence.ClipDuration;
                SetDocument(_document, _sequence.ObjectId);
            }

            LoadInputPropList();

            SetSelectGraph();

            RefreshPipItems();

            // get new format
            if (_sequence != null && _sequence.Valid == true)
            {
                // The video format is read from the sequence's source info at time 0, so formats
                // that change later in the sequence are not seen here.
                var res = _sequence.As<IResolution>();

                if (res != null)
                {
                    VideoSourceInfo info;

                    res.GetVideoSourceInfo(new MTime(0), out info);
                    VideoFormat = info.VideoFormat;
                }
            }

            UpdateKeyFrames();

            OnPropertyChanged(nameof(Dirty));

            // The used-media state is refreshed through the library model, the UI dispatcher and
            // _documentCS.
            Braveren.RenroTia.Api.UsedMediaAsync.RefreshUsedMediaAsync(Document, _compactLibraryModel, _uiDispatcher, _documentCS);
        }

        protected bool DoCommandExecute(Braveren.AppFramework.ICommand cmd)
        {
            return DoCommandExecute(cmd, false);
        }

        /// <summary>
        /// In async mode the command is only queued, and true is returned without knowing whether
        /// it will succeed. The synchronous path returns the result of CommandSequence.Execute.
        /// </summary>
        protected bool DoCommandExecute(Braveren.AppFramework.ICommand cmd, bool bAsync)
        {
            if (bAsync)
            {
                CommandSequence.ExecuteAsync(cmd, null, null);
                return true;
            }
            else
            {
                return CommandSequence.Execute(cmd);
            }
        }

        #region //Section operation

        /// <summary>
        /// Formatter time counts from the preview's StartPos and UI time is absolute. For example,
        /// with StartPos 5, UI time 7 is formatter time 2. FormatterToUITime below is the inverse.
        /// </summary>
        MTime UIToFormatterTime(MTime uitime)
        {
            return uitime - _previewModel.StartPos;
        }

        MTime FormatterToUITime(MTime formattertime)
        {
            return formattertime + _previewModel.StartPos;
        }

        /// <summary>
        /// Rebuilds the section boundaries as [0, interior times..., markout - markin] and builds
        /// sectionadjust as one flag per point, with both ends fixed at false. For example, with
        /// markin 0, markout 10 and times {2, 8}, the points are [0, 2, 8, 10] and the flags are
        /// [false, adjustable(0), adjustable(1), false].
        /// </summary>
        void UpdateSections()
        {
            var obj = _document.GetObject(_sourceID);
            if (obj.Is<IAccessProperty>())
            {
                var prop = obj.As<IAccessProperty>();
                var inputs = prop.GetInputs(SourceCategories.Background);

                sectionpoints.Clear();
                sectionpoints.Add(0);

                if (inputs != null)
                {
                    // Interior times are read only while a preview with a positive range exists;
                    // otherwise the list stays [0, length].
                    if (_previewModel != null && _PreviewDuration > 0)
                    {
                        var times = inputs.SectionTimes(_markin, _markout);

                        if (times != null && times.Length > 0)
                        {
                            sectionpoints.InsertRange(1, times);
                        }
                    }
                }

                sectionpoints.Add(_markout - _markin);

                sectionadjust.Clear();
                sectionadjust.Add(false);

                if (inputs != null)
                {
                    if (_previewModel != null && _PreviewDuration > 0)
                    {
                        // Interior flags are added only when there are interior points, so
                        // sectionadjust stays the same length as sectionpoints.
                        if (sectionpoints.Count > 2)
                        {
                            for (var i = 0; i < sectionpoints.Count - 2; ++i)
                            {
                                sectionadjust.Add(inputs.GetSectionAdjustable(i));
                            }
                        }
                    }
                }
                sectionadjust.Add(false);
            }

            UpdateSectionProperties();
        }

        /// <summary>
        /// Raises change notifications for every section property at once, and none while the
        /// preview range is not positive.
        /// </summary>
        void UpdateSectionProperties()
        {
            if (_PreviewDuration <= 0)
            {
                return;
            }
            OnPropertyChanged("HasIntro");
            OnPropertyChanged("IntroStartTime");
            OnPropertyChanged("IntroDuration");
            OnPropertyChanged("HasEmphasis");
            OnPropertyChanged("EmphasisStartTime");
            OnPropertyChanged("EmphasisDuration");
            OnPropertyChanged("HasExtro");
            OnPropertyChanged("ExtroStartTime");
            OnPropertyChanged("ExtroDuration");
            OnPropertyChanged("IsIntroAdjustable");
            OnPropertyChanged("IsEmphasisAdjustable");
            OnPropertyChanged("IsExtroAdjustable");
        }

        /// <summary>
        /// Sets section index to start at newstart and run for newduration; an Unassigned argument
        /// keeps the current value. It then puts all points back in order, keeps each inside
        /// 0..length, and enforces a minimum section length. Returns false only when index or index
        /// + 1 is outside the list.
        /// </summary>
        bool _UpdateSection(int index, MTime newstart, MTime newduration)
        {
            int i0 = index;
            int i1 = index + 1;

            if (i0 < 0 || i0 >= sectionpoints.Count || i1 < 0 || i1 >= sectionpoints.Count)
            {
                return false;
            }

            MTime length = _markout - _markin;

            MTime minduration = MTime.Zero;
            if (_previewModel != null && _previewModel.M_Player != null)
            {
                if (_previewModel.M_Player.FrameLength.IsAssigned)
                {
                    // The minimum section length is three frames. If all sections cannot fit at
                    // that length, it becomes an equal share of the length, aligned to frames. For
                    // example, with a frame length of 1, three sections and a length of 6, the
                    // check 9 > 6 lowers the minimum to 2.
                    minduration = _previewModel.M_Player.FrameLength * 3;
                    if (minduration * (sectionpoints.Count - 1) > length)
                    {
                        minduration = length / (sectionpoints.Count - 1);
                        minduration.Align(_previewModel.M_Player.FrameLength);
                    }
                }
            }

            if (newstart == MTime.Unassigned)
            {
                newstart = sectionpoints[i0];
            }
            else
            {
                // A new start is given in UI time. It is clamped to the preview range and then
                // converted to formatter time.
                if (newstart < _previewModel.StartPos)
                {
                    newstart = _previewModel.StartPos;
                }
                else if (newstart > _previewModel.EndPos)
                {
                    newstart = _previewModel.EndPos;
                }

                newstart = UIToFormatterTime(newstart);
            }

            // A section cannot start before the previous boundary.
            if (i0 > 0 && newstart < sectionpoints[i0 - 1])
            {
                newstart = sectionpoints[i0 - 1];
            }

            if (newduration == MTime.Unassigned)
            {
                // The duration is taken from the current points before they change, so moving a
                // start shifts the whole section instead of resizing it.
                newduration = sectionpoints[i1] - sectionpoints[i0];
            }

            sectionpoints[i0] = newstart;
            sectionpoints[i1] = newstart + newduration;

            for (var i = 0; i < sectionpoints.Count; ++i)
            {
                if (sectionpoints[i] < 0)
                {
                    sectionpoints[i] = (MTime) 0;
                }

                if (sectionpoints[i] > length)
                {
                    sectionpoints[i] = length;
                }
            }

            // Pushes each later boundary up to its predecessor, so the points never decrease.
            for (var i = 0; i < sectionpoints.Count - 2; ++i)
            {
                if (sectionpoints[i + 1] < sectionpoints[i])
                {
                    sectionpoints[i + 1] = sectionpoints[i];
                }
            }

            // The forward pass widens short sections toward the end. If that pushes the last point
            // past length, the backward pass pins it to length and moves earlier points down;
            // point 0 is never moved. Example: points [0,2,8,10], length 10, minimum 3, start of
            // index 2 moved to 9.5. The forward pass gives [0,3,9.5,12.5], and the backward pass
            // gives [0,3,7,10].
            if (minduration > MTime.Zero)
            {
                for (var i = 0; i < sectionpoints.Count - 1; ++i)
                {
                    if (sectionpoints[i + 1] - sectionpoints[i] < minduration)
                    {
                        sectionpoints[i + 1] = sectionpoints[i] + minduration;
                    }
                }

                if (sectionpoints[sectionpoints.Count - 1] > length)
                {
                    sectionpoints[sectionpoints.Count - 1] = length;
                    for (var i = sectionpoints.Count - 2; i > 0; --i)
                    {
                        if (sectionpoints[i + 1] - sectionpoints[i] < minduration)
                        {
                            sectionpoints[i] = sectionpoints[i + 1] - minduration;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Moves a section's start and keeps its duration. bChanging is passed on as the command's
        /// Simulate flag.
        /// </summary>
        public void UpdateSectionStart(int index, MTime newstart, bool bChanging)
        {
            if (_PreviewDuration == 0)
            {
                return;
            }

            if (_UpdateSection(index, newstart, MTime.Unassigned))
            {
                InvokeSetSectionCommand(bChanging);
            }
        }

        public void UpdateSectionDuration(int index, MTime newduration, bool bChanging)
        {
            if (_PreviewDuration == 0)
            {
                return;
            }

            if (_UpdateSection(index, MTime.Unassigned, newduration))
            {
                InvokeSetSectionCommand(bChanging);
            }
        }

        public void UpdateSectionStartAndDuration(int index, MTime newstart, MTime newduration, bool bChanging)
        {
            if (_PreviewDuration == 0)
            {
                return;
            }

            if (_UpdateSection(index, newstart, newduration))
            {
                InvokeSetSectionCommand(bChanging);
            }
        }

        public bool HasSections
        {
            // HasIntro and HasEmphasis both need more than two points, so HasSections is true
            // exactly when at least one interior boundary exists.
            get { return HasIntro || HasEmphasis || HasExtro; }
        }

        public bool HasIntro
        {
            get { return sectionpoints.Count > 2; }
        }

        /// <summary>
        /// Section starts are returned in UI time. Durations are differences between points, so
        /// they need no offset.
        /// </summary>
        public double IntroStartTime
        {
            get { return HasIntro ? FormatterToUITime(sectionpoints[0]) : 0; }
        }

        public double IntroDuration
        {
            get { return HasIntro ? sectionpoints[1] - sectionpoints[0] : 0; }
        }

        public bool HasEmphasis
        {
            get { return sectionpoints.Count > 2; }
        }

        public double EmphasisStartTime
        {
            get { return HasEmphasis ? FormatterToUITime(sectionpoints[1]) : 0; }
        }

        public double EmphasisDuration
        {
            get { return HasEmphasis ? sectionpoints[2] - sectionpoints[1] : 0; }
        }

        public bool HasExtro
        {
            // An extro exists only with a fourth point, i.e. two interior boundaries such as [0,
            // 2, 8, 10].
            get { return sectionpoints.Count > 3; }
        }

        public double ExtroStartTime
        {
            get { return HasExtro ? FormatterToUITime(sectionpoints[2]) : 0; }
        }

        public double ExtroDuration
        {
            get { return HasExtro ? sectionpoints[3] - sectionpoints[2] : 0; }
        }

        public bool IsIntroAdjustable
        {
            // sectionadjust[1] and [2] hold the flags read for interior boundaries 0 and 1. The
            // emphasis can be adjusted only when both the intro and the extro can.
            get { return HasIntro && HasEmphasis && sectionadjust.Count > 1 && sectionadjust[1]; }
        }

        public bool IsExtroAdjustable
        {
            get { return HasExtro && HasEmphasis && sectionadjust.Count > 2 && sectionadjust[2]; }
        }

        public bool IsEmphasisAdjustable
        {
            get { return IsExtroAdjustable && IsIntroAdjustable; }
        }

        /// <summary>
        /// Sends only the interior boundaries, without the fixed 0 and length, together with the
        /// mark range. For example, [0, 2, 8, 10] sends {2, 8}. The command runs only if
        /// TryLockContext succeeds, so a locked context silently drops the update.
        /// </summary>
        void InvokeSetSectionCommand(bool bSimulate)
        {
            if (!HasSections || _previewModel == null)
            {
                return;
            }

            var tempintro = new List<MTime>();
            for (var i = 1; i < sectionpoints.Count - 1; ++i)
            {
                tempintro.Add(sectionpoints[i]);
            }

            var reg = PublicInterface.Get<ICommandRegistry>();
            if (reg == null)
            {
                return;
            }

            var cmd = reg.CreateCommand<IMontageSetSectionsCommand>();

            if (cmd == null)
            {
                return;
            }
            cmd.Times = tempintro.ToArray();
            cmd.MarkIn = _markin;
            cmd.MarkOut = _markout;
            cmd.TargetObjectId = _sourceID;

            cmd.Simulate = bSimulate;
            if (CommandSequence.TryLockContext(cmd))
            {
                CommandSequence.Execute(cmd);
            }
        }

        #endregion

        #region //Keyframe

        public bool IsGraphOrClipSelected
        {
            get
            {
                // True when a split graph is selected or picture-in-picture editing is on.
                var selectedGraph = SelectedGraph != null;
                return selectedGraph || PipEditEnable;
            }
        }

        public bool CanEditKeyFrames
        {
            get
            {
                // Keyframe editing is gated first by a feature check and only then by the
                // selection.
                var pixieHandler = PublicInterface.Get<IPixieHandler>();
                if (!pixieHandler.IsFeatureEnabled(PixieFeatureenum.MT_SplitGraph_KeyframeEditing))
                {
                    return false;
                }

                return IsGraphOrClipSelected;
            }
        }

        public bool KeyframesEnabled
        {
            get { return _keyframesEnabled; }

            // The flag is stored and announced only when the command reports a change, so a failed
            // command leaves the toggle as it was. In PipEdit mode the command targets the track
            // chosen by Inspector_SelectedIndex, at clip 0.
            set
            {
                if (_keyframesEnabled != value)
                {
                    bool modified;
                    if (PipEditEnable)
                    {
                        var commandType = value
                            ? ClipPropertyKeyFrameCommandType.EnableKeyFrame
                            : ClipPropertyKeyFrameCommandType.DisableKeyFrame;
                        modified = ExecutePropertyKeyFrameCommand(_trackIndexList[Inspector_SelectedIndex], 0, commandType);
                    }
                    else
                    {
                        var keyframeActionType = value ? SplitGraphKeyFrameOperator.EnableKeyFrame : SplitGraphKeyFrameOperator.DisableKeyFrame;
                        modified = SplitGraphKeyFrameCommandExecute(keyframeActionType);
                    }
                    if (modified)
                    {
                        _keyframesEnabled = value;
                        OnPropertyChanged("KeyframesEnabled");
                    }
                }
            }
        }

        public KeyframedParametersList Keyframes => _Keyframes;

        /// <summary>
        /// Finds the keyframe-carrying parameter for the current selection, publishes whether
        /// keyframes are enabled, and rebuilds the keyframe list shown in the view. The inspector
        /// selection is checked first; the split graph selection is used only when there is no
        /// inspector selection.
        /// </summary>
        void UpdateKeyFrames()
        {
            IParameter selectedGraph_KeyframeTime_parameter = null;
            double sequenceDuration = _duration; // Align GUI toolbar loop range to the Clip duration of overall transition Montage Template.
            if (Inspector_SelectedIndex >= 0)
            {
                // For an inspector selection, the parameter is the Time parameter of the track's
                // operator effect on clip 0. The loop range becomes the duration of that track's
                // clip 0 instead of the whole template.
                var selectedGraph_trackIndex = _trackIndexList[_inspector_SelectedIndex];
                var selectedGraph_track = Sequence.GetTrack(selectedGraph_trackIndex);
                if ((selectedGraph_track != null) && (selectedGraph_track.GetClipCount() > 0))
                {
                    var propOperator = SequenceHelper.GetEffectProperty(_sequence, selectedGraph_trackIndex, 0, PropertyEffectID.Operator);
                    if (propOperator != null)
                    {
                        selectedGraph_KeyframeTime_parameter = propOperator.GetParameter((int)PropertyIndexes.Time);
                    }
                    sequenceDuration = selectedGraph_track.GetDuration(0);
                }
            }
            else if (SelectedGraph != null)
            {
                if (SelectIndex >= 0)
                {
                    // ------ get the SplitGraph track ------
                    for (uint trackIndex = 0; trackIndex < _sequence.GetTrackCount(); trackIndex++)
                    {
                        var track = _sequence.GetTrack(trackIndex);
                        foreach (IEffect effect in track.Effects)
                        {
                            var prop = effect.GetProperty(effect.Categories);
                            if (prop != null)
                            {
                                if (prop.ID.Operator.Equals(SplitGraphOperatorID.Operator))
                                {
                                    prop.Duration = _duration.Align(VideoFormat.FrameLength);
                                    var objValue = prop.GetParameter((int)PropertyIndexes.SplitGraph_ShapeIndex).InterpolatedValue(0);
                                    if ((objValue as TypedParameterValue<int>).Value == SelectedGraph.GraphID)
                                    {
                                        selectedGraph_KeyframeTime_parameter =
                                            prop.GetParameter((int)PropertyIndexes.SplitGraph_KeyFramesEnabled);
                                        break;
                                    }
                                }
                            }
                        }
                        // The inner break leaves only the effect loop, so the parameter is checked
                        // again here to stop the track scan as well.
                        if (selectedGraph_KeyframeTime_parameter != null)
                        {
                            break;
                        }
                    }
                }
            }

            // get keyframe state
            _keyframesEnabled = selectedGraph_KeyframeTime_parameter != null && selectedGraph_KeyframeTime_parameter.KeyframesEnabled;
            OnPropertyChanged("KeyframesEnabled");

            // update them
            if (!KeyframesEnabled)
            {
                return;
            }

            var keyframeList = new KeyframeList();
            // The curve colour comes from the application's skin brush resource.
            var color = Application.Current.Resources["Skin02_PZKeyCurvenormal_Brush"] as Brush;
            keyframeList.Properties.ParameterColor = (color as SolidColorBrush).Color;

            foreach (var keyframe in selectedGraph_KeyframeTime_parameter.Keyframes)
            {
                var item = new KeyframeListItem(keyframe);
                keyframeList.Add(item);
            }

            var keyframedParametersList = new KeyframedParametersList();
            keyframedParametersList.FrameLength = VideoFormat.FrameLength;
            keyframedParametersList.Add(keyframeList);

            _Keyframes.LoadNewList(keyframedParametersList);
            // The effect duration set on the list defines the range that keyframe navigation works
            // within.
            _Keyframes.PlayerPos = PreviewModel.Position;
            _Keyframes.EffectDuration = new MTime(sequenceDuration);

            OnPropertyChanged("Keyframes");
        }

        public System.Windows.Input.ICommand ToggleKeyframeCommand => _ToggleKeyframeCommand;

        /// <summary>
        /// Acts as a toggle: with no keyframe selected at the playhead it adds one, otherwise it
        /// deletes the selected one.
        /// </summary>
        void ToggleKeyframeCommandExecute(object parameter)
        {
            if (Keyframes.Properties.SelectedKeyframeList == null || Keyframes.Properties.SelectedKeyframeList.Properties.SelectedKeyframe == null)
            {
                AddKeyframeCommandExecute(parameter);
            }
            else
            {
                DeleteKeyframeCommandExecute(parameter);
            }
        }

        /// <summary>
        /// In PipEdit mode the keyframe goes to clip 0 of the inspector's track; otherwise the
        /// split graph command is used.
        /// </summary>
        void AddKeyframeCommandExecute(object parameter)
        {
            if (PipEditEnable)
            {
                ExecutePropertyKeyFrameCommand(_trackIndexList[Inspector_SelectedIndex], 0, ClipPropertyKeyFrameCommandType.AddKeyFrame);
                return;
            }
            SplitGraphKeyFrameCommandExecute(SplitGraphKeyFrameOperator.AddKeyFrame);
        }

        void DeleteKeyframeCommandExecute(object parameter)
        {
            if (PipEditEnable)
            {
                ExecutePropertyKeyFrameCommand(_trackIndexList[Inspector_SelectedIndex], 0,
                    ClipPropertyKeyFrameCommandType.DeleteKeyFrame);
                return;
            }
            SplitGraphKeyFrameCommandExecute(SplitGraphKeyFrameOperator.DeleteKeyFrame);
        }

        public System.Windows.Input.ICommand NextKeyframeCommand => _NextKeyframeCommand;

        void NextKeyframeCommandExecute(object Parameter)
        {
            Keyframes.NextKeyframe();
        }

        public System.Windows.Input.ICommand PrevKeyframeCommand => _PrevKeyframeCommand;

        void PrevKeyframeCommandExecute(object Parameter)
        {
            Keyframes.PrevKeyframe();
        }

        void CopyKeyframeCommandExecute(object Parameter)
        {
            // Only the preview position is recorded as the copy time; no keyframe values are
            // copied here.
            _keyFrameCopyTime = PreviewModel.Position;
        }

        #endregion
    }
}
