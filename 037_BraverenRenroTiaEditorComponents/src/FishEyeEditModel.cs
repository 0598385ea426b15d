/*
 * Edits the fisheye-to-panorama conversion effect on one timeline clip: it holds the target
 * document, track and clip, reads the clip's panorama effect parameters, and exposes seek, play
 * and keyframe commands to the editor view. SetTarget and undo/redo document changes both go
 * through RefreshFishParam, which recomputes the clip time range and mark-in, finds the effect's
 * operator property and reloads the keyframe list. Times are converted between three scales:
 * transport position (source time), timeline position (CurPosition), and clip-relative time used
 * by keyframes and parameters. When the user moves a fisheye circle in the capture frame model,
 * the new centers and radius are sent back as an interpolation command through the command
 * sequence.
 */
using System; 
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;

using Drawing = System.Drawing;
using ICommand = System.Windows.Input.ICommand;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.Api.MovieEditor;
using Braveren.TaltaNia;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using System.Windows.Threading;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// FishEyeEditModel.
    /// It is use to control the FishEye Edit Component.
    /// </summary>
    public class FishEyeEditModel: GenericPreviewModel, IVideo360Model
    {
        /// <summary>
        /// Keyframe list shown by the view and exposed through Keyframes; its times are
        /// clip-relative. The constructor replaces this instance before wiring it to the commands.
        /// </summary>
        public KeyframedParametersList _keyframes = new KeyframedParametersList();

        /// <summary>
        /// Keyframe commands handed to the view; the add and delete ones are also given to the
        /// keyframe list so it can create or remove keys itself.
        /// </summary>
        private ModelCommand _NextKeyframeCommand, _PrevKeyframeCommand, _AddKeyframeCommand, _DelKeyframeCommand, _ToggleKeyframeCommand;
        /// <summary>
        /// Starts true and is turned off only while the selected keyframe sits at clip time zero.
        /// </summary>
        private bool        _toggleKeyframeEnabled = true;

        #region Constructors
        
        public FishEyeEditModel()
        {
            // Everything is built inside a GBMess scope tagged for editor-open performance, so the
            // constructor's cost is reported as a single measured block.
            using (new GBMess(Braveren.AppFramework.DebugUser.Perf.Misc.OpenEditor, "FishEyeEditModel()"))
            {
                // Transport commands are created before the nested pan/zoom model; their handlers
                // rely only on state that SetTarget fills in later.
                _seekCmd = new ModelCommand(new ModelCommandExecute(this.ExecuteSeek), null);
                _keyframeSeekCmd = new ModelCommand(new ModelCommandExecute(this.ExecuteKeyframeSeek), null);
                _typeSeekCmd = new ModelCommand(new ModelCommandExecute(this.ExecuteTypeSeek), null);
                _playCmd = new ModelCommand(new ModelCommandExecute(this.ExecutePlay), null);
                // The pan/zoom model is created through its interface and registered as a nested
                // model, and is then set to fit the content with no margin.
                _panZoomModel = ClassTypeImplementingInterface.CreateInstance<IPanZoomModel>();

                AddNestedModel(_panZoomModel);

                M_PanZoomModel.PnZCal.FitMargin = new Thickness(0);
                M_PanZoomModel.PnZCal.ZoomMode = ZoomModes.Fit;

                // Stored for ModifyPanoramaInterpolationGALROZA; when it is null, that method
                // returns false and no effect edit is sent.
                _cmdRegistry = PublicInterface.Get<ICommandRegistry>();

                // Each keyframe command wraps one of the private handlers below, with no
                // can-execute delegate.
                _AddKeyframeCommand     = new ModelCommand(new ModelCommandExecute(this.AddKeyframeCommandExecute), null);
                _DelKeyframeCommand     = new ModelCommand(new ModelCommandExecute(this.DelKeyframeCommandExecute), null);
                _NextKeyframeCommand    = new ModelCommand(new ModelCommandExecute(this.NextKeyframeCommandExecute), null);
                _PrevKeyframeCommand    = new ModelCommand(new ModelCommandExecute(this.PrevKeyframeCommandExecute), null);
                _ToggleKeyframeCommand  = new ModelCommand(new ModelCommandExecute(this.ToggleKeyframeCommandExecute), null);

                // The list handles seeking and key creation/deletion through this model's
                // commands, so clicks in the keyframe view arrive back at KeyframeSeekCommand,
                // AddKeyframeCommand and DelKeyframeCommand.
                _keyframes = new KeyframedParametersList();
                _keyframes.SeekCommand = this.KeyframeSeekCommand;
                _keyframes.CreateKeyCommand = this.AddKeyframeCommand;
                _keyframes.DeleteKeyCommand = this.DelKeyframeCommand;
                // Keyframes are kept per parameter, not forced to the same times across
                // parameters; ModifyPanoramaInterpolationGALROZA sends SyncKeyframes = false to
                // match.
                _keyframes.IsSyncKeyframes = false;
            }
        }

        /// <summary>
        /// Implementation of the Shutdown method for the FishEyeEditModel class.
        /// </summary>
        public override bool Shutdown()
        {
            // Unhooks the document handler so a shut-down editor no longer reacts to document
            // changes; the method returns true in every case.
            if(_doc != null)
                _doc.Changed -= this.OnDocChanged;
            base.Shutdown();
            return true;
        }

        #endregion

        /// <summary>
        /// We handle the events "Keyframe commands" here.
        /// </summary>
        public ICommand NextKeyframeCommand
        {
            get { return _NextKeyframeCommand; }
        }
        /// <summary>
        /// Moves the keyframe list selection to the next keyframe; how the next one is chosen is up
        /// to the list.
        /// </summary>
        private void NextKeyframeCommandExecute(object Parameter)
        {
            _keyframes.NextNearestKeyframe();
        }

        public ICommand PrevKeyframeCommand
        {
            get { return _PrevKeyframeCommand; }
        }
        /// <summary>
        /// Moves the keyframe list selection to the previous keyframe; how it is chosen is up to
        /// the list.
        /// </summary>
        private void PrevKeyframeCommandExecute(object Parameter)
        {
            _keyframes.PrevNearestKeyframe();
        }

        public ICommand AddKeyframeCommand
        {
            get { return _AddKeyframeCommand; }
        }
        /// <summary>
        /// Adds a key for every parameter at the player's clip-relative position. A temporary list
        /// is rebuilt from the current effect parameters, so _panorama and _iop must already be set
        /// by RefreshFishParam. The final flag tells listeners that the preset is now custom.
        /// </summary>
        private void AddKeyframeCommandExecute(object Parameter)
        {
            KeyframedParametersList tempKFPList = GetTempKFPList();
            RefreshKeyframeList(ref tempKFPList, false);
            tempKFPList.AddKeyframeAtPosForAll(_keyframes.PlayerPos, _iop, false);
            OnPropertyChanged("ChangePresetToCustom");
        }
       
        public ICommand DelKeyframeCommand
        {
            get { return _DelKeyframeCommand; }
        }
        /// <summary>
        /// Deletes the keys of all parameters at the time of the keyframe selected in the main
        /// list, working on a fresh temporary copy like the add command does. A keyframe must be
        /// selected, because its Time is read with no null check.
        /// </summary>
        private void DelKeyframeCommandExecute(object Parameter)
        {
            KeyframedParametersList tempKFPList = GetTempKFPList();
            RefreshKeyframeList(ref tempKFPList, false);
            tempKFPList.DeleteKeyframeAtPosForAll(_keyframes.Properties.SelectedKeyframeList.Properties.SelectedKeyframe.Time, false);
            OnPropertyChanged("ChangePresetToCustom");
        }

        public ICommand ToggleKeyframeCommand 
        {
            get { return _ToggleKeyframeCommand; }
        }
        /// <summary>
        /// Acts as add when no keyframe is selected and as delete otherwise, so one button serves
        /// both actions.
        /// </summary>
        private void ToggleKeyframeCommandExecute(object parameter)
        {
            if (Keyframes.Properties.SelectedKeyframeList == null
                || Keyframes.Properties.SelectedKeyframeList.Properties.SelectedKeyframe == null)
                AddKeyframeCommandExecute(parameter);
            else
                DelKeyframeCommandExecute(parameter);
        }

        /// <summary>
        /// Builds an empty list that carries the effect id, clip duration, command sequence and
        /// seek settings of the main list; the callers then fill it with RefreshKeyframeList before
        /// editing it.
        /// </summary>
        private KeyframedParametersList GetTempKFPList()
        {
            KeyframedParametersList tempKFPList = new KeyframedParametersList();
            tempKFPList.EffectID = _panorama.ObjectId;
            // Duration is the clip length on the timeline; for example, Range_Start 10 and
            // Range_End 25 give 15.
            tempKFPList.EffectDuration = (MTime)(Range_End- Range_Start);
            tempKFPList.CommandSequence = CommandSequence;
            tempKFPList.SeekCommand = Keyframes.SeekCommand;
            tempKFPList.SeekOffset = Keyframes.SeekOffset;
            tempKFPList.FrameLength = Keyframes.FrameLength;
            return tempKFPList;
        }

        /// <summary>
        /// Rebuilds the list with one KeyframeList per effect parameter, each tagged with that
        /// parameter's ID. Each parameter's keyframes are added in order, each followed by its
        /// anchor points. With onlyFirstParameter true, only the first parameter's list is built.
        /// </summary>
        private void RefreshKeyframeList(ref KeyframedParametersList list, bool onlyFirstParameter)
        {
            KeyframedParametersList newList = new KeyframedParametersList();
            newList.FrameLength = M_Player.FrameLength;

            foreach (IParameter p in _iop.Parameters)
            {
                KeyframeList kfIndexList = new KeyframeList();
                kfIndexList.Properties.ParameterColor = Colors.White;
                kfIndexList.ParameterID = p.ID;

                // get normal keyframes and interpolatedanchors for list item
                IList<Keyframe> keyFrames = p.Keyframes; 
                // Each keyframe gives one normal item; a keyframe with anchor points also gives
                // one anchor item per point, placed right after it.
                foreach (Keyframe keyframe in keyFrames)
                {
                    Keyframe newKeyframe = new Keyframe(new ParameterPoint(keyframe.key.Value,
                                                        keyframe.key.Time + (MTime)Range_Start),
                                                        keyframe.AnchorPoints, keyframe.Interpolation, keyframe.TimeInterpolation);
                    
                    KeyframeListItem normalItem = new KeyframeListItem(keyframe);
                    kfIndexList.Add(normalItem);

                    if (keyframe.AnchorPoints != null)
                    {
                        foreach (ParameterPoint anchorPoint in keyframe.AnchorPoints)
                        {
                            KeyframeListItem anchorItem = new KeyframeListItem(keyframe, anchorPoint); // anchors are attached to their keys/keyframes
                            kfIndexList.Add(anchorItem);
                        }
                    }
                }

                newList.Add(kfIndexList);
                // Stops after the first parameter has been added, so the list then holds exactly
                // one parameter entry.
                if (onlyFirstParameter) break;
            }

            // update keyframe lists
            list.LoadNewList(newList);
        }

        /// <summary>
        /// Differs from the overload above in that all parameters' keyframes and anchors are merged
        /// into a single KeyframeList with no parameter ID set. RefreshFishParam uses this form for
        /// the main list shown by the view.
        /// </summary>
        private void RefreshKeyframeList(ref KeyframedParametersList list)
        {
            KeyframedParametersList newList = new KeyframedParametersList();
            newList.FrameLength = M_Player.FrameLength;

            KeyframeList kfIndexList = new KeyframeList();
            kfIndexList.Properties.ParameterColor = Colors.White;
           
            // Keyframes are appended parameter by parameter, so keys from different parameters
            // with the same time appear more than once in the merged list.
            foreach (IParameter p in _iop.Parameters)
            {
                // get normal keyframes and interpolatedanchors for list item
                IList<Keyframe> keyFrames = p.Keyframes;
                foreach (Keyframe keyframe in keyFrames)
                {
                    Keyframe newKeyframe = new Keyframe(new ParameterPoint(keyframe.key.Value,
                                                        keyframe.key.Time + (MTime)Range_Start),
                                                        keyframe.AnchorPoints, keyframe.Interpolation, keyframe.TimeInterpolation);
                    
                    KeyframeListItem normalItem = new KeyframeListItem(keyframe);
                    kfIndexList.Add(normalItem);

                    if (keyframe.AnchorPoints != null)
                    {
                        foreach (ParameterPoint anchorPoint in keyframe.AnchorPoints)
                        {
                            KeyframeListItem anchorItem = new KeyframeListItem(keyframe, anchorPoint); // anchors are attached to their keys/keyframes
                            kfIndexList.Add(anchorItem);
                        }
                    }
                }
            }

            newList.Add(kfIndexList);

            // update keyframe lists
            list.LoadNewList(newList);
        }

        /// <summary>
        /// On every transport position change, updates the keyframe cursor and scrubber, the
        /// delete/toggle state and the fisheye overlay for the new time.
        /// </summary>
        protected override void TransportPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.TransportPropertyChanged(sender, e);

            if (e.PropertyName == "Position")
            {
                // Player position in clip-relative time, aligned to the timeline frame; for
                // example, CurPosition 13 with Range_Start 10 gives 3.
                _keyframes.PlayerPos = new MTime(CurPosition - Range_Start).Align(TimelineModel.FrameLength);
                // During forward playback the scrubber is left alone, so it follows the timeline's
                // own updates and not every transport tick.
                if (M_Player.Player.State != PlayerStates.PlayFwd)
                    TimelineModel.ScrubberTime = (double)new MTime(CurPosition).Align(TimelineModel.FrameLength);
                // A keyframe selected at clip time zero cannot be deleted: the delete button is
                // hidden and the toggle is disabled. Any other selection, or no selection, turns
                // both back on.
                if (Keyframes.Properties.SelectedKeyframeList != null
                    && Keyframes.Properties.SelectedKeyframeList.Properties.SelectedKeyframe != null && (double)Keyframes.Properties.SelectedKeyframeList.Properties.SelectedKeyframe.Time == 0.0)
                {
                    Keyframes.IsDeleteVisible = System.Windows.Visibility.Collapsed;
                    this.ToggleKeyframeEnabled = false;
                }
                else
                {
                    Keyframes.IsDeleteVisible = System.Windows.Visibility.Visible;
                    this.ToggleKeyframeEnabled = true;
                }
                OnPropertyChanged("CurPosition");
                // Re-reads the interpolated parameters at the new time so the circles drawn on the
                // frame follow playback and seeking.
                RefreshFrame();
            }
        }

        public KeyframedParametersList Keyframes
        {
            get { return _keyframes; }
        }

        private void BasePlayerChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            IBasePlayerModel bp = sender as IBasePlayerModel;
            switch (e.PropertyName)
            {
                case "Position":
                    break;

                case "StartPos":
                    break;

                case "EndPos":
                    break;

                case "IsPlaying":
                    break;

                case "IsFullScreen":
                    break;
                default:
                    break;
            }
        }

        #region Publich Property
        /// <summary>
        /// Pan/zoom state for the preview; SetTarget sets its content size from the clip's video
        /// format.
        /// </summary>
        public IPanZoomModel M_PanZoomModel
        {
            get { return _panZoomModel; }
        }

        /// <summary>
        /// The play position
        /// </summary>
        public double CurPosition
        {
            get
            {
                // Maps the transport's source time to timeline time. For example, transport 5,
                // mark-in 2 and Range_Start 10 give 13; the setter reverses this, so 13 goes back
                // to 5.
                return (double)(M_Transport.Position - (MTime)_markIn + (MTime)Range_Start);
            }
            set
            {
                M_Transport.Position = (MTime)(value - Range_Start + _markIn);
            }
        }

        #endregion

        #region Command

        public ICommand KeyframeSeekCommand
        {
            get { return _keyframeSeekCmd; }
        }

        /// <summary>
        /// Takes a clip-relative time (a string, int or double) and turns it into timeline time
        /// before handing it to ExecuteSeek. For example, 3 with Range_Start 10 becomes 13, which
        /// ExecuteSeek turns into transport 5 when mark-in is 2. Any other parameter type is
        /// ignored.
        /// </summary>
        private void ExecuteKeyframeSeek(object parameter)
        {
            double dValue = 0;

            if (parameter is string)
            {
                dValue = System.Convert.ToDouble(parameter as string);
            }
            else if (parameter is int || parameter is double)
            {
                dValue = System.Convert.ToDouble(parameter);
            }
            else
            {
                return;
            }
            dValue = dValue + Range_Start;
            this.ExecuteSeek(dValue);
        }

        public ICommand SeekCommand
        {
            get { return _seekCmd; }
        }
        /// <summary>
        /// Takes a timeline time as a string, int or double and seeks the transport to the matching
        /// source time, the same mapping as the CurPosition setter. Any other parameter type does
        /// nothing.
        /// </summary>
        private void ExecuteSeek(object parameter)
        {
            double dValue = 0;

            if (parameter is string)
            {
                dValue = System.Convert.ToDouble(parameter as string);
            }
            else if (parameter is int || parameter is double)
            {
                dValue = System.Convert.ToDouble(parameter);
            }
            else
            {
                return;
            }
            dValue = dValue - Range_Start + _markIn;
            M_Transport.SeekCommand.Execute(dValue);
        }

        public ICommand TypeSeekCommand
        {
            get { return _typeSeekCmd; }
        }
        /// <summary>
        /// Step codes: 1 goes to the clip start, 2 moves back one frame, 3 moves forward one frame,
        /// and 4 goes to the clip end. Other integers fall through the switch with no effect.
        /// </summary>
        private void ExecuteTypeSeek(object parameter)
        {
            int nValue = 0;

            if (parameter is string)
            {
                nValue = System.Convert.ToInt32(parameter as string);
            }
            else if (parameter is int)
            {
                nValue = (int)parameter;
            }
            else
            {
                return;
            }

            switch(nValue)
            {
                case 1:
                    CurPosition = Range_Start;
                    break;

                case 2:
                    // Frame steps use the player's frame length and are not clamped to the clip
                    // range, so stepping back from Range_Start goes before the clip.
                    CurPosition = (double)((MTime)CurPosition - M_Player.FrameLength);
                    break;

                case 3:
                    CurPosition = (double)((MTime)CurPosition + M_Player.FrameLength);
                    break;

                case 4:
                    CurPosition = Range_End;
                    break;
            }
        }

        public ICommand PlayCommand
        {
            get { return _playCmd; }
        }

        /// <summary>
        /// Switches between pause and play depending on the player's current state.
        /// </summary>
        private void ExecutePlay(object parameter)
        {
            if (this.M_Player.IsPlaying)
            {
                M_Player.Player.Pause();
            }
            else
            {
                M_Player.Play();
            }
        }


        #endregion

        #region Keyframes
        /// <summary>
        /// Clip end on the timeline, set by RefreshFishParam from the track's clip time at index 1,
        /// or 0 when there is no clip.
        /// </summary>
        public double Range_End
        {
            get { return _rangeEnd; }
            set
            {
                if (_rangeEnd != value)
                {
                    _rangeEnd = value;
                    OnPropertyChanged("Range_End");
                }
            }
        }

        /// <summary>
        /// Clip start on the timeline; many conversions subtract it to get clip-relative time.
        /// </summary>
        public double Range_Start
        {
            get { return _rangeStart; }
            set
            {
                if (_rangeStart != value)
                {
                    _rangeStart = value;
                    OnPropertyChanged("Range_Start");
                }
            }
        }

        public double VisibleStart
        {
            get { return _visibleStart; }
            set
            {
                if (_visibleStart != value)
                {
                    _visibleStart = value;
                    OnPropertyChanged("VisibleStart");
                    OnPropertyChanged("KeyframeVisibleStart");
                }
            }
        }

        /// <summary>
        /// Visible start in clip-relative time; for example, VisibleStart 12 with Range_Start 10
        /// gives 2. It is reported together with VisibleStart because it depends on it.
        /// </summary>
        public double KeyframeVisibleStart
        {
            get { return _visibleStart - Range_Start; }
        }

        public double VisibleSpan
        {
            get { return _visibleSpan; }
            set
            {
                if (_visibleSpan != value)
                {
                    _visibleSpan = value;
                    OnPropertyChanged("VisibleSpan");
                }
            }
        }

        /// <summary>
        /// 1 when any parameter with keyframes enabled already has keys, otherwise 0.
        /// RefreshFishParam writes the field directly without notifying, so its callers raise this
        /// property afterwards.
        /// </summary>
        public int KeyframesEnabled
        {
            get { return _keyframeEnabled; }
            set
            {
                if (_keyframeEnabled != value)
                {
                    _keyframeEnabled = value;
                    OnPropertyChanged("KeyframesEnabled");
                }
            }
        }

        public bool ToggleKeyframeEnabled
        {
            get { return _toggleKeyframeEnabled; }
            set
            {
                if (_toggleKeyframeEnabled != value)
                {
                    _toggleKeyframeEnabled = value;
                    OnPropertyChanged("ToggleKeyframeEnabled");
                }
            }
        }

        /// <summary>
        /// Looks up the frame color brush in the application resources and uses white when the key
        /// is missing or does not hold a System.Drawing.Brush.
        /// </summary>
        public System.Drawing.Brush StaticBrush
        {
            get
            {
                System.Drawing.Brush brush = System.Windows.Application.Current.Resources["Skin02_panoramaFrameColor_Brush"] as System.Drawing.Brush;

                if (brush != null)
                    return brush;

                return System.Drawing.Brushes.White;
            }
        }
        #endregion

        #region Private Method

        /// <summary>
        /// Points the editor at a document, track and clip. The document is taken again from the
        /// document manager by id, and its Changed event is moved from the old document to the new
        /// one. The clip is reloaded only when the target really changed; the effect parameters are
        /// always refreshed.
        /// </summary>
        public void SetTarget(IDocument doc, ITrack track, IBaseClip clip)
        {
            using (new GBMess(Braveren.AppFramework.DebugUser.Perf.Misc.OpenEditor, "FishEyeEditModel.SetTarget()"))
            {
                // Compared before the fields are overwritten, so it tells whether the call names
                // the same target as the previous one.
                bool bSameClip = (_doc == doc) && (_track == track) && (_clip == clip);
                IDocumentManager docMgr = PublicInterface.Get<IDocumentManager>();
                if(_doc != null)
                {
                    _doc.Changed -= this.OnDocChanged;
                }
                if(doc != null)
                {
                    _doc = docMgr.GetDocument(doc.DocumentId);
                    if(_doc != null)
                    {
                        _doc.Changed += this.OnDocChanged;
                    }
                }else
                    _doc = null;

                _track = track;
                _clip = clip;
                if(!bSameClip)
                    this.SetClip(clip);

                // The preview content size is read from the clip's video format at source time 0;
                // the width includes pixel aspect, so 1440 pixels at aspect 4/3 gives 1920.
                IResolution res = clip == null ? null : (clip as IQueryInterface).As<IResolution>();
                if(res != null)
                {
                    VideoSourceInfo vsi;
                    if(res.GetVideoSourceInfo((MTime)0.0, out vsi))
                    {
                        M_PanZoomModel.OriginalContentSize = new System.Windows.Size((vsi.VideoFormat.PixelX * vsi.VideoFormat.PixelAspect).Value, vsi.VideoFormat.PixelY.Value);
                    }
                }

                // Must run before the clamp below, because it sets VisibleStart and VisibleSpan to
                // the new clip's range.
                RefreshFishParam();
                if(_track != null && _clip != null && !bSameClip)
                {
                    // Only for a newly set clip, the position is clamped into the visible window,
                    // first from below and then from above. For example, start 10, span 5 and
                    // position 20 give 15.
                    CurPosition = Math.Max(VisibleStart, CurPosition);
                    CurPosition = Math.Min(VisibleStart + VisibleSpan, CurPosition);
                }

                // Keeps the keyframe list's frame length in step with the timeline's, which is
                // what TransportPropertyChanged aligns to.
                _keyframes.FrameLength = (MTime)TimelineModel.FrameLength;

                OnPropertyChanged("IsShowLeftFishEye");
                OnPropertyChanged("IsShowRightFishEye");
                OnPropertyChanged("StaticBrush");
                OnPropertyChanged("LeftCaptureModel");
                OnPropertyChanged("KeyframesEnabled");
            }
        }

        /// <summary>
        /// Document events may arrive on any thread; they are handled on the UI dispatcher,
        /// directly when already on it and otherwise queued at Send priority. With no dispatcher
        /// set, the change is ignored.
        /// </summary>
        public void OnDocChanged(object sender, DocumentChangedEventArgs changedArgs)
        {
            if(_uiDispatcher == null)
                return;
            else if(_uiDispatcher.CheckAccess())
                OnDocumentChangedUIThread(changedArgs);
            else
                _uiDispatcher.BeginInvoke(DispatcherPriority.Send, new Action<DocumentChangedEventArgs>(OnDocumentChangedUIThread), changedArgs);
        }

        /// <summary>
        /// Only undo, redo and root/id conversion trigger a reload; a null argument counts as an
        /// undo. The document is refreshed, and the track and clip are looked up again by object
        /// id, becoming null when they no longer exist. The effect parameters and bound properties
        /// are then refreshed as in SetTarget.
        /// </summary>
        private void OnDocumentChangedUIThread(DocumentChangedEventArgs changedArgs)
        {
            if(_doc == null)
                return;
            switch((changedArgs != null) ? changedArgs.ChangeType : DocumentChangeType.Undo)
            {
                case DocumentChangeType.Redo:
                case DocumentChangeType.ChangeRootAndIdsConversion:
                case DocumentChangeType.Undo:
                    _doc.Refresh();
                    if(_track != null)
                    {
                        IObjectSnapshot trackObject = _doc.GetObject(_track.ObjectId);
                        _track = trackObject == null ? null : (trackObject as IQueryInterface).As<ITrack>();
                    }
                    if(_clip != null)
                    {
                        IObjectSnapshot clipObject = _doc.GetObject(_clip.ObjectId);
                        _clip = clipObject == null ? null : (clipObject as IQueryInterface).As<IBaseClip>();
                    }
                    RefreshFishParam();
                    OnPropertyChanged("IsShowLeftFishEye");
                    OnPropertyChanged("IsShowRightFishEye");
                    OnPropertyChanged("StaticBrush");
                    OnPropertyChanged("LeftCaptureModel");
                    OnPropertyChanged("KeyframesEnabled");
                    break;
            }
        }

        /// <summary>
        /// Must be set by the view before document changes can be handled; see OnDocChanged.
        /// </summary>
        public Dispatcher UIDispatcher
        {
            set
            {
                _uiDispatcher = value;
            }
            get
            {
                return _uiDispatcher;
            }
        }

        /// <summary>
        /// Recomputes the clip range, mark-in and visible window from the track. It resets the
        /// capture model and then loads the panorama effect, its operator property and keyframes.
        /// Each early return leaves _panorama or _iop null, both eye flags false and keyframes
        /// disabled, which the other methods treat as "nothing to edit".
        /// </summary>
        private void RefreshFishParam()
        {
            uint indx = 0;
            if(_track != null && _clip != null)
            {
                indx = _track.GetClipIndex(_clip.ObjectId);
                // Clip times at index 0 and 1 are the start and end on the timeline; the visible
                // window is reset to cover the whole clip.
                Range_Start = _track.GetClipTime(indx, 0);
                Range_End = _track.GetClipTime(indx, 1);
                VisibleStart = Range_Start;
                VisibleSpan = Range_End - Range_Start;
                _markIn = (double)_track.GetMarkIn(indx);
            }
            else
            {
                _markIn = 0;
                Range_Start = 0;
                Range_End = 0;
            }

            _leftCaptureModel.Init(this);
            // Removing the handler before adding it keeps a single subscription, even though this
            // method runs on every retarget and undo.
            _leftCaptureModel.PropertyChanged -= OnFrameModelPropertyChanged;
            _leftCaptureModel.PropertyChanged += OnFrameModelPropertyChanged;

            // The capture model is reset to an empty description before any effect is found, so a
            // clip without a panorama effect shows no stale circles.
            _leftCaptureModel.SetParameters(new FrameControlDescribe_360(), false);
            _keyframeEnabled = 0;

            _panorama = null;
            _iop = null;
            _isShowLeftFishEye = false;
            _isShowRightFishEye = false;
            if(_clip == null || _track == null)
                return;

            indx = _track.GetClipIndex(_clip.ObjectId);
            _panorama = _track.GetClipPanoramaEffect(indx);
            if(_panorama == null) 
                return;

            IAccessProperty accProp = _panorama as IAccessProperty;
            SourceCategories cagetories = (_panorama as ICategories).Categories;
            // The effect's category list selects which operator property is returned; the
            // property's ID tells single or double fisheye and the output projection.
            _iop = accProp.GetProperty(cagetories);
            if(_iop == null) 
                return;

            // Parameter interpolation is done over the clip length, matching the keyframe list's
            // effect duration below.
            _iop.Duration = (MTime)(Range_End - Range_Start);
            // Single-fisheye operators show only the left circle, and double-fisheye operators
            // show both.
            if(_iop.ID == TimelineMediaEditorModel.SingleFisheyeToStandardID || _iop.ID == TimelineMediaEditorModel.SingleFisheyeToEquirectangularID)
            {
                _isShowLeftFishEye = true;
            }
            if(_iop.ID == TimelineMediaEditorModel.DoubleFisheyeToStandardID || _iop.ID == TimelineMediaEditorModel.DoubleFisheyeToEquirectangularID)
            {
                _isShowLeftFishEye = true;
                _isShowRightFishEye = true;
            }

            _keyframes.QueryParameterIdFromProperty = true;
            _keyframes.Property = _iop;

            // The main list is filled from the current parameters in merged form and then linked
            // to the effect and command sequence, so edits made in the list go to this effect.
            RefreshKeyframeList(ref _keyframes);
            _keyframes.CommandSequence = CommandSequence;
            _keyframes.EffectID = _panorama.ObjectId;
            _keyframes.EffectDuration = (MTime)(Range_End - Range_Start);
            _keyframes.IsSyncKeyframes = false;

            // Pushes the circles for the current position to the capture model once the operator
            // is known.
            RefreshFrame();

            bool bkeyframe = false;
            foreach(IParameter p in _iop.Parameters)
            {
                if(p.KeyframesEnabled)
                {
                    IList<Keyframe> keys = p.Keyframes;
                    if(keys != null && keys.Count > 0)
                    {
                        bkeyframe = true;
                        break;
                    }
                }
            }
            _keyframeEnabled = bkeyframe ? 1 : 0;
        }

        /// <summary>
        /// Reads the effect's interpolated values at the current position and shows them in the
        /// capture frame model.
        /// </summary>
        private void RefreshFrame()
        {
            FrameControlDescribe_360 describe = ParameterFromIOperatorProperty();
            _leftCaptureModel.SetParameters(describe, false);
        }

        #endregion

        #region Settings
        /// <summary>
        /// Description checked against the capture model's: when they are equal, no edit is sent
        /// back to the effect.
        /// </summary>
        public FrameControlDescribe_360 PanoramaParameter
        {
            get
            {
                return _panoramaParameter;
            }
            set
            {
                if(_panoramaParameter != value)
                {
                    _panoramaParameter = value;
                    OnPropertyChanged("PanoramaParameter");
                }
            }
        }

        /// <summary>
        /// Reacts only to "Parameters" changes coming from a Video360FrameModel. It turns the new
        /// circle description into one linear keyframe action per parameter at the current time and
        /// sends them as a single command, simulated while the user is still dragging.
        /// </summary>
        private void OnFrameModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName != "Parameters")
                return;
            Video360FrameModel videoModel = sender as Video360FrameModel;
            if(videoModel == null || videoModel.Describe == PanoramaParameter)
                return;
            List<ActionParameter> actionParameters = CreateActionParametersForDescribe(videoModel.Describe);
            if(actionParameters.Count > 0)
            {
                OperatorInterpolationAction[] actions = CreateActionArray(actionParameters, TimeInterpolation.linear);
                // The dragging state is copied before the command is built, which also refreshes
                // StaticBrush and picks simulate versus commit.
                this.Dragging = videoModel.Dragging;
                ModifyPanoramaInterpolationGALROZA(actions, Dragging);
                OnPropertyChanged("ChangePresetToCustom");
            }
        }

        /// <summary>
        /// Builds an interpolation command for the clip's panorama effect, with a key snap
        /// tolerance of one player frame and the clip length as duration. Returns false when the
        /// registry, track or command sequence is missing, or when the sequence lock cannot be
        /// taken at once. _clip must be non-null, because its id is read with no check.
        /// </summary>
        public bool ModifyPanoramaInterpolationGALROZA(OperatorInterpolationAction[] actions, bool IsSimulate)
        {
            if(_cmdRegistry == null || _track == null || CommandSequence == null)
                return false;

            uint clipIndex = _track.GetClipIndex(_clip.ObjectId);
            IEffect pano = _track.GetClipPanoramaEffect(clipIndex);

            IEffectInterpolationCommand interpCmd = _cmdRegistry.CreateCommand<IEffectInterpolationCommand>();
            interpCmd.EffectId = pano.ObjectId;
            interpCmd.KeySnapTolerance = this.M_Player.FrameLength;
            interpCmd.SetActions(actions);

            interpCmd.EffectDuration = (MTime)(Range_End - Range_Start);

            // The same flag is passed to DoCommandExecute as bAsync, so a simulated command is
            // queued asynchronously and the method reports true without waiting for it.
            interpCmd.Simulate = IsSimulate;
            interpCmd.SyncKeyframes = false;


            // We MUST lock the command sequence anytime we execute a galroza command.
            // The lock release is done by the command upon execution:
            //      - Execute + No Errors   : Command succeed to execute
            //      - Execute + Errors      : Command failed to execute
            //      - Simulate              : Command is simulated
            if(!CommandSequence.TryLockContext(interpCmd, 0))
                return false;


            return DoCommandExecute(interpCmd, IsSimulate);
        }

        /// <summary>
        /// Builds one SetKeyframe action per parameter, all with the same time interpolation,
        /// keeping the order of the parameter list.
        /// </summary>
        private OperatorInterpolationAction[] CreateActionArray(List<ActionParameter> parameters, TimeInterpolation ti)
        {
            List<OperatorInterpolationAction> aryRes = new List<OperatorInterpolationAction>();
            for(int i = 0; i < parameters.Count; ++i)
                aryRes.Add(CreateAction(parameters[i].paramID, parameters[i].value, ti));
            return aryRes.ToArray();
        }

        /// <summary>
        /// The key time is CurPosition minus VisibleStart, aligned to the timeline frame. Because
        /// RefreshFishParam sets VisibleStart to Range_Start, this is clip-relative time: for
        /// example, 13 with start 10 gives 3.
        /// </summary>
        private OperatorInterpolationAction CreateAction(int paramID, double value, TimeInterpolation ti)
        {
            return new OperatorInterpolationAction()
            {
                type = OperatorInterpolationActionType.SetKeyframe,
                ParameterID = paramID,
                key = new Keyframe(new ParameterPoint(
                                        new TypedParameterValue<double>(ParameterType.Float, value),
                                        new MTime(CurPosition - VisibleStart).Align(TimelineModel.FrameLength)),
                                                                            null,
                                                                            InterpolationTypes.Linear,
                                                                            ti)
            };
        }

        /// <summary>
        /// Converts circle centers and radius into parameter ID/value pairs for the current
        /// operator. These IDs match the ones ParameterFromIOperatorProperty reads, so a value
        /// written here comes back on the next refresh. With no operator, or an unrecognized one,
        /// the list is empty and nothing is sent.
        /// </summary>
        private List<ActionParameter> CreateActionParametersForDescribe(FrameControlDescribe_360 Describe)
        {
            List<ActionParameter> aryParams = new List<ActionParameter>();
            if(_iop == null)
            {
                return aryParams;
            }
            if(_iop.ID == TimelineMediaEditorModel.SingleFisheyeToStandardID)
            {
                aryParams.Add(new ActionParameter(6, Describe.CenterPoint[0].X));
                aryParams.Add(new ActionParameter(5, Describe.CenterPoint[0].Y));
                aryParams.Add(new ActionParameter(7, Describe.Radius));
            }
            else if(_iop.ID == TimelineMediaEditorModel.SingleFisheyeToEquirectangularID)
            {
                aryParams.Add(new ActionParameter(2, Describe.CenterPoint[0].X));
                aryParams.Add(new ActionParameter(1, Describe.CenterPoint[0].Y));
                aryParams.Add(new ActionParameter(3, Describe.Radius));
            }
            else if(_iop.ID == TimelineMediaEditorModel.DoubleFisheyeToStandardID)
            {
                // For double fisheye, the first circle's center and the second circle's center
                // each take two IDs, followed by a single shared radius.
                aryParams.Add(new ActionParameter(5, Describe.CenterPoint[0].X));
                aryParams.Add(new ActionParameter(4, Describe.CenterPoint[0].Y));
                aryParams.Add(new ActionParameter(7, Describe.CenterPoint[1].X));
                aryParams.Add(new ActionParameter(6, Describe.CenterPoint[1].Y));
                aryParams.Add(new ActionParameter(8, Describe.Radius));
            }
            else if(_iop.ID == TimelineMediaEditorModel.DoubleFisheyeToEquirectangularID)
            {
                aryParams.Add(new ActionParameter(2, Describe.CenterPoint[0].X));
                aryParams.Add(new ActionParameter(1, Describe.CenterPoint[0].Y));
                aryParams.Add(new ActionParameter(4, Describe.CenterPoint[1].X));
                aryParams.Add(new ActionParameter(3, Describe.CenterPoint[1].Y));
                aryParams.Add(new ActionParameter(5, Describe.Radius));
            }
            return aryParams;
        }


        /// <summary>
        /// Builds a circle description from the parameters interpolated at clip time CurPosition
        /// minus VisibleStart. EyeCount is 1 or 2 according to the operator and 0 for an
        /// unrecognized one. With no operator, a default description is returned unchanged.
        /// </summary>
        private FrameControlDescribe_360 ParameterFromIOperatorProperty()
        {
            FrameControlDescribe_360 describe = new FrameControlDescribe_360();
            if(_iop == null)
            {
                return describe;
            }
            if(_iop.ID == TimelineMediaEditorModel.SingleFisheyeToStandardID)
            {
                describe.EyeCount = 1;
                // Each value is cast to a double-typed parameter value and its Value is read, so
                // these parameters must hold doubles.
                describe.CenterPoint[0].X = ((_iop.GetParameter(6).InterpolatedValue(new MTime(CurPosition - VisibleStart)) as TypedParameterValue<double>)).Value;
                describe.CenterPoint[0].Y = ((_iop.GetParameter(5).InterpolatedValue(new MTime(CurPosition - VisibleStart)) as TypedParameterValue<double>)).Value;
                describe.Radius = ((_iop.GetParameter(7).InterpolatedValue(new MTime(CurPosition - VisibleStart)) as TypedParameterValue<double>)).Value;
            }
            else if(_iop.ID == TimelineMediaEditorModel.DoubleFisheyeToStandardID)
            {
                describe.EyeCount = 2;
                describe.CenterPoint[0].X = ((_iop.GetParameter(5).InterpolatedValue(new MTime(CurPosition - VisibleStart)) as TypedParameterValue<double>)).Value;
                describe.CenterPoint[0].Y = ((_iop.GetParameter(4).InterpolatedValue(new MTime(CurPosition - VisibleStart)) as TypedParameterValue<double>)).Value;
                describe.CenterPoint[1].X = ((_iop.GetParameter(7).InterpolatedValue(new MTime(CurPosition - VisibleStart)) as TypedParameterValue<double>)).Value;
                describe.CenterPoint[1].Y = ((_iop.GetParameter(6).InterpolatedValue(new MTime(CurPosition - VisibleStart)) as TypedParameterValue<double>)).Value;
                describe.Radius = ((_iop.GetParameter(8).InterpolatedValue(new MTime(CurPosition - VisibleStart)) as TypedParameterValue<double>)).Value;
            }
            else if(_iop.ID == TimelineMediaEditorModel.SingleFisheyeToEquirectangularID)
            {
                describe.EyeCount = 1;
                describe.CenterPoint[0].X = ((_iop.GetParameter(2).InterpolatedValue(new MTime(CurPosition - VisibleStart)) as TypedParameterValue<double>)).Value;
                describe.CenterPoint[0].Y = ((_iop.GetParameter(1).InterpolatedValue(new MTime(CurPosition - VisibleStart)) as TypedParameterValue<double>)).Value;
                describe.Radius = ((_iop.GetParameter(3).InterpolatedValue(new MTime(CurPosition - VisibleStart)) as TypedParameterValue<double>)).Value;
            }
            else if(_iop.ID == TimelineMediaEditorModel.DoubleFisheyeToEquirectangularID)
            {
                describe.EyeCount = 2;
                describe.CenterPoint[0].X = ((_iop.GetParameter(2).InterpolatedValue(new MTime(CurPosition - VisibleStart)) as TypedParameterValue<double>)).Value;
                describe.CenterPoint[0].Y = ((_iop.GetParameter(1).InterpolatedValue(new MTime(CurPosition - VisibleStart)) as TypedParameterValue<double>)).Value;
                describe.CenterPoint[1].X = ((_iop.GetParameter(4).InterpolatedValue(new MTime(CurPosition - VisibleStart)) as TypedParameterValue<double>)).Value;
                describe.CenterPoint[1].Y = ((_iop.GetParameter(3).InterpolatedValue(new MTime(CurPosition - VisibleStart)) as TypedParameterValue<double>)).Value;
                describe.Radius = ((_iop.GetParameter(5).InterpolatedValue(new MTime(CurPosition - VisibleStart)) as TypedParameterValue<double>)).Value;
            }
            else
            {
                describe.EyeCount = 0;
            }
            return describe;
        }
        #endregion

        #region Public Property

        /// <summary>
        /// Set only by RefreshFishParam; SetTarget and undo handling raise the change notification
        /// afterwards.
        /// </summary>
        public bool IsShowLeftFishEye
        {
            get
            {
                return _isShowLeftFishEye;
            }
        }
        public bool IsShowRightFishEye
        {
            get
            {
                return _isShowRightFishEye;
            }
        }

        /// <summary>
        /// Frame model that draws and edits the fisheye circles; RefreshFishParam re-initializes it
        /// and subscribes to its parameter changes.
        /// </summary>
        public Video360FrameModel LeftCaptureModel
        {
            get
            {
                return this._leftCaptureModel;
            }
        }
        /// <summary>
        /// Raises StaticBrush on change so the frame color is re-read while dragging starts or
        /// stops.
        /// </summary>
        public bool Dragging
        {
            get
            {
                return this._Dragging;
            }
            set
            {
                if(_Dragging != value)
                {
                    this._Dragging = value;
                    OnPropertyChanged("StaticBrush");
                }
            }
        }
        /// <summary>
        /// Used for the keyframe lists and the interpolation commands; while it is null, circle
        /// edits are not sent.
        /// </summary>
        public Braveren.AppFramework.ICommandSequence CommandSequence
        {
            get { return _CommandSequence; }
            set { _CommandSequence = value; }
        }
        #endregion

        #region Members

        private IPanZoomModel _panZoomModel;
        private readonly ModelCommand _keyframeSeekCmd;
        private readonly ModelCommand _seekCmd;
        private readonly ModelCommand _typeSeekCmd;
        private readonly ModelCommand _playCmd;

        private double _rangeEnd;
        private double _rangeStart;

        private double _visibleStart;
        private double _visibleSpan;
        private int _keyframeEnabled;
        /// <summary>
        /// Source time at which the clip starts, which links transport position to timeline time in
        /// CurPosition and ExecuteSeek.
        /// </summary>
        private double _markIn;

        private IBaseClip _clip = null;
        private ITrack _track = null;
        private IDocument _doc = null;
        /// <summary>
        /// Dispatcher that document changes are sent to; it stays null until the view sets
        /// UIDispatcher.
        /// </summary>
        private Dispatcher _uiDispatcher = null;
        
        private IEffect _panorama = null;
        /// <summary>
        /// Operator property of the panorama effect; its ID decides which parameter IDs hold the
        /// centers and radius.
        /// </summary>
        private IOperatorProperty _iop = null;
        private bool _isShowLeftFishEye = false;
        private bool _isShowRightFishEye = false;
        private Video360FrameModel _leftCaptureModel = new Video360FrameModel();
        private bool _Dragging = false;

        #endregion

        #region GALROZA Members and Methods

        protected ICommandSequence _CommandSequence;
        private FrameControlDescribe_360 _panoramaParameter = new FrameControlDescribe_360();

        protected bool DoCommandExecute(Braveren.AppFramework.ICommand cmd)
        {
            return DoCommandExecute(cmd, false);
        }

        /// <summary>
        /// In asynchronous mode the command is queued with no callbacks and true is returned right
        /// away; otherwise the sequence's own result is returned.
        /// </summary>
        protected bool DoCommandExecute(Braveren.AppFramework.ICommand cmd, bool bAsync)
        {
            if(bAsync)
            {
                CommandSequence.ExecuteAsync(cmd, null, null);
                return true;
            }
            else
            {
                return CommandSequence.Execute(cmd);
            }
        }

        private ICommandRegistry _cmdRegistry;

        #endregion

    } // end class FishEyeEditModel
} // end namespace
