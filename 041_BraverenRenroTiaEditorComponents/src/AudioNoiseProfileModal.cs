/*
 * Drives the profile-capture panel for a noise-reduction audio effect and stores a captured noise
 * profile back into that effect's parameters. The effect counts as noise reduction when its
 * operator ID equals the fixed denoise ID. A create click enters capture mode. The caller then
 * sets NoiseStartTime and NoiseEndTime, and a generate click turns that range into sample offsets
 * at 48000 Hz. It reads the audio through WaveformCacheDataTarget, converts it to raw float bytes,
 * and commits the profile, its creation ticks and its range as one interpolation command.
 * Visibility properties are derived from isGeneratingProfile and the stored creation ticks, so
 * changes are announced through both OnPropertyChanged and the ChangeProperty event.
 */
namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents

{

    using System;

    using System.Collections.Generic;

    using System.ComponentModel;

    using System.Runtime.InteropServices;

    using Braveren.AppFramework;

    using Braveren.AppFramework.WPF;
    using Braveren.TaltaNia;




    /// <summary>
    /// The effect model passed to the constructor is the only source of parameters. Every read goes
    /// through its TheEffectProperty at time zero, and every write goes through its
    /// CommandSequence.
    /// </summary>
    public class AudioNoiseProfileModel : Model

    {
        public AudioNoiseProfileModel(EffectModel model) : base()
        {
            this.effectModel = model;
        }

        /// <summary>
        /// The operator identity that marks the wrapped effect as the noise-reduction effect.
        /// IsProfileGenerateControlVisible compares the effect's ID against it.
        /// </summary>
        private static OperatorId denoiseID = new OperatorId(new Guid("1E033E48-0FCA-433E-A45E-2FFF730C6269"),

                                                         new Guid("628662FD-AAF5-429c-8419-CF1070958FBA"),

                                                            new Guid("00000000-0000-0000-0000-000000000001"));

        private EffectModel effectModel = null;

        /// <summary>
        /// The values are the integer indices handed to GetParameter and used directly as
        /// ParameterID in the actions built below. Renumbering them changes which effect parameter
        /// each read and write touches.
        /// </summary>
        private enum NoiseRedctuionParameter

        {

            Smoothing = 0,

            Sensitivity = 1,

            Reduction = 2,

            NoiseProfile = 3,

            NoiseProfileCreateTime = 4,

            NoiseProfileStartTime = 5,

            NoiseProfileEndTime = 6



        }



        #region Propertys

        /// <summary>
        /// Returns false only for the noise-reduction effect while capture mode is on or no profile
        /// is stored. For example, a denoise effect that is not generating but has creation ticks
        /// of zero is hidden. Any other effect type is always shown.
        /// </summary>
        public bool IsTimelineEffectSettingsGridVisible

        {

            get

            {

                if (this.IsProfileGenerateControlVisible)

                {

                    if (!this.IsCreateNoiseGridVisible || !this.HasNosieProfile)

                    {

                        return false;

                    }

                }

                return true;

            }

        }



        /// <summary>
        /// Evaluates to false when the effect has no property object, so a model without
        /// TheEffectProperty acts like a non-denoise effect everywhere.
        /// </summary>
        public bool IsProfileGenerateControlVisible

        {

            get {

                if(this.effectModel.TheEffectProperty == null)

                {

                    return false;

                }

                return (this.effectModel.TheEffectProperty.ID == (Braveren.TaltaNia.OperatorId)denoiseID);

            }



        }



        /// <summary>
        /// Requires a strictly positive range. Start 0 and end 0, which is the state after
        /// OnResetStartEndTime, disables generation. OnCancelGenerateNoiseProfileButtonClick uses
        /// this same test to pick its branch.
        /// </summary>
        public bool IsGenerateButtonEnable

        {

            get

            {

                return NoiseStartTime < NoiseEndTime;

            }

        }



        /// <summary>
        /// Empty whenever HasNosieProfile is false. Otherwise the stored ticks are rebuilt into a
        /// DateTime and inserted into the translated template's first placeholder.
        /// </summary>
        public string ProfileText

        {

            get

            {

                if(this.HasNosieProfile == false)

                {

                    return "";

                }

                DateTime dt = new DateTime(GetParameterNoiseProfileCreateTimeTicks());

                string str = StringTranslator.GetString("NoiseProfileTimeString");

                return string.Format(str, dt.ToString("yyy-MM-dd HH:mm:ss"));

            }



        }



        /// <summary>
        /// Depends only on the capture flag, while IsGenerateNoiseGridVisible also requires the
        /// denoise effect. Outside capture mode the create grid shows for any effect.
        /// </summary>
        public bool IsCreateNoiseGridVisible

        {

            get

            {

                return !isGeneratingProfile;

            }

        }



        public bool IsGenerateNoiseGridVisible

        {

            get

            {

                return this.IsProfileGenerateControlVisible && isGeneratingProfile;

            }

        }





        /// <summary>
        /// A profile counts as present when the creation-ticks parameter decodes to a nonzero
        /// value. The reset path writes an empty byte array there, which ConvertBytesToLong turns
        /// into 0, so a reset profile reads as absent.
        /// </summary>
        public bool HasNosieProfile

        {

            get

            {

                long profileCreateTime = GetParameterNoiseProfileCreateTimeTicks();

                return (profileCreateTime != 0);

            }

        }



        /// <summary>
        /// Audio source the profile is captured from. While it is null, SetNoiseProfile returns
        /// without writing anything.
        /// </summary>
        public IWaveData WavData { get; set; }



        /// <summary>
        /// Duration of one frame in seconds. It converts selection times to frame numbers, sizes a
        /// frame in samples, and serves as the key snap tolerance of the executed commands.
        /// </summary>
        public double FrameLength { get; set; }



        #endregion



        #region Notify

        /// <summary>
        /// A second notification channel next to OnPropertyChanged. Listeners receive the names
        /// passed to ChangePropertyNotify, some of which are not properties of this class, such as
        /// NoiseSelectStartTime or IsApplyNoiseReduction.
        /// </summary>
        public event EventHandler ChangeProperty;



        /// <summary>
        /// Copies nothing and does nothing when no handler is attached. The sender is this model
        /// and the arguments are standard PropertyChangedEventArgs.
        /// </summary>
        private void ChangePropertyNotify(string propertyName)

        {

            if (this.ChangeProperty != null)

            {

                this.ChangeProperty(this, new PropertyChangedEventArgs(propertyName));

            }

        }



        #endregion



        #region User Ops

        /// <summary>
        /// Enters capture mode. The setter of IsGeneratingProfile swaps the create and generate
        /// grids and refreshes the settings grid visibility.
        /// </summary>
        public bool OnCreateNoiseProfileButtonClick()

        {

            IsGeneratingProfile = true;

            return true;

        }



        /// <summary>
        /// Leaves capture mode even when SetNoiseProfile stored nothing, for example with no audio,
        /// an empty range or a read timeout.
        /// </summary>
        public bool OnGenerateNoiseProfileButtonClick()

        {

            SetNoiseProfile();

            IsGeneratingProfile = false;

            return true;

        }



        /// <summary>
        /// With a valid range selected, cancel only clears the range and stays in capture mode. A
        /// second cancel then finds the range empty, clears any stored profile together with the
        /// three tuning parameters, and leaves capture mode.
        /// </summary>
        public bool OnCancelGenerateNoiseProfileButtonClick()

        {

            if (IsGenerateButtonEnable)

            {

                OnResetStartEndTime();

            }

            else

            {

                if (this.HasNosieProfile)

                {

                    ResetNoiseProfile();

                }

                IsGeneratingProfile = false;

            }

            return true;

        }



        /// <summary>
        /// Setting both values to 0 makes IsGenerateButtonEnable false and raises the start and end
        /// notifications, unless they already were 0.
        /// </summary>
        public void OnResetStartEndTime()

        {

            NoiseStartTime = 0;

            NoiseEndTime = 0;

        }

        #endregion



        #region Noise Profile Action



        /// <summary>
        /// The single flag behind capture mode. IsCreateNoiseGridVisible,
        /// IsGenerateNoiseGridVisible and IsTimelineEffectSettingsGridVisible are all derived from
        /// it.
        /// </summary>
        private bool isGeneratingProfile = false;



        private double _profileStartTime = 0;

        public double NoiseStartTime

        {

            set

            {

                // Returning on an equal value avoids a notification storm when
                // SetNoiseStartEndTimeByProperty reloads an unchanged range.
                if (_profileStartTime == value)

                {

                    return;

                }



                _profileStartTime = value;

                // The generate button depends on both ends of the range, so each setter
                // re-announces it.
                OnPropertyChanged("IsGenerateButtonEnable");

                ChangePropertyNotify("NoiseSelectStartTime");

            }

            get

            {

                return _profileStartTime;



            }



        }



        private double _profileEndTime = 0;

        public double NoiseEndTime

        {

            set

            {

                if (_profileEndTime == value)

                {

                    return;

                }

                _profileEndTime = value;

                OnPropertyChanged("IsGenerateButtonEnable");

                ChangePropertyNotify("NoiseSelectEndTime");

            }

            get

            {

                return _profileEndTime;

            }



        }



        public bool IsGeneratingProfile

        {

            get

            {

                return isGeneratingProfile;



            }

            set

            {

                // The early return keeps the five notifications below from firing when the mode
                // does not change.
                if (isGeneratingProfile == value)

                {

                    return;

                }

                isGeneratingProfile = value;

                OnPropertyChanged("IsGenerateNoiseGridVisible");

                OnPropertyChanged("IsCreateNoiseGridVisible");

                this.ChangePropertyNotify("IsGeneratingNoiseProfile");

                ChangePropertyNotify("IsProfileGenerateControlVisible");

                OnPropertyChanged("IsTimelineEffectSettingsGridVisible");

            }

        }



        private bool _needResetParameter = false;

        /// <summary>
        /// When true, a successful generate also restores Smoothing, Sensitivity and Reduction to
        /// their defaults in the same command. The cancel-and-reset path restores them regardless
        /// of this flag.
        /// </summary>
        public bool NeedResetParameter

        {

            get

            {

                return _needResetParameter;

            }

            set

            {

                if(value != _needResetParameter)

                {

                    _needResetParameter = value;

                }

            }

        }



        /// <summary>
        /// Times become whole frames by truncation and frames become samples at 48000 Hz. With
        /// FrameLength 0.25, a frame holds 12000 samples, so start 1.0 s gives frame 4 and sample
        /// 48000, and end 2.6 s gives frame 10 and sample 120000, for a count of 72000.
        /// </summary>
        private void SetNoiseProfile()

        {

            if(WavData == null)

            {

                return;

            }

            // The private fields are read directly, so the range used is the one last passed
            // through the NoiseStartTime and NoiseEndTime setters.
            long profileStartFrame = (long)(this._profileStartTime / this.FrameLength);

            long profileEndFrame = (long)(this._profileEndTime / this.FrameLength);



            int sampleInFrame = (int)(48000 * this.FrameLength);



            long profileStartSample = profileStartFrame * sampleInFrame;

            long profileEndSample = profileEndFrame * sampleInFrame;

            long profileSampleCount = profileEndSample - profileStartSample;

            // Rejects a reversed range and a range that collapses to zero samples once truncated
            // to frames, such as two times inside the same frame.
            if(!IsProfileSampleValid(profileStartSample, profileEndSample))

            {

                return;

            }

            var wavfmt = GetNoiseProfileDataFMT();

            var noiseData = GetNoiseProfileData(wavfmt,  profileStartSample, profileSampleCount);

            // Null means the cache read did not finish within its wait time. In that case nothing
            // is committed and the stored profile stays as it was.
            if(noiseData == null)

            {

                return;

            }

            UpdateNoiseProfile(noiseData);

        }



        /// <summary>
        /// Asks the audio source for its format at 48000 Hz, then forces 16-bit samples and 192000
        /// average bytes per second. Channel count and block alignment stay as GetInfo returned
        /// them, and the depth it reports is not used.
        /// </summary>
        private WaveFormat GetNoiseProfileDataFMT()

        {

            WaveFormat fmt;

            int Depth;

            WavData.GetInfo(48000, out fmt, out Depth);

            fmt.nAvgBytesPerSec = 192000;

            fmt.wBitsPerSample = 16;

            return fmt;

        }



        /// <summary>
        /// Data returned by the cache target is treated as little-endian 16-bit samples. It is
        /// scaled to floats and then written back as their raw 4-byte images, so the result is
        /// twice the size of the 16-bit data.
        /// </summary>
        private byte[] GetNoiseProfileData(WaveFormat fmt, long StartSample, long SampleCount)

        {

            if(WavData == null)

            {

                return new byte[1];

            }

            // The target sizes its buffer from the sample count and fills it when the cache calls
            // its Create overload.
            WaveformCacheDataTarget cacheData = new WaveformCacheDataTarget(SampleCount);



            WavData.GetData(cacheData, fmt, StartSample, SampleCount);

            // Blocks the calling thread for up to 1000 ms while polling for completion.
            byte[] Data = cacheData.GetByteData(1000);

            if(Data == null)

            {

                return null;

            }



            float[] floatData = Convert16bitsByteToNormalizationFloat(Data);

            Data = ConvertFloatToBytes(floatData);

            return Data;

        }



        private bool IsProfileSampleValid(long startSample,  long endStample)

        {

            if (startSample > endStample)

            {

                return false;

            }

            if (endStample - startSample == 0)

            {

                return false;

            }

            return true;

        }



        /// <summary>
        /// Each failure along the way yields 0, which HasNosieProfile reads as no profile: a
        /// missing property or parameter, a null value, or a value that is not a byte array.
        /// </summary>
        private long GetParameterNoiseProfileCreateTimeTicks()

        {

            if(this.effectModel.TheEffectProperty == null)

            {

                return 0;

            }

            IParameter profileDataParameter = this.effectModel.TheEffectProperty.GetParameter((int)NoiseRedctuionParameter.NoiseProfileCreateTime);

            if(profileDataParameter == null)

            {

                return 0;

            }



            // Both the profile values and the stored range are read at time zero, because every
            // write in this class places its step keyframe there.
            ParameterValue value = profileDataParameter.InterpolatedValue(new MTime(0));

            if(value == null || !(value is TypedParameterValue<byte[]>))

            {

                return 0;

            }



            byte[] profileData = (value as TypedParameterValue<byte[]>).Value;

            long ticks = ConvertBytesToLong(profileData);



            return ticks;

        }



        /// <summary>
        /// Returns 0 when the property or parameter is missing or its value is not a double. It
        /// reads the same way as the creation ticks but with a double payload.
        /// </summary>
        private double GetParameterNoiseProfileStartTime()

        {

            if (this.effectModel.TheEffectProperty == null)

            {

                return 0;

            }

            IParameter profileDataParameter = this.effectModel.TheEffectProperty.GetParameter((int)NoiseRedctuionParameter.NoiseProfileStartTime);

            if (profileDataParameter == null)

            {

                return 0;

            }



            ParameterValue value = profileDataParameter.InterpolatedValue(new MTime(0));

            if (value == null || !(value is TypedParameterValue<double>))

            {

                return 0;

            }



            double profileData = (value as TypedParameterValue<double>).Value;



            return profileData;

        }



        /// <summary>
        /// Mirrors GetParameterNoiseProfileStartTime for the end of the stored range, with the same
        /// fallback to 0.
        /// </summary>
        private double GetParameterNoiseProfileEndTime()

        {

            if (this.effectModel.TheEffectProperty == null)

            {

                return 0;

            }

            IParameter profileDataParameter = this.effectModel.TheEffectProperty.GetParameter((int)NoiseRedctuionParameter.NoiseProfileEndTime);

            if (profileDataParameter == null)

            {

                return 0;

            }



            ParameterValue value = profileDataParameter.InterpolatedValue(new MTime(0));

            if (value == null || !(value is TypedParameterValue<double>))

            {

                return 0;

            }



            double profileData = (value as TypedParameterValue<double>).Value;



            return profileData;

        }



        /// <summary>
        /// Loads the stored range into the editable properties through their setters, which raises
        /// change notifications only for values that differ.
        /// </summary>
        public void SetNoiseStartEndTimeByProperty()

        {
            this.NoiseStartTime = GetParameterNoiseProfileStartTime();
            this.NoiseEndTime = GetParameterNoiseProfileEndTime();

        }



        /// <summary>
        /// Re-announces every derived property at once, for when the underlying effect parameters
        /// change outside this model's setters, such as after a command runs.
        /// </summary>
        public void UpdateUIProperty()

        {

            OnPropertyChanged("IsGenerateNoiseGridVisible");

            OnPropertyChanged("IsCreateNoiseGridVisible");

            OnPropertyChanged("IsProfileGenerateControlVisible");

            ChangePropertyNotify("IsGeneratingNoiseProfile");

            ChangePropertyNotify("IsProfileGenerateControlVisible");

            OnPropertyChanged("HasNosieProfile");

            OnPropertyChanged("ProfileText");

            OnPropertyChanged("IsTimelineEffectSettingsGridVisible");



            OnPropertyChanged("IsGenerateButtonEnable");

            ChangePropertyNotify("IsApplyNoiseReduction");

        }



        /// <summary>
        /// Sends the profile actions as one IEffectInterpolationCommand on the effect's command
        /// sequence, so the profile, its creation time, its range and any reset are applied
        /// together. Simulate is false, so the command is carried out rather than only previewed.
        /// </summary>
        private void UpdateNoiseProfile(byte[] NoiseData)

        {

            OperatorInterpolationAction[] actions = GetUpdateNoiseProfileCommands(NoiseData);

            var registry = PublicInterface.Get<ICommandRegistry>();

            IEffectInterpolationCommand cmd = registry.CreateCommand<IEffectInterpolationCommand>();

            cmd.EffectId = effectModel.TheEffect.ObjectId;

            cmd.SetActions(actions);

            cmd.KeySnapTolerance = FrameLength;

            cmd.Simulate = false;

            cmd.SyncKeyframes = false;

            cmd.EffectDuration = effectModel.Duration;

            effectModel.CommandSequence.Execute(cmd);

        }





        /// <summary>
        /// Builds the same kind of command as UpdateNoiseProfile, but its actions clear the profile
        /// data and range and restore the three tuning parameters.
        /// </summary>
        private void ResetNoiseProfile()

        {



            OperatorInterpolationAction[] actions = GetResetNoiseProfileCommands();

            var registry = PublicInterface.Get<ICommandRegistry>();

            IEffectInterpolationCommand cmd = registry.CreateCommand<IEffectInterpolationCommand>();

            cmd.EffectId = this.effectModel.TheEffect.ObjectId;

            cmd.SetActions(actions);

            cmd.KeySnapTolerance = this.FrameLength;

            cmd.Simulate = false;

            cmd.SyncKeyframes = false;

            cmd.EffectDuration = this.effectModel.Duration;

            this.effectModel.CommandSequence.Execute(cmd);

        }



        /// <summary>
        /// Order of actions: profile bytes, creation ticks, start and end times, and then the
        /// optional default resets when NeedResetParameter is set.
        /// </summary>
        private OperatorInterpolationAction[] GetUpdateNoiseProfileCommands(byte[] NoiseData)

        {

            List<OperatorInterpolationAction> commands = new List<OperatorInterpolationAction>();

            commands.Add(GetChangeNoiseProfileCommand(NoiseData));

            commands.Add(GetChangeNoiseProfileCreateTimeCommand());

            commands.AddRange(GetChangeNoiseProfileStartEndTimeCommand());



            if(NeedResetParameter)

            {

                commands.AddRange(GetResetParameterCommand());

            }

            return commands.ToArray();

        }



        /// <summary>
        /// Unlike the update path, this always appends the default resets. They come out empty only
        /// when a tuning parameter or its default cannot be read as a double.
        /// </summary>
        private OperatorInterpolationAction[] GetResetNoiseProfileCommands()

        {

            List<OperatorInterpolationAction> commands = new List<OperatorInterpolationAction>();

            commands.AddRange(GetResetNoiseProfileDataCommand());

            commands.AddRange(GetResetParameterCommand());

            return commands.ToArray();

        }
 

        /// <summary>
        /// The parameter ID comes from the looked-up parameter rather than from the enum value. The
        /// value is set as a Step keyframe at time zero, so it holds unchanged across the whole
        /// effect.
        /// </summary>
        private OperatorInterpolationAction GetChangeNoiseProfileCommand(byte[] data)

        {

            TypedParameterValue<byte[]> paraValue = new TypedParameterValue<byte[]>(ParameterType.Binary, data);

            OperatorInterpolationAction action = new Braveren.TaltaNia.OperatorInterpolationAction();

            IParameter param = this.effectModel.TheEffectProperty.GetParameter((int)NoiseRedctuionParameter.NoiseProfile);

            ParameterValue value = param.InterpolatedValue(new MTime(0));

            action.key = new Keyframe(new ParameterPoint(paraValue, new MTime(0)), null,

                             Braveren.TaltaNia.InterpolationTypes.Step, TimeInterpolation.Linear);

            action.ParameterID = param.ID;

            action.type = Braveren.TaltaNia.OperatorInterpolationActionType.Set;



            return action;

        }



        private OperatorInterpolationAction GetChangeNoiseProfileCreateTimeCommand()

        {

            // The current local time in ticks is nonzero, so after this write HasNosieProfile
            // becomes true and ProfileText shows this moment.
            long ticks = System.DateTime.Now.Ticks;

            byte[] data = ConvertLongToBytes(ticks);

            TypedParameterValue<byte[]> paraValue = new TypedParameterValue<byte[]>(ParameterType.Binary, data);

            OperatorInterpolationAction action = new Braveren.TaltaNia.OperatorInterpolationAction();

            IParameter param = this.effectModel.TheEffectProperty.GetParameter((int)NoiseRedctuionParameter.NoiseProfileCreateTime);

            ParameterValue value = param.InterpolatedValue(new MTime(0));

            action.key = new Keyframe(new ParameterPoint(paraValue, new MTime(0)), null,

                             Braveren.TaltaNia.InterpolationTypes.Step, TimeInterpolation.Linear);

            action.ParameterID = param.ID;

            action.type = Braveren.TaltaNia.OperatorInterpolationActionType.Set;



            return action;

        }



        /// <summary>
        /// Writes the current NoiseStartTime and NoiseEndTime as two double step keyframes at time
        /// zero. SetNoiseStartEndTimeByProperty later reads these back.
        /// </summary>
        private List<OperatorInterpolationAction> GetChangeNoiseProfileStartEndTimeCommand()

        {

            List<OperatorInterpolationAction> commands = new List<OperatorInterpolationAction>();



            TypedParameterValue<double> paraValue = new TypedParameterValue<double>(ParameterType.Double, NoiseStartTime);

            OperatorInterpolationAction action = new Braveren.TaltaNia.OperatorInterpolationAction();

            action.key = new Keyframe(new ParameterPoint(paraValue, new MTime(0)), null,

                             Braveren.TaltaNia.InterpolationTypes.Step, TimeInterpolation.Linear);

            action.ParameterID = (int)NoiseRedctuionParameter.NoiseProfileStartTime;

            action.type = Braveren.TaltaNia.OperatorInterpolationActionType.Set;



            commands.Add(action);



            paraValue = new TypedParameterValue<double>(ParameterType.Double, NoiseEndTime);

            action = new Braveren.TaltaNia.OperatorInterpolationAction();

            action.key = new Keyframe(new ParameterPoint(paraValue, new MTime(0)), null,

                             Braveren.TaltaNia.InterpolationTypes.Step, TimeInterpolation.Linear);

            action.ParameterID = (int)NoiseRedctuionParameter.NoiseProfileEndTime;

            action.type = Braveren.TaltaNia.OperatorInterpolationActionType.Set;



            commands.Add(action);

            return commands;

        }



        /// <summary>
        /// All or nothing: if any of the three parameters or their defaults is missing or not a
        /// double, an empty list is returned and no parameter is reset.
        /// </summary>
        private List<OperatorInterpolationAction> GetResetParameterCommand()

        {

            List<OperatorInterpolationAction> commands = new List<OperatorInterpolationAction>();



            IParameter smoothParam = this.effectModel.TheEffectProperty.GetParameter((int)NoiseRedctuionParameter.Smoothing);

            IParameter senstitivityPara = this.effectModel.TheEffectProperty.GetParameter((int)NoiseRedctuionParameter.Sensitivity);

            IParameter reductionPara = this.effectModel.TheEffectProperty.GetParameter((int)NoiseRedctuionParameter.Reduction);



            if(smoothParam == null || senstitivityPara == null || reductionPara == null)

            {

                return commands;

            }



            ParameterValue smoothvalue = smoothParam.GetDefaultParameterValue();

            ParameterValue senstivityValue = senstitivityPara.GetDefaultParameterValue();

            ParameterValue reductionValue = reductionPara.GetDefaultParameterValue();

            if (smoothvalue == null || !(smoothvalue is TypedParameterValue<double>) ||

                senstivityValue == null || !(senstivityValue is TypedParameterValue<double>) ||

                reductionValue == null || !(reductionValue is TypedParameterValue<double>))

            {

                return commands;

            }



            double smoothDoubleValue = (smoothvalue as TypedParameterValue<double>).Value;

            double setivityDoubleValue = (senstivityValue as TypedParameterValue<double>).Value;

            double reductionDoubleValue = (reductionValue as TypedParameterValue<double>).Value;



            TypedParameterValue<double> paraValue = new TypedParameterValue<double>(ParameterType.Double, smoothDoubleValue);

            OperatorInterpolationAction action = new Braveren.TaltaNia.OperatorInterpolationAction();

            action.key = new Keyframe(new ParameterPoint(paraValue, new MTime(0)), null,

                             Braveren.TaltaNia.InterpolationTypes.Step, TimeInterpolation.Linear);

            action.ParameterID = (int)NoiseRedctuionParameter.Smoothing;

            action.type = Braveren.TaltaNia.OperatorInterpolationActionType.Set;

            commands.Add(action);



            paraValue = new TypedParameterValue<double>(ParameterType.Double, setivityDoubleValue);

            action = new Braveren.TaltaNia.OperatorInterpolationAction();

            action.key = new Keyframe(new ParameterPoint(paraValue, new MTime(0)), null,

                             Braveren.TaltaNia.InterpolationTypes.Step, TimeInterpolation.Linear);

            action.ParameterID = (int)NoiseRedctuionParameter.Sensitivity;

            action.type = Braveren.TaltaNia.OperatorInterpolationActionType.Set;

            commands.Add(action);



            paraValue = new TypedParameterValue<double>(ParameterType.Double, reductionDoubleValue);

            action = new Braveren.TaltaNia.OperatorInterpolationAction();

            action.key = new Keyframe(new ParameterPoint(paraValue, new MTime(0)), null,

                             Braveren.TaltaNia.InterpolationTypes.Step, TimeInterpolation.Linear);

            action.ParameterID = (int)NoiseRedctuionParameter.Reduction;

            action.type = Braveren.TaltaNia.OperatorInterpolationActionType.Set;

            commands.Add(action);



            return commands;

        }



        /// <summary>
        /// Writes empty byte arrays to the profile and creation-time parameters and 0 to both range
        /// times. Four actions are returned.
        /// </summary>
        private List<OperatorInterpolationAction> GetResetNoiseProfileDataCommand()

        {

            List<OperatorInterpolationAction> commands = new List<OperatorInterpolationAction>();



            // An empty array decodes to 0 ticks in ConvertBytesToLong, which is how a cleared
            // profile is recognised.
            byte[] data = new Byte[0];

            TypedParameterValue<byte[]> paraValue = new TypedParameterValue<byte[]>(ParameterType.Binary, data);

            OperatorInterpolationAction action = new Braveren.TaltaNia.OperatorInterpolationAction();

            action.key = new Keyframe(new ParameterPoint(paraValue, new MTime(0)), null,

                             Braveren.TaltaNia.InterpolationTypes.Step, TimeInterpolation.Linear);

            action.ParameterID = (int)NoiseRedctuionParameter.NoiseProfile;

            action.type = Braveren.TaltaNia.OperatorInterpolationActionType.Set;

            commands.Add(action);



            paraValue = new TypedParameterValue<byte[]>(ParameterType.Binary, data);

            action = new Braveren.TaltaNia.OperatorInterpolationAction();

            action.key = new Keyframe(new ParameterPoint(paraValue, new MTime(0)), null,

                             Braveren.TaltaNia.InterpolationTypes.Step, TimeInterpolation.Linear);

            action.ParameterID = (int)NoiseRedctuionParameter.NoiseProfileCreateTime;

            action.type = Braveren.TaltaNia.OperatorInterpolationActionType.Set;

            commands.Add(action);



            TypedParameterValue<double> depthFloatValue = new TypedParameterValue<double>(ParameterType.Double, 0);

            action = new Braveren.TaltaNia.OperatorInterpolationAction();

            action.key = new Keyframe(new ParameterPoint(depthFloatValue, new MTime(0)), null,

                             Braveren.TaltaNia.InterpolationTypes.Step, TimeInterpolation.Linear);

            action.ParameterID = (int)NoiseRedctuionParameter.NoiseProfileStartTime;

            action.type = Braveren.TaltaNia.OperatorInterpolationActionType.Set;

            commands.Add(action);



            depthFloatValue = new TypedParameterValue<double>(ParameterType.Double, 0);

            action = new Braveren.TaltaNia.OperatorInterpolationAction();

            action.key = new Keyframe(new ParameterPoint(depthFloatValue, new MTime(0)), null,

                             Braveren.TaltaNia.InterpolationTypes.Step, TimeInterpolation.Linear);

            action.ParameterID = (int)NoiseRedctuionParameter.NoiseProfileEndTime;

            action.type = Braveren.TaltaNia.OperatorInterpolationActionType.Set;

            commands.Add(action);



            return commands;

        }



        #endregion



        #region utils



        /// <summary>
        /// Pins the float array so its address stays fixed during the copy, then copies 4 bytes per
        /// element in the machine's memory order. Three floats give 12 bytes.
        /// </summary>
        private byte[] ConvertFloatToBytes(float[] data)

        {

            GCHandle pin = GCHandle.Alloc(data, GCHandleType.Pinned);

            IntPtr ptr = pin.AddrOfPinnedObject();



            int datalength = data.Length * 4;

            byte[] rgb = new byte[datalength];



            Marshal.Copy(ptr, rgb, 0, datalength);



            // The handle is freed right after the copy. Without this, the array would stay pinned
            // for the life of the process.
            pin.Free();

            return rgb;

        }



        /// <summary>

        /// 获取数据16bits 转化为标准的Float

        /// Get Normalization float data in Noise Data

        /// </summary>

        private float[] Convert16bitsByteToNormalizationFloat(byte[] data)

        {

            // Divides each sample by 0x3FFF, so a sample of 16383 becomes 1.0f and 8192 becomes
            // about 0.5f.
            short[] shortData = ConvertBytesToShort(data);

            float fMax = (float)0x3fff;

            float[] fData = new float[shortData.Length];

            for (int i = 0; i < fData.Length; i++)

            {

                fData[i] = shortData[i] / fMax;

            }

            return fData;

        }



        private short[] ConvertBytesToShort(byte[] data)

        {

            // Integer division drops a trailing odd byte, so 5 bytes yield 2 samples.
            short[] shortArr = new short[data.Length / 2];



            for (int i = 0; i < shortArr.Length; i++)

            {

                // Little-endian pairs: bytes 0x34 then 0x12 combine into 0x1234. The low byte is
                // widened from an unsigned byte, so it never sign-extends into the high byte.
                shortArr[i] = (short)((((short)data[i * 2 + 1]) << 8) | ((short)data[i * 2]));

            }

            return shortArr;

        }



        /// <summary>
        /// Reads the first 8 bytes as a little-endian long, the layout ConvertLongToBytes produces
        /// on little-endian hardware. For example, bytes 01 00 00 00 00 00 00 00 give 1. A null
        /// array or one shorter than 8 bytes gives 0.
        /// </summary>
        private long ConvertBytesToLong(byte[] value)

        {

            if (value == null || value.Length < 8)

            {

                return 0;

            }

            long result = 0;

            for (int i = 7; i >= 0; i--)

            {

                result += ((long)value[i]) << (8 * i);



            }

            return result;

        }





        //The Little Endian order is used

        private byte[] ConvertLongToBytes(long value)

        {

            // The long is boxed, and the handle pins that boxed copy, so the bytes copied are that
            // copy's in-memory layout.
            GCHandle pin = GCHandle.Alloc(value, GCHandleType.Pinned);

            IntPtr ptr = pin.AddrOfPinnedObject();



            int datalength = 8;

            byte[] rgb = new byte[datalength];



            Marshal.Copy(ptr, rgb, 0, datalength);



            pin.Free();

            return rgb;



        }



        #endregion

    }



    /// <summary>
    /// Cache target that gathers one request's samples into a per-channel byte buffer. GetByteData
    /// on the requesting thread waits for the IsDone flag, which the Create callback sets.
    /// </summary>
    class WaveformCacheDataTarget : ICacheDataTarget

    {

        /// <summary>
        /// Set by Create and polled by GetByteData. Nothing clears it, so each instance serves a
        /// single request.
        /// </summary>
        bool IsDone = false;

        public WaveformCacheDataTarget(long NumSamples)

        {

            _NumSamples = NumSamples;

        }

        public CacheItemCreationHints CreationHints => CacheItemCreationHints.None;

        long _NumSamples;

        byte[] _data;



        public delegate void AsyncNormalize(double k);



        /// <summary>
        /// Accepts every incoming request.
        /// </summary>
        public bool NotifyNewRequest(ICacheRequest request)

        {

            return true;

        }

        /// <summary>
        /// Only the byte-array overload below handles data. A pointer-based delivery throws
        /// NotSupportedException.
        /// </summary>
        public bool Create(ICacheRequest request, IntPtr buffer, object bufferDesc)

        {

            throw new NotSupportedException();

        }



        public bool Create(ICacheRequest request, byte[] buffer, object bufferDesc)

        {

            if (bufferDesc is WavCacheResult)

            {

                WavCacheResult res = bufferDesc as WavCacheResult;

                // Holds NumSamples entries per channel, laid out channel after channel. The size
                // is computed as a long, so the product does not overflow int before allocation.
                _data = new byte[(long)res._ws.Channels * _NumSamples * 2];





                // Find which samples are in this request:

                for (byte c = 0; c < res._ws.Channels; c++)

                {

                    var samples = res._ws.GetSamples(c);

                    // Offset of the first requested sample within the delivered block, clamped to
                    // the block. For example, with First 1000, FirstRequested 1500, Count 4000 and
                    // NumSamples 1000, start is 500 and last is 1500, so 1000 samples fill slots 0
                    // to 999 of that channel.
                    var start = Math.Max(0, Math.Min(res._ws.Count, res._FirstRequested - res._ws.First));

                    var last = Math.Min(res._ws.Count, start + _NumSamples);



                    int j = 0;

                    for (long i = start; i < last; i++)

                    {

                        _data[j + (long)c * _NumSamples] = samples[i];

                        j++;

                    }





                }

            }

            // Set whether or not the descriptor was a WavCacheResult, which releases any waiter in
            // GetByteData.
            IsDone = true;

            return false; // dont want progress.

        }



        /// <summary>
        /// Polls every millisecond until Create has run or the wait time passes, returning null on
        /// timeout. The clone gives the caller its own array, separate from the target's buffer.
        /// </summary>
        public byte[] GetByteData(int WaitTimeMiliSeconds)

        {



            var start = System.DateTime.Now;

            while (!IsDone && (System.DateTime.Now - start).TotalMilliseconds < WaitTimeMiliSeconds)

            {

                System.Threading.Thread.Sleep(1);

            }

            if (!IsDone)

            {

                return null;

            }

            return (byte[])_data.Clone();

        }



    }

}
