/*
 * Routes effect-editor callbacks for a timeline clip's color tools and audio channel mixer into
 * document and command operations. The area-select and white-balance flows share one start
 * version: on start they protect the current document version and deactivate the edited effect,
 * and on completion they reactivate it, purge the versions recorded in between and lift the
 * protection. Selective-color edits use the same protect and purge pair around parameter and
 * interpolation commands, which are created through the command registry and run on
 * CommandSequence once TryLockContext succeeds. The channel mixer is bound to an existing
 * correction or marked virtual, its presets are filtered by the source's channel count, and its
 * audio level is kept in step with the track's fader keys. Color grading adds each color op in a
 * fixed layer order.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using ICommand = System.Windows.Input.ICommand;
using DragRange = Braveren.RenroTia.EditorComponents.Util.DragRange;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	public partial class TimelineMediaEditorModel : EditorModel, IMediaEditorKeyframeContentModel, IMediaEditorKeyframeMunipulatorContorl, IMediaEditorKeyframeGroupContentModel, ISubEditorModel, IEditorModel, IModel, INotifyPropertyChanged, ICommandSequenceHolder
	{
		/// <summary>
		/// Answers a query for composite value properties by flattening each into an ordered
		/// parameter list and setting Handled. A property of any other type leaves the args
		/// untouched, so another handler can still answer.
		/// </summary>
		private void OnEffectEditorPropertyQueried(object sender, PropertyQueriedArgs e)
		{
			if (e.ValueProperty is EqBandValueProperty EqVP)
			{
				e.ValuesList = new List<ParameterValue>();
				// The values are appended in a fixed order (frequency, Q, gain), so a value's list
				// position tells which parameter it is.
				e.ValuesList.Add(OperatorPropertyBag.NumericValuePropertyToParameterValue(EqVP.ValueFreq));
				e.ValuesList.Add(OperatorPropertyBag.NumericValuePropertyToParameterValue(EqVP.ValueQ));
				e.ValuesList.Add(OperatorPropertyBag.NumericValuePropertyToParameterValue(EqVP.ValueGain));

				e.Handled = true;
				return;
			}

			if (e.ValueProperty is WhiteBalanceValueProperty WBP)
			{
				e.ValuesList = new List<ParameterValue>();
				e.ValuesList.Add(new TypedParameterValue<double>(ParameterType.Double, WBP.Value.CB));
				e.ValuesList.Add(new TypedParameterValue<double>(ParameterType.Double, WBP.Value.CR));
				e.ValuesList.Add(new TypedParameterValue<double>(ParameterType.Double, WBP.Value.Rotation));


				e.Handled = true;
				return;
			}

			if (e.ValueProperty is WhiteBalanceSelectorValueProperty WBSP)
			{
				e.ValuesList = new List<ParameterValue>();
				// Unlike the white-balance values above, the selector's CB and CR are sent as
				// Int32 parameters.
				e.ValuesList.Add(new TypedParameterValue<int>(ParameterType.Int32, WBSP.Value.CB));
				e.ValuesList.Add(new TypedParameterValue<int>(ParameterType.Int32, WBSP.Value.CR));

				e.Handled = true;
				return;
			}
		}

		public event EffectColorSelectAreaEventHandler EffectColorSelectArea;

		/// <summary>
		/// Runs a three-phase protocol keyed on PropertyName. The start phase stores and protects
		/// the current version and deactivates the effect before forwarding the event. The revert
		/// phase only reactivates. The complete phase reactivates, purges and unprotects.
		/// Completion reads _colorBeginDocumentVersion, so it relies on a prior start having stored
		/// that value.
		/// </summary>
		void EffectEditor_EffectColorSelectArea(object sender, EffectColorSelectAreaEventArgs e)
		{
            if (e.PropertyName == "ColorSelectArea")
            {
                _colorBeginDocumentVersion = Document.DocumentVersion;
                Document.SetVersionProtection(_colorBeginDocumentVersion, true);
                ActiveEffect(false);
                if (EffectColorSelectArea != null)
                {
                    EffectColorSelectArea(sender, e);
                }
            }
            else if (e.PropertyName == "ColorSelectAreaRevertIsActiveChange")
            {
                ActiveEffect(true);
            }
            else if (e.PropertyName == "CompleteColorSelectArea")
            {
                ActiveEffect(true);
                // Drops the document versions recorded since the start version. The protection set
                // at the start is released only after this purge.
                Document.PurgeBetween(_colorBeginDocumentVersion, Document.DocumentVersion);
                Document.SetVersionProtection(_colorBeginDocumentVersion, false);
            }
        }

		/// <summary>
		/// In Color mode only the first color op is toggled. In Effect mode the selected effect is
		/// toggled only when the index is in range: an index of 2 with two effects changes nothing.
		/// Any other edit mode does nothing.
		/// </summary>
		private void ActiveEffect(bool IsActive)
		{
			switch (CurEditEffect)
			{
				case TimelineMediaEditorModel.CurEditEffectType.Color:
					{
						if (_fxColor != null && _fxColor.Count > 0)
						{
							_fxColor[0].IsActive = IsActive;
						}
						break;
					}
				case TimelineMediaEditorModel.CurEditEffectType.Effect:
					{
						// Is there an effect, and a valid selection index
						if (FxEffect != null && SelectedEffectIdx != -1
							&& FxEffect.Count > SelectedEffectIdx)
						{
							FxEffect[SelectedEffectIdx].IsActive = IsActive;
						}
						break;
					}
			}
		}

		public event EffectColorBasicWhiteBalanceEventHandler EffectColorBasicWhiteBalance;

		/// <summary>
		/// Same start, revert and complete protocol as area selection, and it shares
		/// _colorBeginDocumentVersion with it. A start in one flow therefore overwrites the start
		/// version stored by the other.
		/// </summary>
		void EffectEditor_EffectColorBasicWhiteBalance(object sender, EffectColorBasicWhiteBalanceEventArgs e)
		{
			if (e.PropertyName == "ColorBasicWhiteBalance")
			{
				_colorBeginDocumentVersion = Document.DocumentVersion;
				Document.SetVersionProtection(_colorBeginDocumentVersion, true);
				ActiveEffect(false);
				if (EffectColorBasicWhiteBalance != null)
				{
					EffectColorBasicWhiteBalance(sender, e);
				}
			}
			else if (e.PropertyName == "ColorBasicWhiteBalanceRevertIsActiveChange")
			{
				ActiveEffect(true);
			}
			else if (e.PropertyName == "CompleteColorBasicWhiteBalance")
			{
				ActiveEffect(true);
				Document.PurgeBetween(_colorBeginDocumentVersion, Document.DocumentVersion);
				Document.SetVersionProtection(_colorBeginDocumentVersion, false);
			}
		}

		public event ColorHSLAdjustEventHandler ColorHSLAdjust;

		/// <summary>
		/// Only the HSLAdjust name is forwarded. Unlike the two flows above, this path sets no
		/// version protection.
		/// </summary>
		void EffectEditor_ColorHSLAdjust(object sender, ColorHSLAdjustEventArgs e)
		{
			if (e.PropertyName == "HSLAdjust")
			{
				if (ColorHSLAdjust != null)                
				{
					ColorHSLAdjust(sender, e);
				}
			}
		}

		/// <summary>
		/// Wraps a selective-color add or delete in version protection. The property bag supplies
		/// three results: enable actions, preset parameter IDs and channel parameter IDs. The
		/// enabled and preset parameter sets are applied first, at position 0. The interpolation
		/// actions follow.
		/// </summary>
		void EffectEditor_SelectiveColorAdjust(object sender, EffectSelectiveColorEventArgs e)
		{
			// start to protect document version            
			_addAnotherColorAndDeleteBeginDocumentVersion = Document.DocumentVersion;
			Document.SetVersionProtection(_addAnotherColorAndDeleteBeginDocumentVersion, true);

			object enableActions;
			object presetParams;
			object channelParams;

            ((EffectPropertyModel)CurrentEffectModel).EffectPropertyBag.GetActionsForAddAnotherColorAndDelete(e.ValueProperty, e.PropertyName, out enableActions, out presetParams, out channelParams);

			//set preset params for their Position at 0
			this.OnEffectParametersChangedForEffect2(OperatorParameterAction.tkEnabledParameterSet, new MTime(0F), channelParams as int[]);                        
			this.OnEffectParametersChangedForEffect2(OperatorParameterAction.tkPresetParameterSet, new MTime(0F), presetParams as int[]);

			// The interpolation actions are committed only once the property has stopped changing.
			// While it is still changing they run as a simulation.
			if (enableActions is OperatorInterpolationAction[])
			{
				this.OnEffectParametersChangedForEffect(enableActions as OperatorInterpolationAction[], !e.ValueProperty.Changing);
			}

            // stop to protect document version   
            Document.PurgeBetween(_addAnotherColorAndDeleteBeginDocumentVersion, Document.DocumentVersion);
            Document.SetVersionProtection(_addAnotherColorAndDeleteBeginDocumentVersion, false);
		}		

		/// <summary>
		/// Builds an interpolation command for the current effect. Keys snap within one frame
		/// length, keyframe sync is off and the duration is RecOut minus RecIn. Simulate is the
		/// inverse of commit. Empty actions, or a missing sequence or track, return before any
		/// command is created.
		/// </summary>
		private void OnEffectParametersChangedForEffect(OperatorInterpolationAction[] actions, bool commit)
		{
			if ((actions.Length == 0) || (_seq == null) || (_track == null))
			{
				return;
			}
			ICommandRegistry commandRegistry = PublicInterface.Get<ICommandRegistry>();
			IEffectInterpolationCommand seffectinterpolationcommand = commandRegistry.CreateCommand<IEffectInterpolationCommand>();
			seffectinterpolationcommand.EffectId = CurrentEffectModel.TheEffect.ObjectId;
			seffectinterpolationcommand.SetActions(actions);
			seffectinterpolationcommand.KeySnapTolerance = FrameLength;
			seffectinterpolationcommand.Simulate = !commit;
			seffectinterpolationcommand.SyncKeyframes = false;
			seffectinterpolationcommand.EffectDuration = RecOut - RecIn;


			// If the context lock cannot be taken at once, the command is dropped without running.
			if (this.CommandSequence.TryLockContext(seffectinterpolationcommand, 0))
			{
				if (commit)
				{
					// A commit runs synchronously so the final values are applied before
					// returning. A preview runs asynchronously with no callbacks.
					this.CommandSequence.Execute(seffectinterpolationcommand);
				}
				else
				{
					this.CommandSequence.ExecuteAsync(seffectinterpolationcommand, null, null);
				}
			}
		}

		/// <summary>
		/// Sends one parameter-set action for the given parameter IDs to the current effect. When
		/// the registry yields no command, nothing happens.
		/// </summary>
		private void OnEffectParametersChangedForEffect2(OperatorParameterAction action, MTime cur_pos, int[] parameter_ids)
		{
			if ((_seq == null) || (_track == null))
			{
				return;
			}

			ICommandRegistry commandRegistry = PublicInterface.Get<ICommandRegistry>();
			IEffectPropertyParameterCommand command = commandRegistry.CreateCommand<IEffectPropertyParameterCommand>();
			if (command != null)
			{
				command.EffectId = CurrentEffectModel.TheEffect.ObjectId;
				command.SetAction(action);
				command.SetParameterIDs(parameter_ids);
				command.EffectDuration = RecOut - RecIn;
				command.SyncKeyframes = false;

				// Only the preset action carries a position. The enabled-parameter action ignores
				// cur_pos.
				if (action == OperatorParameterAction.tkPresetParameterSet)
					command.SetPosition(cur_pos);

				// Executed synchronously, and only when the context lock is obtained right away.
				if (this.CommandSequence.TryLockContext(command, 0))
					this.CommandSequence.Execute(command);
			}
		}

		/// <summary>
		/// Resolves the preset ID by name, defaulting to 1 when no name is given or no preset
		/// matches. The loop does not stop at the first match, so the last preset with that name
		/// wins.
		/// </summary>
		private void AddChannelMixer(string presetName, OperatorInterpolationAction[] actions, bool commit)
		{
			int presetID = 1;
			IList<IOperatorPreset> presets = (ChannelMixer as IEffectPropertyModel).GetRealPresets();
			if (presets != null && presets.Count > 0 && !string.IsNullOrEmpty(presetName))
			{
				foreach (IOperatorPreset p in presets)
				{
					if (p.PresetName.Equals(presetName))
						presetID = p.PresetID;
				}
			}            
            int idx = _effects.GetIndex_Correction(SourceCategories.AV, channelMixerID);
            // Short-circuit evaluation means FxChannelMixer[0] is read only when a correction
            // index was found. A new correction is added at position 0 when none exists or when
            // the first entry reports no mixer before the change.
            if (idx < 0 || !FxChannelMixer[0].HasChannelMixer_BeforeChange)
            {
                _effects.Add_Correction(channelMixerID, 0, presetID, commit, actions);
            }
		}

		/// <summary>
		/// For anything other than an ExtendedParameterValueProperty, both bounds are NaN, meaning
		/// no drag range is available.
		/// </summary>
		public void GetDragRange(object item, double frameLength, out double min, out double max)
		{
			if (item is ExtendedParameterValueProperty)
			{
				ExtendedParameterValueProperty extensionproperty = (ExtendedParameterValueProperty)item;
				KeyframeMunipulatorBase munipulator = this.GetKeyframeMunipulator();
                DragRange dragRange = munipulator.GetDragRange(extensionproperty, frameLength);
				min = dragRange.MinShiftTime;
				max = dragRange.MaxShiftTime;
			}
			else
			{
				min = double.NaN;
				max = double.NaN;
			}
		}

		/// <summary>
		/// Pan and zoom gets a manipulator from the format bag. Every other edit mode uses the
		/// current effect model's manipulator.
		/// </summary>
		protected KeyframeMunipulatorBase GetKeyframeMunipulator()
		{
			switch (CurEditEffect)
			{
			case TimelineMediaEditorModel.CurEditEffectType.PanAndZoom:
				return this._formatOpBag.CreateMunipulator(PageType.PanAndZoom);
			default:
				return CurrentEffectModel.GetKeyframeMunipulator() as Braveren.RenroTia.EditorComponents.Util.KeyframeMunipulatorBase;
			}
		}

		public bool IsSourceExists()
		{
			return _source != null;
		}

		/// <summary>
		/// The binding step runs once, and only when the clip has audio. Without audio the flag
		/// stays false, so a later call tries again. TheEffect is cleared first because
		/// UpdateChannelMixerEffect only binds when it is null.
		/// </summary>
		private void InitChannelMixer()
		{
			if (ChannelMixer != null && !_ChannelMixerInitialized)
			{
				ChannelMixer.TheEffect = null;
				if (HasAudio)
				{                    
					UpdateChannelMixerEffect();
					_ChannelMixerInitialized = true;
				}
			}

			// Removing the handler before adding it keeps exactly one subscription, however often
			// this runs.
			AudioLevelValueProperty.ChangeEvent -= OnAudioLevelChanged;
			AudioLevelValueProperty.ChangeEvent += OnAudioLevelChanged;
		}

		public ValuePropertyBase AudioLevelValueProperty
		{
			get
			{
				return _audioLevelValueProperty;
			}
		}

		/// <summary>
		/// Writes a level change back to the timeline. With existing fader keys it inserts a
		/// keyframe; otherwise it replaces the level.
		/// </summary>
		private void OnAudioLevelChanged(ValuePropertyBase sender, string propertyName)
		{
			if (sender.Name == "AudioLevelValueProperty")
			{
				IFaderKeyFrameList keyframes = _track.GetFaderKeys(ClipIndex);
				bool hasKey = keyframes != null && keyframes.Count > 0;
				EditActions action = hasKey ? EditActions.eEAChangeAudioLevelEffectKeyframePosition : EditActions.eEAChangeAudioLevelEffectPosition;
				EditActionType acitonType = sender.Changing ? EditActionType.eEdit : EditActionType.eComplete;
				ViewKeyFrameListAction actionType = hasKey ? ViewKeyFrameListAction.Insert : ViewKeyFrameListAction.Replace;

				// Converts timeline position to clip-source time. For example, Position 12, RecIn
				// 10 and MarkIn 3 give 5.
				double position = (double)(this.Position - this._track.GetRecIn(this.ClipIndex) + this._track.GetMarkIn(this.ClipIndex));
				EditActionParameterVolumeKeyFrame param = new EditActionParameterVolumeKeyFrame(actionType, position, 0,
					((ValueProperty<double>)(sender as ValuePropertyDouble)).Value, this.TrackIndex, this.ClipIndex, new MTime(0), hasKey);


                // While the value is still changing, the edit runs immediately. The completing
                // edit is queued on the UI dispatcher at Background priority.
                if (sender.Changing)
					_timelineModel.DoEditAction(action, acitonType, param);
                else
                    _uiDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => _timelineModel.DoEditAction(action, acitonType, param)));

            }
		}

		/// <summary>
		/// Pulls the fader value at the clip-source time into the level property, but only in
		/// channel-mixer mode with a valid track. When the track has no fader key list, 0.75 is
		/// used.
		/// </summary>
		public void SetAudioLevelValue()
		{
			if (_curEditEffect != TimelineMediaEditorModel.CurEditEffectType.ChannelMixer || _track == null || !_track.Valid)
			{
				return;
			}

			IFaderKeyFrameList myFaderKeys = _track.GetFaderKeys(ClipIndex);
            double myTrackSetting = 0.75;
            if (myFaderKeys != null)
			{
				myTrackSetting = myFaderKeys.GetValue(this.Position - _track.GetRecIn(ClipIndex) + _track.GetMarkIn(ClipIndex));	// Get the volume
			}

			// to avoid unexpected audio level adjustment
			AudioLevelValueProperty.ChangeEvent -= OnAudioLevelChanged;
			((AudioLevelValueProperty as ValuePropertyDouble)).Value = myTrackSetting;
			AudioLevelValueProperty.ChangeEvent += OnAudioLevelChanged;
		}		

		/// <summary>
		/// Keeps only presets whose parameters 9 and 10 parse as integers bounding the source's
		/// channel count. With 2 channels, a preset holding 1 and 2 is kept and one holding 4 and 8
		/// is dropped.
		/// </summary>
		private void UpdateChannelMixerEffectEditor()
		{
			List<int> presetsFilter = new List<int>();

			if (_source != null)
			{
				IWavform audioinfo = this._source;
				if (audioinfo != null)
				{
					IList<IOperatorPreset> presets = (ChannelMixer as IEffectPropertyModel).GetRealPresets();

					if (presets != null)
					{
						foreach (var item in presets)
						{
							int input1 = 0;
							int input2 = 0;
							if (int.TryParse(item.GetParameterValue(9), out input1)
								&& int.TryParse(item.GetParameterValue(10), out input2)
								&& AudioSourceInfo.Channels >= input1
								&& AudioSourceInfo.Channels <= input2)
							{
								presetsFilter.Add(item.PresetID);
							}
						}
					}
				}
			}

			(ChannelMixer as IEffectPropertyModel).SetRealPresetsFilter(presetsFilter.Count > 0 ? presetsFilter : null);
			SetAudioLevelValue();
			base.OnPropertyChanged("AudioLevelValueProperty");
		}

		/// <summary>
		/// Acts only while the mixer is unbound and audio exists. The document is refreshed before
		/// the found index is checked against Corrections. A found correction is bound as a real
		/// effect. With no correction and exactly one FxChannelMixer entry, the mixer is marked
		/// virtual. Otherwise it stays unbound and the editor is not updated.
		/// </summary>
		private void UpdateChannelMixerEffect()
		{
            if (ChannelMixer != null && ChannelMixer.TheEffect == null && HasAudio)
			{				
				ChannelMixer.AllowKeyframes = EffectModelKeyframeMode.Optional;
				ChannelMixer.ExtendedParameters = false;
				ChannelMixer.Duration = Duration;
                int index = EffectCollectionHandler.FindCorrectionPos(_source, channelMixerID, SourceCategories.AV);
                Document.Refresh();
                if (index >= 0 && index < _effects.Corrections.Count)
				{
					ChannelMixer.TheEffect = _effects.Corrections[index];
					ChannelMixer.IsVirtual = false;
				}
				else if (FxChannelMixer != null && FxChannelMixer.Count == 1)
				{
					ChannelMixer.TheEffect = null;
					ChannelMixer.IsVirtual = true;
				}
				else
				{
					return;
				}
				UpdateChannelMixerEffectEditor();
			}
		}

		/// <summary>
		/// Changes to a bound mixer activate its correction in the effect collection. An unbound
		/// mixer triggers nothing here.
		/// </summary>
		private void M_ChannelMixer_ChangingProperties(object sender, EventArgs e)
		{
			if (M_ChannelMixer.TheEffect != null)
			{
				_effects.Activate_AnyEffect(this.EffectCategories, M_ChannelMixer.TheEffect, true, true);
			}
		}


		/// <summary>
		/// Changes to a virtual mixer create the real correction, with the chosen preset and
		/// actions.
		/// </summary>
		private void M_ChannelMixer_ChangingVirtualProperties(string presetName, OperatorInterpolationAction[] actions, bool commit)
		{
			AddChannelMixer(presetName, actions, commit);
		}

		public IEffectModel ChannelMixer
		{
			get
			{
				return M_ChannelMixer;
			}
		}

		public ICommand NormalizeCommand
		{
			get
			{
				return _NormalizeCommand;
			}
		}

		/// <summary>
		/// Requests normalized waveform data for the clip's MarkIn to MarkOut span. The waveform
		/// info's sample rate converts that span into a sample range.
		/// </summary>
		public void NormalizeCommandExecute(object Parameter)
		{
			if (_source != null)
			{
				IWavform audioinfo = this._source;
				if (audioinfo != null)
				{
					Wavform waveinfo = new Wavform();
					audioinfo.GetWavInfo(300, out waveinfo);

					// 获得当前clip的MarkIn到MarkOut的采样数
					double clipSampleCount = (MarkOut - MarkIn);
					double FirstOfClip = MarkIn;

					int FirstSample = 0;
					// In case markIn==0
					if (FirstOfClip > 0)
					{
						// MarkIn is scaled by SamplesPerSec. At 48000 samples per second, MarkIn
						// 1.5 gives first sample 72000.
						FirstSample = (int)System.Math.Floor(FirstOfClip * waveinfo.SamplesPerSec);
					}

					// The span is scaled the same way: MarkIn 1.5 and MarkOut 3.5 at 48000 give
					// 96000 samples.
					int SampleCount = (int)System.Math.Floor((clipSampleCount) * waveinfo.SamplesPerSec);
					waveinfo.FirstSample = FirstSample;
					waveinfo.SampleCount = SampleCount;

					// Using the sample count as the resolution asks for one value per sample.
					int WaveFormResolution = SampleCount;

					audioinfo.GetWav(new WaveformCacheDataTarget(this, WaveFormResolution), waveinfo, ThumbnailRequestOptions.tohSampleRangeNormalize, null);
				}
			}
		}

		/// <summary>
		/// The command is allowed when no pixie handler is registered, or when the handler reports
		/// the feature enabled.
		/// </summary>
		public bool NormalizeCommandCanExecute(object Parameter)
		{			
			IPixieHandler pixieHandler = PublicInterface.Get<IPixieHandler>();
			return pixieHandler == null || pixieHandler.IsFeatureEnabled(PixieFeatureenum.BATCH_10346_Features);	// check is it disabled
		}

		/// <summary>
		/// Clamps k into the level property's range before assigning it. With a range of 0 to 2, a
		/// k of 3.4 is stored as 2.
		/// </summary>
		public void EndNormalize(double k) {
			if (this.AudioLevelValueProperty != null) {
				ValueProperty<double> value = (ValueProperty<double>)this.AudioLevelValueProperty;
				ValuePropertyRange<double, double> range = (ValuePropertyRange<double, double>)(this.AudioLevelValueProperty);
				if (value != null && range != null) {
					double k2 = Math.Min(k, range.MaxRange);
					k2 = Math.Max(k2, range.MinRange);
					value.Value = k2;
				}
			}
		}

		
		/// <summary>
		/// Is source being shown in the color grader 
		/// </summary>
		public bool IsShowColorGradingPreview
		{
			get { return _isShowColorGradingPreview; }
			set
			{
				// ColorBasedOnSource and ColorBasedOnTimeline are both views of this one flag, so
				// a change raises notifications for all of them.
				if (_isShowColorGradingPreview != value)
				{
					_isShowColorGradingPreview = value;

					OnPropertyChanged("ColorBasedOnSource");
					OnPropertyChanged("ColorBasedOnTimeline");
					OnPropertyChanged("IsShowColorGradingPreview");
					OnPropertyChanged("VectorScopeWarningTextVis");
				}
			}
		}

		public VectorColorToolType ToolSelector
		{
			get
			{
				return _toolSelector;
			}

			set
			{
				if (_toolSelector != value)
				{
					_toolSelector = value;

					OnPropertyChanged("ToolSelector");
				}
			}
		}

		public event ShowVectorColorCanvasEventHandler ShowVectorColorCanvas;

		/// <summary>
		/// The flag is stored before the event fires, so IsVectorColorCanvas already reports the
		/// new state to handlers.
		/// </summary>
		private void ExcuteShowVectorColorCanvas(bool isShow)
		{
			_isVectorColorCanvas = isShow;

			if (ShowVectorColorCanvas != null)
			{
				ShowVectorColorCanvas(isShow);
			}
		}

		public bool IsVectorColorCanvas
		{
			get { return _isVectorColorCanvas; }
		}

		public byte[] VectorColorBrushMask
		{
			get
			{
				// Returns null when TrackIndex equals uint.MaxValue or when the sequence has no
				// such track.
				if (TrackIndex == uint.MaxValue) return null;
				ITrack track = Sequence.GetTrack(TrackIndex);
				if (track == null) return null;
				return track.GetVectorColorBrushMask(ClipIndex);
			}
		}

		public bool IsDrawing
		{
			set
			{
				if (_isDrawing != value)
				{
					_isDrawing = value;
				}
			}

			get
			{
				return _isDrawing;
			}
		}

		public bool HasArea
		{
			set
			{
				// Only this setter notifies VectorScopeWarningTextVis. The drawing and image-size
				// setters raise no notifications.
				if (_hasArea != value)
				{
					_hasArea = value;
					OnPropertyChanged("VectorScopeWarningTextVis");
				}
			}

			get
			{
				return _hasArea;
			}
		}

		public int CurImageWidth
		{
			set
			{
				if (_curImageWidth != value)
				{
					_curImageWidth = value;
				}
			}

			get
			{
				return _curImageWidth;
			}
		}

		public int CurImageHeight
		{
			set
			{
				if (_curImageHeight != value)
				{
					_curImageHeight = value;
				}
			}
			get
			{
				return _curImageHeight;
			}
		}

		/// <summary>
		/// Reading or setting this is the same as reading or setting IsShowColorGradingPreview.
		/// </summary>
		public bool ColorBasedOnSource
		{
			get
			{
				return _isShowColorGradingPreview;
			}

			set
			{
				IsShowColorGradingPreview = value;                
			}
		}

		/// <summary>
		/// This is the inverse of ColorBasedOnSource. Setting it to true turns the source preview
		/// off.
		/// </summary>
		public bool ColorBasedOnTimeline
		{
			get
			{
				return !_isShowColorGradingPreview;
			}

			set
			{
				IsShowColorGradingPreview = !value;
			}
		}

		#region 色彩分级所在三种范围的相关功能
		public System.Windows.Input.ICommand ColorCommand
		{
			get
			{
				return _colorCommand;
			}
		}

		public TimelineMediaEditorModel.ColorType CurEditColor
		{
			get
			{
				return _curEditColor;
			}

			// Besides updating the current value, the chosen color type is remembered per
			// _curEditID, overwriting or adding the entry. When _curEditID is null, no record is
			// kept.
			set
			{
				if (_curEditColor != value)
				{
					_curEditColor = value;

					if (_curEditID != null)
					{
						if (_clipEditColorDictionary.ContainsKey(_curEditID))
						{
							_clipEditColorDictionary[_curEditID] = value;
						}
						else
						{
							_clipEditColorDictionary.Add(_curEditID, value);
						}
					}

					base.OnPropertyChanged("CurEditColor");
				}
			}
		}

		/// <summary>
		/// Accepts only a string parameter, and only in Color edit mode. Each of the four names
		/// maps to a video color op and its color type. Any other string is only logged.
		/// </summary>
		private void ExecuteColor(object parameter)
		{
			ResDebug.wPrintf(822, 0, "ExecuteColor\r\n");
			if (!(parameter is string))
			{
				ResDebug.wPrintf(822, 0, "ExecuteColor return by error parameter\r\n");
				return;
			}

			if (CurEditEffect != TimelineMediaEditorModel.CurEditEffectType.Color)
			{
				ResDebug.wPrintf(822, 0, "ExecuteColor return by CurEditEffect != Color\r\n");
				return;
			}

			switch (parameter as string)
			{
				case "Basic_Video":
					ResDebug.wPrintf(822, 0, "ExecuteColor Basic_Video\r\n");
					ToggleColor(enhanceID, SourceCategories.Video, ColorType.Basic_Video);
					break;
				case "ToneCurve_Video":
					ResDebug.wPrintf(822, 0, "ExecuteColor ToneCurve_Video\r\n");
					ToggleColor(ToneCurveID, SourceCategories.Video, ColorType.ToneCurve_Video);
					break;
				case "HSLTuning":
					ResDebug.wPrintf(822, 0, "ExecuteColor HSLTuning\r\n");
					ToggleColor(HSLTuningID, SourceCategories.Video, ColorType.HSLTuning);
					break;
				case "ColorWheel":
					ResDebug.wPrintf(822, 0, "ExecuteColor ColorWheel\r\n");
					ToggleColor(ColorWheelID, SourceCategories.Video, ColorType.ColorWheel);
					break;
			}
			ResDebug.wPrintf(822, 0, "ExecuteColor End\r\n");
		}

		//颜色调整控件在链表中的位置 logic did in forward relation former operator
		private int GetColorInsertIndex(Braveren.TaltaNia.OperatorId EffId)
		{
			int colorPos = 0;
			int nIndex = 0;

			if(EffId == enhanceID)
			{
				return 0; 
			}
			else if(EffId == ToneCurveID)
			{
				colorPos = _effects.GetIndex_Colors(_effectCategories, enhanceID);
				if (colorPos >= 0) nIndex++;
				return nIndex;
			}
			else if(EffId == HSLTuningID)
			{
				colorPos = _effects.GetIndex_Colors(_effectCategories, enhanceID);
				if (colorPos >= 0) nIndex++;
				colorPos = _effects.GetIndex_Colors(_effectCategories, ToneCurveID);
				if (colorPos >= 0) nIndex++;
				return nIndex;
			}
			else if(EffId == ColorWheelID)
			{
				colorPos = _effects.GetIndex_Colors(_effectCategories, enhanceID);
				if (colorPos >= 0) nIndex++;
				colorPos = _effects.GetIndex_Colors(_effectCategories, ToneCurveID);
				if (colorPos >= 0) nIndex++;
				colorPos = _effects.GetIndex_Colors(_effectCategories, HSLTuningID);
				if (colorPos >= 0) nIndex++;
				return nIndex;
			}
			else
			{
				return -1;
			}
		}

		/// <summary>
		/// If the op is absent, its slot is computed and CurEditColor is set before the op is added
		/// with preset 1, committed. If the op already exists, it is not removed: selecting its
		/// type again does nothing, and another type switches the selection and rebuilds the color
		/// and effect editors.
		/// </summary>
		protected void ToggleColor(Braveren.TaltaNia.OperatorId EffId, Braveren.TaltaNia.SourceCategories category, TimelineMediaEditorModel.ColorType type)
		{
			ResDebug.wPrintf(822, 0, "ToggleColor\r\n");
			int colorPos = _effects.GetIndex_Colors(category, EffId);
			if (colorPos < 0)
			{
				ResDebug.wPrintf(822, 0, "ToggleColor Add color\r\n");
				int iMultiLayer = GetColorInsertIndex(EffId);
                if (iMultiLayer == -1)
                    return;
				CurEditColor = type;
				_effects.Add_Color(EffId, iMultiLayer, 1, true, null);
			}
			else
			{
				ResDebug.wPrintf(822, 0, "ToggleColor switch color\r\n");
				if (type == CurEditColor)
				{
					ResDebug.wPrintf(822, 0, "ToggleColor return by type = cureditcolor\r\n");
					return;
				}

				CurEditColor = type;
				RebuildColor();
				RebuildEffectEditor();
			}
			ResDebug.wPrintf(822, 0, "ToggleColor end\r\n");
		}
		#endregion
	}
}
