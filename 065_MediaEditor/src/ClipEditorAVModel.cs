#pragma warning disable CS0108

using System;
using System.ComponentModel;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.IO.Compression;
using Microsoft.Win32;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.EditorComponents;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using ICommand = System.Windows.Input.ICommand;
using AppFramework = Braveren.AppFramework;
using PreviewClipSettingsInfo = Braveren.RenroTia.EditorComponents.ClipEditorComponents.PreviewMediaPlayerModel.PreviewClipSettingsInfo;


namespace MediaEditor
{
    public partial class ClipEditorAVModel : MediaEditorSubEditorModel, IPublicInterface, INotifyPropertyChanged, IClipEditorAVModel
    {
        protected override void OnDocumentChangedUIThread(IDocument Document, DocumentChangedEventArgs changedArgs)
        {
            ObjectChangedInfo[] clipArray = Document.Refresh().ToArray();
            foreach (ObjectChangedInfo clip in clipArray)
            {
#if true
                IObjectSnapshot Suspect = Document.GetObject(clip.ObjectId);
                IEffect CurrentEffect = null;
                IEffectCollection CurrentEffectCollection = null;
                ITransition CurrentTransition = null;
                ITrack CurrenTrack = null;

                if (Suspect != null)
                {
                    CurrentEffect = Suspect.As<IEffect>();
                    CurrentEffectCollection = Suspect.As<IEffectCollection>();
                    CurrentTransition = Suspect.As<ITransition>();
                    CurrenTrack = Suspect.As<ITrack>();
                }
                if (CurrentEffect != null && IsCheckAllEffectCollection(CurrentEffect))
                    continue;
                if (CurrentEffect != null)
                    CurrentEffect = GetAllEffectCollectionEffect(CurrentEffect);
#endif
                switch (clip.ChangeType)
                {
                    case ObjectChangeType.Added:
                        if (CurrentEffect != null && !_SimulatingAddEffect)
                        {
                            if (_UserInvokedAddEffect)
                                EditEffect(CurrentEffect, EffectEditor);
                            else
                                InitChannelMixer();
                        }
                        else if (CurrentTransition != null && !_SimulatingAddEffect)
                        {
                            if (_UserInvokedAddEffect == false)
                                EditTransition(CurrentTransition);
                            else
                                InitChannelMixer();
                        }
                        else if (CurrentEffectCollection != null && !_SimulatingAddEffect)
                        {
                            IEffectCollection colClipEffect = null;
                            if (_ParentTrack != null)
                            {
                                // Get an effect collection attached to a master
                                // The check on the ON element of these effect collections is done 
                                // by the calling method
                                uint clipIndex = _ParentTrack.GetClipIndex(Source.ObjectId);
                                colClipEffect = _ParentTrack.GetClipEffects(clipIndex);
                            }
                            if (_ParentTrack == null || (colClipEffect != null && colClipEffect.ObjectId == CurrentEffectCollection.ObjectId))
                            {
                                RefreshEffects();
                                UpdateChannelMixerEffect();
                            }
                        }
                        else if (_SoloMode != SoloContextMode.CorrectionCollectionSolo && CurrentEffectCollection != null && _SimulatingAddEffect)
                        {
                            UpdateSoloMode();
                        }
                        break;
                    case ObjectChangeType.Modified:
                        if (clip.ObjectId == Source.ObjectId)
                        {
                            //workaround: if range of clip is edited, only object-edited-event is fired, 
                            //but no extra event for the change of the scene-position/duration
                            //also no scene-list available to update directly here; so we do a full update
                            this.UpdateScenes();
                            UpdateRange(false);
                            UpdateMarkers();
                        }
                        else if (CurrentTransition != null)
                        {
                            if (TransitionEditor.TheTransition == null || TransitionEditor.TheTransition.ObjectId != CurrentTransition.ObjectId || _SimulatingAddEffect)
                            {
                                EditTransition(CurrentTransition);
                            }
                            else
                            {
                                TransitionEditor.UpdateValues();
                                RefreshEffectEditor();

                                // If the transition name is changed, find a matching transition preset from its parameters
                                if (changedArgs.ChangeType == DocumentChangeType.Modified)
                                {
                                    TransitionEditor.RefreshPresetNameFromParameters(TransitionEditor.TheTransitionProperty, null);
                                }
                            }
                        }
                        else if (CurrenTrack != null)
                        {
                            if (TransitionEditor != null && IsTransitionInOrOutMode)
                            {
                                UpdateRange(false);
                                UpdateFadeInEffectProperty = HasFadeIn;
                                UpdateFadeOutEffectProperty = HasFadeOut;
                            }
                        }
                        else if (CurrentEffect != null)
                        {
                            if (EffectEditor.TheEffect != null && EffectEditor.TheEffect.ObjectId == CurrentEffect.ObjectId)
                            {
                                EffectEditor.UpdateValues();
                                RefreshEffectEditor();

                                // If the effect name is changed, find a matching effect preset from its parameters
                                if (changedArgs.ChangeType == DocumentChangeType.Modified)
                                {
                                    EffectEditor.RefreshPresetNameFromParameters(EffectEditor.TheEffectProperty, null);
                                }
                            }
                            if (PropertyEditor.TheEffect != null && PropertyEditor.TheEffect.ObjectId == CurrentEffect.ObjectId)
                            {
                                PropertyEditor.UpdateValues();
                                RefreshEffectEditor();

                                // If the effect name is changed, find a matching effect preset from its parameters
                                if (changedArgs.ChangeType == DocumentChangeType.Modified)
                                {
                                    PropertyEditor.RefreshPresetNameFromParameters(PropertyEditor.TheEffectProperty, null);
                                }
                                OnPropertyChanged("Property");
                            }
                            if (ChannelMixer.TheEffect != null && ChannelMixer.TheEffect.ObjectId == CurrentEffect.ObjectId)
                            {
                                ChannelMixer.UpdateValues();
                                // If the effect name is changed, find a matching effect preset from its parameters
                                if (changedArgs.ChangeType == DocumentChangeType.Modified)
                                {
                                    ChannelMixer.RefreshPresetNameFromParameters(ChannelMixer.TheEffectProperty, null);
                                }
                                if (AudioLevelValueProperty == null || !AudioLevelValueProperty.Changing)
                                    RefreshWaveform();
                            }
                        }
                        else if (CurrentEffectCollection != null && !_SimulatingAddEffect)
                        {
                            RefreshEffects();
                            UpdateVideoCorrectionsCommands(); 
                            UpdateAudioCorrectionsCommands();
                            UpdateChannelMixerEffect();
                            evReleasePreviewThread.Set();
                        }
                        if (_SoloMode != SoloContextMode.CorrectionCollectionSolo && CurrentEffectCollection != null)
                            UpdateSoloMode();
                        break;
                    case ObjectChangeType.Removed:
                        if (!_SimulatingAddEffect)
                        {
                            if (clip.ObjectId == LastKnownCorrectionsID || clip.ObjectId == LastKnownSourceEffectsID || clip.ObjectId == LastKnownEffectsID)
                            {
                                RefreshEffects();
                                if (_SoloMode != SoloContextMode.CorrectionCollectionSolo)
                                    UpdateSoloMode();
                            }
                            else if (ChannelMixer.TheEffect != null && clip.ObjectId == ChannelMixer.TheEffect.ObjectId)
                            {
                                if (!_SimulatingAddEffect)
                                {
                                    ChannelMixer.TheEffect = null;
                                    _ChannelMixerInitialized = false;
                                    ShowChannelMixer = false;
                                }
                            }
                        }
                        break;
                }
            }

            if (_SimulatingAddEffect == false && _bAddEffect == true)
            {
                _bAddEffect = false;
                switch (_addEffectType)
                {
                    case AddEffectType.Normal:
                        SelectedEffectIdx = 0;
                        break;
                    case AddEffectType.Panorama:
                        SelectedEffectIdx = (FxEffects.Count - 1);
                        break;
                }
                FxEffects.ExpandAllForCurEffect(SelectedEffectIdx);
            }
            UpdateEffectCollectionsID();
        }

        private void GetWaveData(string VideoFileName)
        {
            WaveStream Wav = null;
            string AudioFileName = VideoFileName.Substring(0, VideoFileName.Length - 4) + "_1.wav";
            if (!File.Exists(AudioFileName))
                AudioFileName = VideoFileName.Substring(0, VideoFileName.Length - 6) + "A0.wav";
            if (File.Exists(AudioFileName))
            {
                try
                {
                    Wav = new WaveStream(AudioFileName);
                }
                catch { }
            }
            if (Wav == null)
                return;

            WavData = new WaveData(Wav, 1000);
            Wav.Close();
        }

        private void GetWaveData(IWavform wf)
        {
            if (wf == null)
                return;

            MTime recStart = new MTime()
            , recEnd = new MTime();
            if (_ParentTrack != null && Source != null)
            {
                uint sourceIndex = _ParentTrack.GetClipIndex(Source.ObjectId);
                MTime overlapIn = _ParentTrack.GetOverlapIn(sourceIndex);
                MTime overlapOut = _ParentTrack.GetOverlapOut(sourceIndex);
                MTime recIn = _ParentTrack.GetRecIn(sourceIndex) - overlapIn;
                MTime recOut = _ParentTrack.GetRecIn(sourceIndex) + _ParentTrack.GetDuration(sourceIndex) + overlapOut;

                recStart = (MTime)0.0;
                recEnd = recOut - recIn;
            }
            WavData = new Wavform2Wavedata(wf, recStart, recEnd);
        }

        private void PlayerPositionChanged(MTime pospos)
        {
            if (pospos.Seconds > 10000000.0 || pospos.Seconds < -1.0E7)
            {
                pospos = new MTime(0.0);
            }
            this.Position = pospos;
            SetPlayerPosToDependant(pospos);
            if (IsPlaying == false && ShowZoomViewer)
            {
                ManualRefreshPreview();
            }
        }

        private void BasePlayerChanged(Object sender, PropertyChangedEventArgs e)
        {
            IBasePlayerModel player = sender as IBasePlayerModel;
            switch (e.PropertyName)
            {
                case "Position":
                    PlayerPositionChanged(M_BaseCE.Position);
                    break;
                case "StartPos":
                case "EndPos":
                    break;
                case "IsPlaying":
                    IsPlaying = player.IsPlaying;
                    if (ShowZoomViewer)
                        ManualRefreshPreview();
                    if (M_BaseCE.IsPlaying == false)
                    {
                        M_BaseCE.Player.Seek(M_BaseCE.Position, false);
                    }
                    break;
                case "IsFullScreen":
                    FullscreenCommand.State = M_BaseCE.IsFullScreen;
                    break;
            }
        }

        private void TransportChanged(Object sender, PropertyChangedEventArgs e)
        {
            ITransportModel transport = sender as ITransportModel;

            switch (e.PropertyName)
            {
                case "Position":
                    break;
                case "MarkIn":
                    OnPropertyChanged("MarkIn");
                    OnPropertyChanged("MarkInClipRel");
                    OnPropertyChanged("DurationInOut");
                    break;
                case "MarkOut":
                    OnPropertyChanged("MarkOut");
                    OnPropertyChanged("MarkOutClipRel");
                    OnPropertyChanged("DurationInOut");
                    break;
                case "SetMarkIn":
                    this.SetClipInOutImpl(M_Transport.MarkIn, MTime.Unassigned, false);
                    break;
                case "SetMarkOut":
                    this.SetClipInOutImpl(MTime.Unassigned, M_Transport.MarkOut, false);
                    break;
                case "SetMarkInOut":
                    this.SetClipInOutImpl(M_Transport.MarkIn, M_Transport.MarkOut, false);
                    break;
                case "Peaks":
                    AudioLevels = new AudioMeterLevels(new Double[] { transport.Player.Peaks[0], transport.Player.Peaks[1] });
                    break;
                case "PeaksFA":
                    Double[] Peaks = new Double[32];
                    for (int i = 0; i < 32; i++)
                    {
                        Double val = transport.Player.Peaks[i];
                        Peaks[i] = val + (val != 0 && val == Peaks[i] ? 0.0001 : 0.0);
                    }
                    Spectrum = new AudioMeterLevels(Peaks);
                    break;
                case "PlaybackDisplayMode":
                    Is3DPlaybackMode = M_Transport.PlaybackDisplayMode == PlaybackDisplayMode.PS_Stereo_Hardware;
                    OnPropertyChanged("AllowZooming");
                    break;
            }
        }

        public MTime PositionInClip
        {
            get { return GetPosInClip(Position); }
        }
        public MTime PositionInClipRel
        {
            get { return GetPosInClipRel(Position); }
        }

        public MTime Position
        {
            get { return _position; }
            set
            {
                _position = value;
                OnPropertyChanged("Position");
                OnPropertyChanged("PositionInClip");
                OnPropertyChanged("PositionInClipRel");
                double visibleStart = 0;
                if (M_Transport.IsScrubbing)
                    visibleStart = _position.Seconds - PreviewTimeSpan / 2;
                else if (_position.Seconds < PreviewPosition)
                    visibleStart = _position.Seconds - PreviewTimeSpan;
                else if (_position.Seconds > PreviewPosition + PreviewTimeSpan)
                    visibleStart = _position.Seconds;
                else
                    visibleStart = PreviewPosition;

                if (visibleStart < StartPos.Seconds)
                    visibleStart = StartPos.Seconds;
                if (visibleStart > EndPos.Seconds - PreviewTimeSpan)
                    visibleStart = EndPos.Seconds - PreviewTimeSpan;
                PreviewPosition = visibleStart;
            }
        }

        public MTime StartPos
        {
            get { return _startPos; }
            set
            {
                _startPos = value.IsInfinity ? (MTime)0.0 : value;
                Scenes.StartPos = _startPos;
                OnPropertyChanged("StartPos");
                OnPropertyChanged("Duration");
                ResetScale();
            }
        }
        public MTime EndPos
        {
            get { return _endPos; }
            set
            {
                _endPos = value.IsInfinity ? (MTime)0.0 : value;
                Scenes.EndPos = _endPos;
                OnPropertyChanged("EndPos");
                OnPropertyChanged("Duration");
                ResetScale();
            }
        }

        private void ResetScale()
        {
            VisibleStartTimeValue = (double)StartPos;
            VisibleTimespanValue = (double)(EndPos - StartPos);
            PreviewTimeSpan = Math.Min((double)Duration, 10.0);
        }


        public double ScaleValue
        {
            get { return _ScaleValue; }
            set
            {
                if (_ScaleValue != value)
                {
                    _ScaleValue = value;
                    OnPropertyChanged("ScaleValue");
                }
            }
        }

        public double VisibleStartTimeInClipRel
        {
            get { return (double)GetPosInClipRel((MTime)VisibleStartTimeValue); }
        }
        public double VisibleStartTimeInClip
        {
            get { return (double)GetPosInClip((MTime)VisibleStartTimeValue); }
        }
        public double VisibleStartTimeValue
        {
            get { return _VisibleStartTimeValue; }
            set
            {
                if (_VisibleStartTimeValue != value)
                {
                    _VisibleStartTimeValue = value;
                    OnPropertyChanged("VisibleStartTimeValue");
                    OnPropertyChanged("VisibleStartTimeInClip");
                    OnPropertyChanged("VisibleStartTimeInClipRel");
                }
            }
        }
        public double VisibleTimespanValue
        {
            get { return _VisibleTimespanValue; }
            set
            {
                if (_VisibleTimespanValue != value)
                {
                    _VisibleTimespanValue = value;
                    OnPropertyChanged("VisibleTimespanValue");
                }
            }
        }
        public double PreviewPosition
        {
            get { return _PreviewPosition; }
            set
            {
                if (_PreviewPosition != value)
                {
                    _PreviewPosition = value;
                    OnPropertyChanged("PreviewPosition");
                    OnPropertyChanged("PreviewPositionInClip");
                }
            }
        }
        public double PreviewPositionInClip
        {
            get { return (double)GetPosInClip((MTime)PreviewPosition); }
        }
        public double PreviewTimeSpan
        {
            get { return _PreviewTimeSpan; }
            set
            {
                if (_PreviewTimeSpan != value)
                {
                    _PreviewTimeSpan = value;
                    OnPropertyChanged("PreviewTimeSpan");
                }
            }
        }

        public override MTime Duration
        {
            get { return _endPos - _startPos; }
        }


        public MTime MarkInClipRel
        {
            get { return GetPosInClipRel(M_Transport.MarkIn); }
        }
        public MTime MarkOutClipRel
        {
            get { return GetPosInClipRel(M_Transport.MarkOut); }
        }
        public MTime MarkIn
        {
            get { return M_Transport.MarkIn; }
            set { M_Transport.MarkIn = value; }
        }
        public MTime MarkOut
        {
            get { return M_Transport.MarkOut; }
            set { M_Transport.MarkOut = value; }
        }

        public MTime DurationInOut
        {
            get
            {
                if (M_Transport.MarkOut.IsUnassigned || M_Transport.MarkIn.IsUnassigned)
                    return MTime.Unassigned;
                return M_Transport.MarkOut - M_Transport.MarkIn;
            }
        }
        public double DurationInOutValue
        {
            get
            {
                if (M_Transport.MarkOut.IsUnassigned || M_Transport.MarkIn.IsUnassigned)
                    return 0;
                MTime dur = (M_Transport.MarkOut - M_Transport.MarkIn);
                return double.IsInfinity(dur.Seconds) ? 0 : (M_Transport.MarkOut - M_Transport.MarkIn).Seconds;
            }
        }

        public AudioMeterLevels AudioLevels
        {
            get { return _AudioLevels; }
            set { _AudioLevels = value; OnPropertyChanged("AudioLevels"); }
        }

        public AudioMeterLevels Spectrum
        {
            get { return _Spectrum; }
            set { _Spectrum = value; OnPropertyChanged("Spectrum"); }
        }

        public Boolean SetClipInOutImpl(MTime ClipIn, MTime ClipOut, Boolean Simulation)
        {

            if (IsMediaClip)
            {
                ICommandRegistry registry = AppFramework.PublicInterface.Get<ICommandRegistry>();
                if (registry == null) return false;
                ISourceSetClipInOutCommand sourceSetClipInOutCmd = registry.CreateCommand<ISourceSetClipInOutCommand>();

                sourceSetClipInOutCmd.SourceId = Source.ObjectId;

                if (ClipIn.IsAssigned)
                {
                    MTime end = ClipOut.IsAssigned ? ClipOut : MarkOut;
                    if (end - ClipIn < VideoFormat.FrameLength)
                    {
                        sourceSetClipInOutCmd.ClipOut = new MTime(Math.Min((double)(ClipIn + VideoFormat.FrameLength), (double)EndPos));
                    }
                    else
                        sourceSetClipInOutCmd.ClipOut = end;
                    sourceSetClipInOutCmd.ClipIn = new MTime(Math.Min((double)ClipIn, (double)(EndPos - M_Transport.FrameLength)));
                    if (Simulation)
                        M_Transport.Position = ClipIn;
                }
                if (ClipOut.IsAssigned)
                {
                    MTime start = ClipIn.IsAssigned ? ClipIn : MarkIn;
                    if (ClipOut - start < VideoFormat.FrameLength)
                    {
                        sourceSetClipInOutCmd.ClipIn = new MTime(Math.Max((double)StartPos, (double)(ClipOut - VideoFormat.FrameLength)));
                    }
                    else
                        sourceSetClipInOutCmd.ClipIn = start;
                    sourceSetClipInOutCmd.ClipOut = new MTime(Math.Max((double)(StartPos + VideoFormat.FrameLength), (double)ClipOut));
                    if (Simulation)
                        M_Transport.Position = ClipOut;
                }



                sourceSetClipInOutCmd.Simulate = Simulation;
                if (sourceSetClipInOutCmd.CanDo() && CommandSequence.TryLockContext(sourceSetClipInOutCmd))
                    return DoCommandExecute(sourceSetClipInOutCmd, Simulation);
            }
            return false;
        }
        public virtual void SetMarkInOut(double MarkIn, double MarkOut, Boolean Simulation)
        {
            if (Double.IsNaN(MarkIn) == false)
            {
                MTime newMarkIn = (MTime)Math.Min(MarkIn, (double)(M_Transport.Player.End - M_Transport.FrameLength));
                if (Double.IsNaN(MarkOut) && M_Transport.MarkOut < newMarkIn + M_Transport.FrameLength)
                {
                    M_Transport.MarkOut = newMarkIn + M_Transport.FrameLength;
                }
                M_Transport.MarkIn = newMarkIn;
                if (Simulation)
                {
                    M_Transport.Position = new MTime(MarkIn);
                    M_Transport.MarkIn = M_Transport.Position;
                }
            }

            if (Double.IsNaN(MarkOut) == false)
            {
                MTime newMarkOut = (MTime)Math.Max(MarkOut, (double)(M_Transport.Player.Start + M_Transport.FrameLength));
                if (Double.IsNaN(MarkIn) && M_Transport.MarkIn > newMarkOut - M_Transport.FrameLength)
                {
                    M_Transport.MarkIn = newMarkOut - M_Transport.FrameLength;
                }
                M_Transport.MarkOut = newMarkOut;
                if (Simulation)
                {
                    M_Transport.Position = new MTime(MarkOut);
                    M_Transport.MarkOut = M_Transport.Position;
                }
            }
        }
        public void LoadMarkInOutInfo()
        {
            ISettings settings = AppFramework.PublicInterface.Get<ISettings>();
            if (settings != null)
                _mapMarkInOut = settings.ReadObjectBin("MediaEditor", "PreviewClipHistoryD", new Dictionary<Guid, PreviewClipSettingsInfo>());

            if (_DBMainGuid != Guid.Empty && M_Transport != null
                && _mapMarkInOut != null && _mapMarkInOut.ContainsKey(_DBMainGuid))
            {
                MTime markIn = _mapMarkInOut[_DBMainGuid].MarkIn;
                MTime markOut = _mapMarkInOut[_DBMainGuid].MarkOut;
                M_Transport.MarkIn = markIn == MTime.MInfinity ? Source.GetMediaStart() : markIn;
                M_Transport.MarkOut = markOut == MTime.PInfinity ? Source.GetMediaEnd() : markOut;
            }
            else if (M_Transport != null)
            {
                M_Transport.MarkIn = Source.GetMediaStart();
                M_Transport.MarkOut = Source.GetMediaEnd();
            }
        }

        void SaveMarkInOutInfo()
        {
            if (ParentModel == null || (ParentModel as MediaEditorModel).OkButtonClicked == false)
                return;

            if (_DBMainGuid != Guid.Empty && M_Transport != null)
            {
                PreviewClipSettingsInfo settingsInfo = new PreviewClipSettingsInfo();
                settingsInfo.MarkIn = M_Transport.MarkIn == StartPos ? MTime.MInfinity : M_Transport.MarkIn;
                settingsInfo.MarkOut = M_Transport.MarkOut == EndPos ? MTime.PInfinity : M_Transport.MarkOut;
                if (_mapMarkInOut.ContainsKey(_DBMainGuid))
                    settingsInfo.SourceCategory = _mapMarkInOut[_DBMainGuid].SourceCategory;
                else if (Source != null)
                    settingsInfo.SourceCategory = Source.As<ICategories>().Categories;
                else
                    settingsInfo.SourceCategory = SourceCategories.None;
                settingsInfo.Position = M_Transport.Position;


                if (_mapMarkInOut.ContainsKey(_DBMainGuid))
                    _mapMarkInOut[_DBMainGuid] = settingsInfo;
                else
                    _mapMarkInOut.Add(_DBMainGuid, settingsInfo);
                ISettings settings = AppFramework.PublicInterface.Get<ISettings>();
                if (settings != null)
                    settings.WriteObjectBin("MediaEditor", "PreviewClipHistoryD", _mapMarkInOut);
            }
        }

        public System.Windows.Input.ICommand ToggleAudioCommand { get { return _toggleAudioCmd; } }
        private void ExecuteToggleAudio(object parameter)
        {
            M_BaseCE.Mute = !M_BaseCE.Mute;
        }

        public IWaveData WavData
        {
            get { return _WavData; }
            set
            {
                _WavData = value;
                OnPropertyChanged("WavData");
                OnPropertyChanged("DurationInOutValue");
            }
        }

        public TransportModel Transport
        {
            get { return M_Transport as TransportModel; }
            set { OnPropertyChanged("Transport"); }
        }

        public bool IsPlaying
        {
            get { return _IsPlaying; }
            set
            {
                _IsPlaying = value;
                if (!_IsPlaying && Transport != null && Transport.IsPlayerAtEndPos)
                {
                    Transport.Player.Position = Transport.Player.Start;
                }
                OnPropertyChanged("IsPlaying");
            }
        }

        public bool bVideoMode
        {
            get { return _bVideoMode; }
            set
            {
                if (value != _bVideoMode)
                {
                    _bVideoMode = value;
                    RebuildFxCategories();
                    SetEffectLibFilter();
                    OnPropertyChanged("bVideoMode");
                    SelectedCorrectionIdx = -1;
                    SelectedSourceEffectIdx = -1;
                    SelectedEffectIdx = -1;
                    SelectedPropertyOverridesIdx = -1;
                    RebuildFxStack();
                    RebuildEffectEditor();
                    OnPropertyChanged("EffectCategories");
                    UpdateCompactLibrary();
                    if (ViewModeChanged != null)
                        ViewModeChanged(this);
                    OnPropertyChanged("AllowZooming");
                    OnPropertyChanged("IsMonitoringDisabled");
                }
            }
        }

        public ScenesList Scenes
        {
            get { return _Scenes; }
        }

        public KeyframedParametersList Keyframes
        {
            get { return _Keyframes; }
        }
        public double FrameRate
        {
            get
            {
                VideoFormat vf = VideoFormat;
                return vf.FrameLength.IsAssigned && VideoFormat.FrameLength > (MTime)0.0 ?
                    (double)((MTime)1.0 / VideoFormat.FrameLength) : 0;
            }
        }
        public MarkerList Markers
        {
            get { _Markers.FrameRate = FrameRate; return _Markers; }
        }
        public IImageSource ThumbnailSource
        {
            get { return _ThumbnailSource; }
            set
            {
                if (value != _ThumbnailSource)
                {
                    _ThumbnailSource = value;
                    OnPropertyChanged("ThumbnailSource");
                }
            }
        }

        public bool IsVideo
        {
            get
            {
                bool isVideo = false;
                if (Source != null)
                {
                    ICategories cat = Source.As<ICategories>();
                    if (cat != null)
                    {
                        IBaseClip clip = Source.As<IBaseClip>();
                        isVideo = ((cat.Categories & SourceCategories.Video) > 0 && clip != null && !clip.ClipDuration.IsInfinity);
                    }
                }
                return isVideo;
            }
        }
    }
}
