/*
 * Builds and refreshes the effect, correction, channel-mixer and transition editor models for the
 * clip being edited, and handles the events those editors and the transport raise.
 * RebuildEffectEditor reads _curEditEffect and either hands off to a specialised rebuild or, for
 * property and effect editing, finds the operator through the Fx stack and
 * EffectCollectionHandler. EditEffect or EditCorrectionsEffect then fills the model, and
 * RefreshFxStack points the matching stack items at it. Most editors get their stereoscopic
 * environment from GetEnviroment. The created and setted handlers map composite controls (EQ band,
 * white balance) onto several operator parameters.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.ComponentModel;
using System.IO;

using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.Api;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.EditorComponents.Util;

using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;
using SourceCategories = Braveren.TaltaNia.SourceCategories;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public partial class TimelineMediaEditorModel : EditorModel, IMediaEditorKeyframeContentModel
    {
        private ConditionEnvironment GetEnviroment()
        {
            // A fresh environment is built on each call, so a stereoscopic type that neither
            // source nor sequence supplies stays at the environment's default.
            ConditionEnvironment resEnv = new ConditionEnvironment();

            //设备信息
            MTime? seqframeLength = null;
            // A null _source yields a null resolution, which skips the source step entirely.
            IResolution pResolution = _source == null ? null : _source.As<IResolution>();
            VideoSourceInfo currentVSinfo;
            if (pResolution != null && pResolution.GetVideoSourceInfo(MTime.Zero, out currentVSinfo))
            {
                seqframeLength = currentVSinfo.VideoFormat.FrameLength;

                // The stereoscopic type is nullable and is copied only when the format sets it.
                if (currentVSinfo.VideoFormat.StereoscopicType != null)
                {
                    resEnv.Stereoscopic = (StereoscopicType)currentVSinfo.VideoFormat.StereoscopicType;
                }
            }

            //当前Sequence信息
            if (_seq != null)
            {
                pResolution = _seq.As<IResolution>();
                VideoSourceInfo currentUnitySeqInfo;
                if (pResolution != null && pResolution.GetVideoSourceInfo(MTime.Zero, out currentUnitySeqInfo))
                {
                    seqframeLength = currentUnitySeqInfo.VideoFormat.FrameLength;

                    // The sequence's stereoscopic type replaces the source's only in effect editor
                    // mode. Otherwise the value taken from the source stands even when a sequence
                    // exists.
                    if (IsEffectEditorMode && currentUnitySeqInfo.VideoFormat.StereoscopicType != null)
                    {
                        resEnv.Stereoscopic = (StereoscopicType)currentUnitySeqInfo.VideoFormat.StereoscopicType;
                    }
                }
            }
            return resEnv;
        }

        // update value property bag & value property group & envrionment 
        protected void EditEffect(IEffect effect, IEffectModel EffectEditor, bool setVirtualFirst = true, bool enableKeyframe = false)
        {
            EffectEditor.VirtualProperty = null; // clear the virtual first
            EffectEditor.ExtendedParameters = true;
            EffectEditor.Duration = (MTime)Duration;

            // update the environment
            EffectEditor.Environment = GetEnviroment();

            // The position is made relative to the clip's record-in. For example, _position 150
            // and _recIn 100 give CurrentPos 50.
            EffectEditor.CurrentPos = (MTime)(_position - _recIn);

            // Without keyframing, the model is told to ignore keyframe changes rather than allow
            // them.
            EffectEditor.AllowKeyframes = enableKeyframe ? EffectModelKeyframeMode.Allow : EffectModelKeyframeMode.IgnoreChanges;

            // Both branches end with IsVirtual false. setVirtualFirst only decides whether that
            // happens before or after TheEffect is assigned, so the model sees the two changes in
            // that order.
            if (setVirtualFirst)
            {
                EffectEditor.IsVirtual = false;
            }
            EffectEditor.TheEffect = effect;
            if (!setVirtualFirst)
            {
                EffectEditor.IsVirtual = false;
            }

            EffectEditor.ParentSequence = _seq;
            EffectEditor.ParentTrack = _track;
            // This step expects _source to be set, because As is called on it directly, unlike the
            // null check in GetEnviroment.
            EffectEditor.ParentClip = _source.As<IBaseClip>();

            SetValuePropertyKeyframeExpand(EffectEditor.TheBag, IsKeyframeExpand);
        }

        protected void EditCorrectionsEffect(TimelineFxItem item, IEffectModel EffectEditor)
        {
            IEffectPropertyHelper Helper =
                PublicInterface.Get<IEffectPropertyHelper>();

            // Without the helper service or a database record, the method returns and the editor
            // keeps whatever it showed before.
            if (Helper == null || _dbObj == null || _dbObj.Record == null)
            {
                return;
            }

            // The default corrections depend on the asset type of the clip's record. An empty or
            // null list also leaves the editor untouched.
            List<IOperatorProperty> correctionsList = Helper.GetDefaultCorrections(_dbObj.Record.AssetType);

            if (correctionsList == null || correctionsList.Count == 0)
            {
                return;
            }
            // Extended parameters are turned off only when the item is the channel mixer. A null
            // item keeps them on.
            EffectEditor.ExtendedParameters = item == null || !item.EffectId.Equals(channelMixerID);

            EffectEditor.Duration = (MTime)Duration;

            // update the environment
            EffectEditor.Environment = GetEnviroment();

            EffectEditor.CurrentPos = (MTime)(_position - _recIn);

            // Corrections are shown virtually: no real effect object is attached, only an operator
            // property taken from the defaults.
            EffectEditor.TheEffect = null;
            EffectEditor.IsVirtual = true;
            // List.Find returns null when no default correction has the item's EffectId, so an
            // unmatched item ends up with no virtual property, as a null item does.
            EffectEditor.VirtualProperty = item == null ? null : correctionsList.Find(iEP => iEP.ID == item.EffectId);

            EffectEditor.ParentSequence = _seq;
            EffectEditor.ParentTrack = _track;
            EffectEditor.ParentClip = _source.As<IBaseClip>();

            SetValuePropertyKeyframeExpand(EffectEditor.TheBag, IsKeyframeExpand);
        }

        /// <summary>
        /// Each item in the stack ends with either this editor model or null. Non-virtual models
        /// match an item by effect ObjectId; virtual models match by VirtualProperty.ID against the
        /// item's EffectId.
        /// </summary>
        protected void RefreshFxStack(TimelineFxCollection FxStackCollection, IEffectModel EffectEditor)
        {
            // The first pass clears the editor on every item that does not match. Because && binds
            // tighter than ||, each condition reads as (non-virtual and mismatch) or (virtual and
            // mismatch).
            for (int i = 0; i < FxStackCollection.Count; i++)
            {
                if (!EffectEditor.IsVirtual && (EffectEditor.TheEffect == null || EffectEditor.TheEffect.ObjectId != FxStackCollection[i].ObjectID) ||
                    EffectEditor.IsVirtual && (EffectEditor.VirtualProperty == null || EffectEditor.VirtualProperty.ID != FxStackCollection[i].EffectId))
                {
                    FxStackCollection[i].EffectEditor = null;
                }
            }

            // The second pass assigns the model to every matching item, so all non-matching items
            // are already cleared before any match is set.
            for (int i = 0; i < FxStackCollection.Count; i++)
            {
                if (!EffectEditor.IsVirtual && (EffectEditor.TheEffect != null && EffectEditor.TheEffect.ObjectId == FxStackCollection[i].ObjectID) ||
                    EffectEditor.IsVirtual && (EffectEditor.VirtualProperty != null && EffectEditor.VirtualProperty.ID == FxStackCollection[i].EffectId))
                {
                    FxStackCollection[i].EffectEditor = EffectEditor;
                }
            }
        }

        protected void RebuildEffectEditor_ChannelMixer()
        {
            if (this.CurrentEffectModel == null)
            {
                return;
            }

            // A non-negative index within _effects.Corrections means the source already carries a
            // real audio channel-mixer correction.
            int correctionIdx = EffectCollectionHandler.FindCorrectionPos(_source, channelMixerID, SourceCategories.Audio);

            if (correctionIdx >= 0 && correctionIdx < _effects.Corrections.Count)
            {
                // The initialized flag is reset so that InitChannelMixer runs its setup again
                // instead of skipping it.
                this._ChannelMixerInitialized = false;
                InitChannelMixer();
            }
            else
            {
                // With no real correction, the mixer is shown as a virtual default correction for
                // the first FxChannelMixer item, or for none when the stack is empty.
                EditCorrectionsEffect(FxChannelMixer.Count == 0 ? null : FxChannelMixer[0], ChannelMixer);
                UpdateChannelMixerEffectEditor();
            }

            // The noise profile UI is refreshed only when the corrections being edited are noise
            // reduction.
            if (CurEditCorrections == CorrectionsType.NoiseReduction)
            {
                CurrentEffectModel.NoiseProfileModel.UpdateUIProperty();
            }

            RefreshFxStack(FxChannelMixer, ChannelMixer);
        }

        protected void RebuildEffectEditor()
        {
            if (CurrentEffectModel == null)
            {
                return;
            }

            IEffectModel OPropEditor = CurrentEffectModel;
            IEffectCollection effects = _effects.Effects;
            TimelineFxCollection FxStack = FxProperty;
            int FxIndex = 0;
            bool enableKeyframe = false;

            // These three steps clear state that belongs to other edit types, so switching away
            // from transitions, panorama or corrections does not leave their flags set.
            if (_curEditEffect != CurEditEffectType.TransitionIn &&
                        _curEditEffect != CurEditEffectType.TransitionOut)
            {
                IsEditSeamlessTransition = false;
            }

            if (_curEditEffect != CurEditEffectType.Panorama)
            {
                IsEditFishEye = false;
            }

            if (_curEditEffect != CurEditEffectType.Corrections)
            {
                LastEditCorrections = CorrectionsType.None;
            }

            // Specialised edit types rebuild themselves and return. Only Property, Effect and
            // unknown types reach the shared path below.
            switch (_curEditEffect)
            {
                // Property editing keeps FxProperty with index 0 and turns keyframes on. The
                // default case uses the same stack with keyframes off.
                case CurEditEffectType.Property:
                    enableKeyframe = true;
                    break;
                case CurEditEffectType.Corrections:
                    RebuildEffectEditor_Corrections();
                    return;
                case CurEditEffectType.Color:
                    RebuildEffectEditor_Color();
                    return;
                case CurEditEffectType.Panorama:
                    RebuildEffectEditor_Panorama();
                    return;
                case CurEditEffectType.Effect:
                    // Effect editing switches to the FxEffect stack and uses the selected effect's
                    // position in it.
                    FxStack = FxEffect;
                    FxIndex = _selectedEffectIdx;
                    enableKeyframe = true;
                    break;
                case CurEditEffectType.PanAndZoom:
                    RebuildEffectEditor_PanAndZoom();
                    RefreshPAZKeyframe();
                    return;
                case CurEditEffectType.TransitionIn:
                case CurEditEffectType.TransitionOut:
                    RebuildTransition();
                    return;
                case CurEditEffectType.ChannelMixer:
                    RebuildEffectEditor_ChannelMixer();
                    return;
                case CurEditEffectType.TimeRemapping:
                    RebuildEffectEditor_TimeRemapping();
                    return;
                default:
                    break;
            }

            OperatorId operatorID;
            int operatorIdx;
            EffectUsage unused1;
            SourceCategories unused2;

            // GetEffectIDIdx turns the stack position into an operator id, its occurrence index
            // and a source category. All three are needed to locate the operator on the clip.
            if (effects != null &&
                FxStack.Count > 0 &&
                FxStack.GetEffectIDIdx(FxIndex, out operatorID, out operatorIdx, out unused1, out unused2))
            {
                int index = -1;

                // FindOperatorPos maps the operator to its index in the clip's effect collection.
                // The out value named unused2 is passed in as the category.
                index = EffectCollectionHandler.FindOperatorPos(_track, _source.As<IBaseClip>(), operatorID, operatorIdx, unused2);

                // An operator that cannot be found leaves the editor and the stack as they were.
                if (index == -1)
                {
                    return;
                }

                EditEffect(effects[index], OPropEditor, true, enableKeyframe);
                // The stack is refreshed only after EditEffect, because the matching relies on the
                // model's new TheEffect.
                RefreshFxStack(FxStack, OPropEditor);

                if (CurrentEffectModel != null)
                {
                    CurrentEffectModel.NotifyUpdatePropertyPreset();
                }
            }
        }

        protected void RebuildTransition()
        {
            // The rebuild runs only when the edit type is TransitionIn. IsEditTransIn then decides
            // whether the fade-in or fade-out at _clipIndex is loaded.
            if (CurEditEffect != CurEditEffectType.TransitionIn)
            {
                return;
            }

            ITransition transition = null;

            if (IsEditTransIn)
            {
                transition = _track.GetFadeIn(_clipIndex);
            }
            else
            {
                transition = _track.GetFadeOut(_clipIndex);
            }

            EditTransition(transition);
        }

        protected void EditTransition(ITransition transition)
        {
            // Without a transition editor, the seamless flag is cleared so it cannot stay set from
            // an earlier transition.
            if (M_TransitionEditor == null)
            {
                IsEditSeamlessTransition = false;
                return;
            }

            //设备信息
            ConditionEnvironment environment = new ConditionEnvironment();

            // Unlike GetEnviroment, the transition environment and frame length come from this
            // model's own FrameLength and VideoFormat.
            MTime? seqframeLength = (MTime)FrameLength;
            if (VideoFormat != null && VideoFormat.StereoscopicType != null)
            {
                environment.Stereoscopic = (StereoscopicType)VideoFormat.StereoscopicType;
            }

            M_TransitionEditor.AllowKeyframes = EffectModelKeyframeMode.Allow;
            M_TransitionEditor.ExtendedParameters = true;
            M_TransitionEditor.Duration = (MTime)Duration;

            if (seqframeLength != null)
            {
                M_TransitionEditor.FrameLength = seqframeLength.Value;
            }

            M_TransitionEditor.Environment = environment;

            // The transition is assigned after duration, frame length and environment, so the
            // editor already has them when it receives it.
            M_TransitionEditor.TheTransition = transition;

            SetValuePropertyKeyframeExpand(M_TransitionEditor.TheBag, IsKeyframeExpand);

            IOperatorProperty prop = (transition == null) ? null : transition.GetProperty(SourceCategories.Transition);
            // The edit counts as seamless only when the transition's property ID equals
            // m_SeamlessTransitionID. A null transition or property gives false.
            if (prop != null && m_SeamlessTransitionID == prop.ID)
            {
                IsEditSeamlessTransition = true;
            }
            else
            {
                IsEditSeamlessTransition = false;
            }
        }

        /// <summary>
        /// An effect editor is checked before a transition editor. When neither has a current
        /// object, the method returns false with a null object id and a default operator id.
        /// </summary>
        private Boolean GetIDs(Object sender, out ID objectID, out OperatorId operatorID)
        {
            IEffectModel effectEditor = sender as IEffectModel;
            ITransitionModel transitionEditor = sender as ITransitionModel;

            if (effectEditor != null && effectEditor.TheEffect != null)
            {
                objectID = effectEditor.TheEffect.ObjectId;
                operatorID = effectEditor.TheEffectProperty.ID;
            }
            else if (transitionEditor != null && transitionEditor.TheTransition != null)
            {
                objectID = transitionEditor.TheTransition.ObjectId;
                operatorID = transitionEditor.TheTransitionProperty.ID;
            }
            else
            {
                objectID = null;
                operatorID = new OperatorId();

                return false;
            }

            return true;
        }

        /// <summary>
        /// The returned property goes onto whichever editor kind the sender is. It returns false
        /// for a null property or an unknown sender.
        /// </summary>
        Boolean ApplyProperty(Object sender, IOperatorProperty iOP)
        {
            if (iOP == null)
            {
                return false;
            }

            IEffectModel effectEditor = sender as IEffectModel;
            ITransitionModel transitionEditor = sender as ITransitionModel;

            if (effectEditor != null)
            {
                effectEditor.TheEffectProperty = iOP;
            }
            else if (transitionEditor != null)
            {
                transitionEditor.TheTransitionProperty = iOP;
            }
            else
            {
                return false;
            }

            return true;
        }

        void OnEffectEditorQueryCustomUI(object sender, EventArgs e)
        {
            ID ObjectID;
            OperatorId OperatorID;
            if (!GetIDs(sender, out ObjectID, out OperatorID))
            {
                return;
            }
            //Handle对象应该为主Window
            System.Windows.Window MainWind = System.Windows.Application.Current.MainWindow;
            // The owner handle comes from the first active application window, falling back to the
            // main window when none is active.
            foreach (System.Windows.Window Window_Single in System.Windows.Application.Current.Windows)
            {
                if (Window_Single.IsActive)
                {
                    MainWind = Window_Single;
                    break;
                }
            }
            WindowInteropHelper OwnerWindowHelper = new WindowInteropHelper(MainWind);
            EffectEditorQueryCustomUIArgs tParam = new EffectEditorQueryCustomUIArgs(ObjectID, OperatorID, OwnerWindowHelper.Handle);
            if (delegateEvent != null)
            {
                IDesktop iD = PublicInterface.Get<IDesktop>();
                if (iD != null)
                {
                    // The studio is disabled while delegateEvent runs synchronously and re-enabled
                    // afterwards. A result the handler sets in res is applied to the sending
                    // editor in between. Without an IDesktop service nothing is raised.
                    iD.DisableStudio();
                    delegateEvent(tParam);
                    if (tParam.res != null)
                    {
                        ApplyProperty(sender, tParam.res);
                    }
                    iD.EnableStudio();
                }
            }
        }

        void OnEffectQueryStabilize(object sender, EventArgs e)
        {
            // The stabilize query carries no data and its arguments are not read after the call.
            EffectQueryStabilizeArgs tParam = new EffectQueryStabilizeArgs();
            if (delegateEvent != null)
            {
                delegateEvent(tParam);
            }
        }

        private void OnMorphingTransitionEdit(Object sender, EventArgs e)
        {
            // As in RebuildTransition, only the TransitionIn edit type proceeds. IsEditTransIn
            // picks fade-in or fade-out for the args.
            if (CurEditEffect != CurEditEffectType.TransitionIn)
            {
                return;
            }

            TransitionType tyepFF;

            if (IsEditTransIn)
            {
                tyepFF = TransitionType.FadeIn;
            }
            else
            {
                tyepFF = TransitionType.FadeOut;
            }
            MorphingTransitionEditArgs tParam = new MorphingTransitionEditArgs(TrackIndex, ClipIndex, tyepFF);

            if (delegateEvent != null)
            {
                delegateEvent(tParam);
            }
        }

        private void TimelineModelPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "NavigatorStartTime":
                case "NavigatorTimespan":
                case "VisibleStartTime":
                case "VisibleTimespan":
                    {
                        // Navigator and visible-range changes affect the transition view only
                        // while this model is active and a transition is being edited.
                        if (IsActive)
                        {
                            if (CurEditEffect == CurEditEffectType.TransitionIn ||
                                CurEditEffect == CurEditEffectType.TransitionOut)
                            {
                                RefreshTransitionTime(false);
                                UpdateTransitionProperties();
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        private void TransportChanged(Object sender, PropertyChangedEventArgs e)
        {
            ITransportModel Model = sender as ITransportModel;
            switch (e.PropertyName)
            {
                case "MarkIn":
                    // Each mark change also announces the matching clip-relative property, so
                    // bindings to both forms update.
                    this.OnPropertyChanged("MarkIn");
                    this.OnPropertyChanged("MarkInClipRel");
                    break;
                case "MarkOut":
                    this.OnPropertyChanged("MarkOut");
                    this.OnPropertyChanged("MarkOutClipRel");
                    break;
                case "Peaks":
                    // The level meter takes the first two peak values.
                    AudioLevels = new AudioMeterLevels(new double[] { Model.Player.Peaks[0], Model.Player.Peaks[1] });
                    break;
                case "PeaksFA":
                    {
                        // The spectrum takes 32 bands, one per index, so Player.Peaks must hold at
                        // least 32 entries here.
                        double[] levels = new double[32];
                        for (int idx = 0; idx < 32; idx++)
                        {
                            double value = Model.Player.Peaks[idx];
                            levels[idx] = value + ((value != 0 && value == levels[idx]) ? 0.0001 : 0);
                        }

                        Spectrum = new AudioMeterLevels(levels);
                    }
                    break;
                default: break;
            }
        }

        private MTime GetPosInClip(MTime posInTimeline)
        {
            // Timeline time is converted to clip time. For example, position 200, RecIn 100 and
            // MarkIn 30 give 130.
            return posInTimeline - (MTime)RecIn + (MTime)MarkIn;
        }

        private void GetWaveData(string VideoFileName)
        {
            WaveStream WS = null;
            // The last four characters are replaced with "_1.wav", so "clip.avi" becomes
            // "clip_1.wav".
            string WaveFileName = VideoFileName.Substring(0, VideoFileName.Length - 4) + "_1.wav";
            if (!File.Exists(WaveFileName))
                WaveFileName = VideoFileName.Substring(0, VideoFileName.Length - 6) + "A0.wav";
            if (File.Exists(WaveFileName))
            {
                // An open failure is swallowed and leaves WS null, so WavData keeps its previous
                // value.
                try
                {
                    WS = new WaveStream(WaveFileName);
                }
                catch
                {
                }
            }
            if (WS == null)
                return;
            // The stream is closed only after WaveData has been built from it.
            WavData = new WaveData(WS,1000);
            WS.Close();
        }

        private void GetWaveData(IWavform wf)
        {
            if(wf == null)
            {
                return;
            }

            MTime fromCPos = new MTime();
            MTime toCPos = new MTime();

            // The range spans the clip plus both overlaps. For example, recIn 100, duration 50,
            // overlap-in 10 and overlap-out 5 give 90 to 155, so toCPos is 65. Without a track or
            // source, both ends stay default.
            if (_track != null && _source != null)
            {
                uint clipIndex = _track.GetClipIndex(_source.ObjectId);
                MTime PreHangin = _track.GetOverlapIn(clipIndex);
                MTime PreHangout = _track.GetOverlapOut(clipIndex);
                MTime RecIn = _track.GetRecIn(clipIndex) - PreHangin;
                MTime RecOut = _track.GetRecIn(clipIndex) + _track.GetDuration(clipIndex) + PreHangout;

                fromCPos = (MTime)0d;
                toCPos = RecOut - RecIn;
            }
            
            WavData = new Wavform2Wavedata(wf, fromCPos, toCPos);
        }

        // texts:
        //   MediaEditor_Hz
        //   MediaEditor_dB
        private void OnEffectEditorDefaultPropCreated(object sender, PropertyCreatedArgs e)
        {
            // Setting e.Handled marks a control as created here. Cases that match nothing leave
            // Handled untouched.
            string controlType = e.ControlDescription.GetAttribute(OperatorXMLTags.UIDesc_Editor_Control_Type);
            string description = e.ControlDescription.GetAttribute(OperatorXMLTags.UIDesc_Editor_Control_Description);

            if (EffectCategories == SourceCategories.Audio)
            {
                if (e.ValueProperty is ValuePropertyDouble)
                {
                    e.ValueProperty.CustomizedControlType = "AudioDouble";
                    e.Handled = true;
                }
                else if (controlType == "EqBand")
                {
                    // An EqBand control reads its three parameters by position 0, 1 and 2:
                    // frequency in Hz, Q, and gain in dB. These are combined into one EQ band
                    // property.
                    ValuePropertyBase freqProp = OperatorPropertyBagHelper.CreateNumericProperty(e.OperatorProperties, e.ControlDescription, "", 0, false, description);
                    freqProp.Unit = StringTranslator.GetString("MediaEditor_Hz");
                    ValuePropertyBase qProp = OperatorPropertyBagHelper.CreateNumericProperty(e.OperatorProperties, e.ControlDescription, "", 1, false, description);
                    ValuePropertyBase gainProp = OperatorPropertyBagHelper.CreateNumericProperty(e.OperatorProperties, e.ControlDescription, "", 2, false, description);
                    gainProp.Unit = StringTranslator.GetString("MediaEditor_dB");
                    e.ValueProperty = new EqBandValueProperty(e.ControlID, e.ControlDescription.name, freqProp, qProp, gainProp)
                    {
                        Hint = description,
                        Tooltip = description
                    };
                    e.Handled = true;
                }
            }
            else
            {
                // White balance needs exactly three parameter IDs. The fourth out argument of
                // GetNumericParameterInfo is the value used for temperature, tint and rotation;
                // min, max and step are overwritten each call and ignored.
                if (controlType == "WhiteBalanceControl" && e.ControlDescription.ParameterIDs.Count == 3)
                {
                    double temp, tint, rotation, min, max, step;
                    e.OperatorProperties.GetNumericParameterInfo(e.ControlDescription.ParameterIDs[0], out min, out max, out temp, out step);
                    e.OperatorProperties.GetNumericParameterInfo(e.ControlDescription.ParameterIDs[1], out min, out max, out tint, out step);
                    e.OperatorProperties.GetNumericParameterInfo(e.ControlDescription.ParameterIDs[2], out min, out max, out rotation, out step);

                    WhiteBalanceValue value = new WhiteBalanceValue(temp, tint, rotation);
                    e.ValueProperty = new WhiteBalanceValueProperty(e.ControlID, e.ControlDescription.name, description, value);
                    e.ValueProperty.NameVisible = false;
                    e.Handled = true;
                }
                else if (controlType == "WhiteBalanceSelectorControl" && e.ControlDescription.ParameterIDs.Count == 2)
                {
                    double sldTempValue, sldTintValue, min, max, step;
                    e.OperatorProperties.GetNumericParameterInfo(e.ControlDescription.ParameterIDs[0], out min, out max, out sldTempValue, out step);
                    e.OperatorProperties.GetNumericParameterInfo(e.ControlDescription.ParameterIDs[1], out min, out max, out sldTintValue, out step);

                    // The selector takes two parameters whose values are truncated to int.
                    WhiteBalanceSelectorValue value = new WhiteBalanceSelectorValue((int)sldTempValue, (int)sldTintValue);
                    e.ValueProperty = new WhiteBalanceSelectorValueProperty(e.ControlID, e.ControlDescription.name, description, value);
                    e.ValueProperty.NameVisible = false;
                    e.Handled = true;
                }
            }
        }

        private void OnEffectEditorPropertySetted(object sender, PropertySettedArgs e)
        {
            // EQ band values flow from the value property into the three operator parameters at
            // e.Position.
            if (e.ValueProperty is EqBandValueProperty)
            {
                OperatorPropertyBag.SetNumericProperty(e.OperatorProperties, e.ControlDescription.ParameterIDs[0], e.Position, (e.ValueProperty as EqBandValueProperty).ValueFreq);
                OperatorPropertyBag.SetNumericProperty(e.OperatorProperties, e.ControlDescription.ParameterIDs[1], e.Position, (e.ValueProperty as EqBandValueProperty).ValueQ);
                OperatorPropertyBag.SetNumericProperty(e.OperatorProperties, e.ControlDescription.ParameterIDs[2], e.Position, (e.ValueProperty as EqBandValueProperty).ValueGain);
                e.Handled = true;
            }
            else if (e.ValueProperty is WhiteBalanceValueProperty)
            {
                // For white balance the direction is reversed: interpolated parameter values at
                // e.Position are read back into the value property.
                WhiteBalanceValueProperty wbProp = e.ValueProperty as WhiteBalanceValueProperty;
                double sldTempValue = ((e.OperatorProperties.GetParameter(e.ControlDescription.ParameterIDs[0]).InterpolatedValue(e.Position)) as TypedParameterValue<double>).Value;
                double sldTintValue = ((e.OperatorProperties.GetParameter(e.ControlDescription.ParameterIDs[1]).InterpolatedValue(e.Position)) as TypedParameterValue<double>).Value;

                wbProp.Value.CBCR = new WhiteBalanceValue_CBCR(sldTempValue, sldTintValue);
                wbProp.Value.Rotation = ((e.OperatorProperties.GetParameter(e.ControlDescription.ParameterIDs[2]).InterpolatedValue(e.Position)) as TypedParameterValue<double>).Value;
                e.Handled = true;
            }
            else if (e.ValueProperty is WhiteBalanceSelectorValueProperty)
            {
                WhiteBalanceSelectorValueProperty wbProp = e.ValueProperty as WhiteBalanceSelectorValueProperty;
                // The selector reads its parameters as int values, unlike the double values used
                // by the white balance control.
                int sldTempValue = ((e.OperatorProperties.GetParameter(e.ControlDescription.ParameterIDs[0]).InterpolatedValue(e.Position)) as TypedParameterValue<int>).Value;
                int sldTintValue = ((e.OperatorProperties.GetParameter(e.ControlDescription.ParameterIDs[1]).InterpolatedValue(e.Position)) as TypedParameterValue<int>).Value;
                wbProp.Value.CBCR = new WhiteBalanceSelectorValue_CBCR(sldTempValue, sldTintValue);
                e.Handled = true;
            }
        }
    }
}
