/*
 * Edits one transition effect through the command system. Assigning TheTransition runs Init on the
 * transition's property, which TheTransitionProperty fetches lazily and caches until the
 * transition's ObjectVersion changes. Parameter edits, keyframe toggles, preset choices and
 * whole-property replacements are each turned into a registry-created command and run on
 * CommandSequence. Initialize subscribes to four property-bag query events, Shutdown removes them,
 * and the model re-raises each as its own event. Expanded states are saved per transition before a
 * switch and restored after a successful Init. GetCurrentPropAsPreset writes to preset XML the
 * parameters that differ from the operator manager's reference property.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents.EnhanceEffects;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    public class TransitionModel
        : EffectPropertyModel, ITransitionModel, ICommandSequenceHolder
    {
        #region ICommandSequenceHolder Members

        /// <summary>
        /// Must be assigned before any edit is made, because every command-issuing path calls
        /// TryLockContext on it without a null check.
        /// </summary>
        public ICommandSequence CommandSequence { get; set; }
        /// <summary>
        /// Maps a transition's ObjectId to the expanded flags captured by GetExpandedStates.
        /// Entries are overwritten when that transition is left again, and no shown code removes
        /// them.
        /// </summary>
        protected Dictionary<ID, IList<bool>> _expandedStates = new Dictionary<ID, IList<bool>>();

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public TransitionModel()
        {
            // duration
            this.FrameLength = MTime.Zero;
        }

        #endregion

        #region Public Methods and Properties

        /// <summary>
        /// Constant text, independent of which transition is loaded.
        /// </summary>
        public string Description
        {
            get
            {
                return "Transition Model";
            }
        }

        /// <summary>
        /// Shut down model.
        /// </summary>
        public override bool Shutdown()
        {
            // Mirrors Initialize with the same null check, so the same four handlers added there
            // are removed here.
            if (this._EffectPropertyBag != null)
            {
                this._EffectPropertyBag.QueryCustomUI -= new EventHandler(OnQueryCustomUI);
                this._EffectPropertyBag.QueryAuto -= new EventHandler(OnQueryAuto);
                this._EffectPropertyBag.QueryActivateTool -= new EventHandler(OnActivateTool);
                this._EffectPropertyBag.QueryMorphingTransition -= new EventHandler(OnMorphingTransitionEdit);
            }

            // Goes through the TheTransition setter. That saves the current expanded states,
            // clears the cached property and calls Deinit before the base shutdown runs.
            this.TheTransition = null;

            base.Shutdown();
            return true;
        }

        public override void Initialize(Braveren.AppFramework.WPF.MVCInfo info)
        {
            // Each call adds a new set of handlers. Initialize should therefore be paired with one
            // Shutdown, or every query event is re-raised more than once.
            base.Initialize(info);

            if (this._EffectPropertyBag != null)
            {
                this._EffectPropertyBag.QueryCustomUI += new EventHandler(OnQueryCustomUI);
                this._EffectPropertyBag.QueryAuto += new EventHandler(OnQueryAuto);
                this._EffectPropertyBag.QueryActivateTool += new EventHandler(OnActivateTool);
                this._EffectPropertyBag.QueryMorphingTransition += new EventHandler(OnMorphingTransitionEdit);
                
            }
        }

        /// <summary>
        /// Is Effect usable by EA?
        /// </summary>
        /// <remarks>
        /// In Candidate feature, can't activate effects on prepared media.
        /// </remarks>
        public virtual bool FeatureMatrixEffectActivate
        {
            get
            {
                IPixieHandler pixieHandler = PublicInterface.Get<IPixieHandler>();
                // With no pixie handler registered, the feature is treated as enabled.
                if (pixieHandler == null)
                {
                    return true;
                }
                return pixieHandler.IsFeatureEnabled(PixieFeatureenum.PixieFeature_ExtendedEffects);
            }
        }

        /// <summary>
        /// Get and set the case number for the Effect properties.
        /// </summary>
        public int EditorDescriptorID
        {
            get
            {
                return this._EditorDescriptorID;
            }

            set
            {
                // Init runs again only when the ID actually changes and a transition is loaded. If
                // Init fails, the transition is cleared through its setter.
                if (this._EditorDescriptorID != value)
                {
                    this._EditorDescriptorID = value;
                    if (this.iE != null)
                    {
                        // The last argument is true only for the Allow mode, not for On.
                        if (!Init(TheTransitionProperty, this.EditorDescriptorID, this.ExtendedParameters, this.AllowKeyframes == EffectModelKeyframeMode.Allow))
                        {
                            this.TheTransition = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Transition categories, Video_FX or Audio_FX
        /// </summary>
        public SourceCategories TransitionCategory
        {
            get
            {
                // Any loaded transition reports Video. Only the absence of a transition gives
                // None.
                if ( iE != null )
                {
                    return SourceCategories.Video;
                }
                else
                {
                    return SourceCategories.None;
                }
            }
        }


        /// <summary>
        /// Get and Set If the ClipEffect should show extended parameters.
        /// If yes, then the UI will show these parameters.
        /// If no, then the UI hides the parameters.
        /// </summary>
        public bool ExtendedParameters
        {
            get
            {
                return this._ExtendedParameters;
            }
            set
            {
                this._ExtendedParameters = value;
            }
        }

        /// <summary>
        /// Enable keyframes for effect parameter properties.
        /// </summary>
        public EffectModelKeyframeMode AllowKeyframes
        {
            get
            {
                return this._AllowKeyframes;
            }
            set
            {
                if (this._AllowKeyframes != value)
                {
                    this._AllowKeyframes = value;
                    // CanEnableKeyframes is derived from _AllowKeyframes, so its binding is
                    // notified as well.
                    OnPropertyChanged("AllowKeyframes");
                    OnPropertyChanged("CanEnableKeyframes");
                }
            }
        }

        /// <summary>
        /// Check if Keyframes can be enabled or not.
        /// </summary>
        public bool CanEnableKeyframes
        {
            get
            {
                // True only when the mode is On and the loaded property has at least one parameter
                // whose supported interpolation type is not none.
                return (this._AllowKeyframes == EffectModelKeyframeMode.On) && this._EffectHasKeyframableParameters;
            }
        }

        /// <summary>
        /// Get and Set the current effect to work with.
        /// </summary>
        public ITransition TheTransition
        {
            get
            {
                return iE;
            }

            set
            {
                // A different transition goes through the full re-initialisation. Assigning the
                // same instance again only refreshes the displayed values through UpdateValues.
                if (this.iE != value)
                {
                    // Must run before iE is replaced, because GetOperatorExpandedStates stores the
                    // states under the ObjectId of the transition still loaded.
                    this.GetOperatorExpandedStates();
                    iE = value;
                    // Clearing the cache makes the TheTransitionProperty getter, evaluated as
                    // Init's first argument, fetch a fresh property for the new transition.
                    this._iEP = null;
                    this._EffectHasKeyframableParameters = false;
                    if ( iE != null )
                    {
                        // after the effect is initialized, it will get a new _iEP
                        if (!this.Init(this.TheTransitionProperty, this.EditorDescriptorID, 
                            this.ExtendedParameters, this.AllowKeyframes == EffectModelKeyframeMode.Allow))
                        {
                            // The recursive assignment takes the null branch: it saves states for
                            // the failed transition, calls Deinit and raises CanEnableKeyframes.
                            // This call then returns before restoring states.
                            this.TheTransition = null;
                            return;
                        }
                        // States are restored only after Init succeeded, and only if some were
                        // saved earlier under this transition's ObjectId.
                        this.SetOperatorExpandedStates();
                        if (this._AllowKeyframes == EffectModelKeyframeMode.On)
                        {
                            // _iEP here is the property fetched by the getter call in the Init
                            // arguments above. The loop stops at the first parameter that supports
                            // interpolation.
                            foreach (IParameter param in this._iEP.Parameters)
                            {
                                if (param.SupportedInterpolationTypes != InterpolationTypes.none)
                                {
                                    this._EffectHasKeyframableParameters = true;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        this.Deinit();
                    }
                }
                else
                {
                    UpdateValues();
                }
                // Raised after a switch, a clear or a refresh. It is not raised when Init fails,
                // but the recursive assignment raises it then.
                OnPropertyChanged("CanEnableKeyframes");
            }
        }

        /// <summary>
        /// Get and Set if the Effect Keyframes are enabled.
        /// </summary>
        public bool KeyframesEnabled
        {
            get
            {
                return this._KeyframesEnabled;
            }

            set
            {
                // Only a real change issues a command, so re-setting the same value does nothing.
                if (this._KeyframesEnabled != value)
                {
                    this._KeyframesEnabled = value;
                    OnPropertyChanged("KeyframesEnabled");
                    // Without a property bag or any parameters, only the change notification is
                    // raised and no command is created.
                    if (this._EffectPropertyBag != null && 
                        this._iEP != null && this._iEP.Parameters != null && 
                        this._iEP.Parameters.Count > 0)
                    {
                        OperatorParameterAction action = value ?
                            OperatorParameterAction.EnableKeyframes :
                            OperatorParameterAction.DisableKeyframes;
                        // Every parameter ID is collected, so the enable or disable action applies
                        // to all parameters at the bag's current position in one command.
                        var paramIds = new int[this._iEP.Parameters.Count];
                        for (int i = 0; i < this._iEP.Parameters.Count; ++i)
                        {
                            paramIds[i] = this._iEP.Parameters[i].ID;
                        }

                        this.OnEffectParametersChanged2(
                            action, this._EffectPropertyBag.CurrentPos, paramIds);
                    }
                }
            }
        }

        /// <summary>
        /// Property for the current Transitionproperty.
        /// </summary>
        public IOperatorProperty TheTransitionProperty
        {
            get
            {
                // With no transition, a stale true KeyframesEnabled is forced to false and
                // announced before null is returned.
                if ( this.iE == null)
                {
                    if (this._KeyframesEnabled == true)
                    {
                        this._KeyframesEnabled = false;
                        OnPropertyChanged("KeyframesEnabled");
                    }
                    return null;
                }

                // The cached property is reused while the transition's ObjectVersion still equals
                // the version recorded at the last fetch. A different version, or no cache, leads
                // to a fresh fetch below.
                if ((this.iE.ObjectVersion.Equals(this._EffectObjectVersion))
                    && (this._iEP != null))
                {
                    return this._iEP;
                }

                this._iEP = this.iE.GetProperty(this.TransitionCategory);
                // The model's stored duration is pushed into every fresh property, because
                // commands read the duration back from _iEP.
                this._iEP.Duration = this._Duration;
                this._EffectObjectVersion = this.iE.ObjectVersion;

                // In On mode, KeyframesEnabled is recomputed from the data. It becomes true only
                // if some parameter has keyframes enabled and at least one keyframe; a parameter
                // enabled but with an empty list does not count.
                if (this._AllowKeyframes == EffectModelKeyframeMode.On)
                {
                    bool keyframesEnabled = false;
                    foreach (IParameter param in this._iEP.Parameters)
                    {
                        if (param.KeyframesEnabled == true)
                        {
                            IList<Keyframe> keyframes = param.Keyframes;
                            if (keyframes != null && keyframes.Count > 0)
                            {
                                keyframesEnabled = true;
                                break;
                            }
                        }
                    }

                    // This fires an on property changed event if we actually change the value,
                    // otherwise the checkbox will boomerang.
                    if (this._KeyframesEnabled != keyframesEnabled)
                    {
                        this._KeyframesEnabled = keyframesEnabled;
                        OnPropertyChanged("KeyframesEnabled");
                    }
                }
                return this._iEP;
            }

            set
            {
                if (this.iE == null)
                {
                    return;
                }
                // With no transition loaded the assignment is ignored. Otherwise the preset
                // selection is always reset here, whatever DisableResetPresetOnParamChange says.
                this.ResetCurrentPreset();
                
                ICommandRegistry commandRegistry = PublicInterface.Get<ICommandRegistry>();
                IEffectPropertySetCommand setPropCmd =
                    commandRegistry.CreateCommand<IEffectPropertySetCommand>();
                if (setPropCmd == null)
                {
                    return;
                }

                setPropCmd.EffectId = this.iE.ObjectId;
                // Not simulated, and executed synchronously below.
                setPropCmd.Simulate = false;
                setPropCmd.EffectDuration = this._iEP.Duration; 
                setPropCmd.SetNewProp(value);

                // If the context lock cannot be obtained, the new property is not applied and
                // nothing reports it.
                if (this.CommandSequence.TryLockContext(setPropCmd))
                {
                    this.CommandSequence.Execute(setPropCmd);
                }
            }
        }

        /// <summary>
        /// All reads and writes of the cached property go through this accessor, including the null
        /// resets in the TheTransition setter.
        /// </summary>
        private IOperatorProperty _iEP
        {
            get
            {
                return this.__iEP;
            }
            set
            {
                this.__iEP = value;
            }
        }

        public MTime Duration
        {
            get
            {
                return this._Duration;
            }
            set
            {
                // The cached property is kept in step immediately. The stored value is also
                // applied to any property fetched later by the getter.
                if (this._iEP != null)
                {
                    this._iEP.Duration = value;
                }

                this._Duration = value;
            }
        }

        /// <summary>
        /// Used as the key snap tolerance of interpolation commands. The constructor starts it at
        /// zero.
        /// </summary>
        public MTime FrameLength { get; set; }

        /// <summary>
        /// When true, the two parameter-change handlers keep the current preset selection instead
        /// of resetting it.
        /// </summary>
        public bool DisableResetPresetOnParamChange
        {
            get
            {
                return this._DisableResetPresetOnParamChange;
            }

            set
            {
                this._DisableResetPresetOnParamChange = value;
            }
        }
    
        #endregion

        #region Package-Private Parts
        protected override void OnEffectParametersChanged(OperatorInterpolationAction[] actions, bool commit)
        {
            // An empty action list returns before any preset reset, ChangingProperties event or
            // command happens.
            if (actions.Length == 0)
            {
                return;
            }

            if (!this.DisableResetPresetOnParamChange)
            {
                this.ResetCurrentPreset();
            }
            this.OnChangingProperties();

            ICommandRegistry commandRegistry = PublicInterface.Get<ICommandRegistry>();
            IEffectInterpolationCommand setParamsCmd =
                    commandRegistry.CreateCommand<IEffectInterpolationCommand>();

            setParamsCmd.EffectId = this.iE.ObjectId;
            setParamsCmd.SetActions(actions);
            // Keys within one FrameLength of each other are subject to snapping; with the default
            // of zero, snapping has no tolerance.
            setParamsCmd.KeySnapTolerance = this.FrameLength;
            // Uncommitted changes run as simulated commands queued with ExecuteAsync. Committed
            // changes run synchronously through Execute below.
            setParamsCmd.Simulate = !commit;
            setParamsCmd.EffectDuration = this._iEP.Duration;

            if (this.CommandSequence.TryLockContext(setParamsCmd))
            {
                if (commit)
                {
                    this.CommandSequence.Execute(setParamsCmd);
                }
                else
                {
                    this.CommandSequence.ExecuteAsync(setParamsCmd, null, null);
                }
            }
        }

        protected override void OnEffectParametersChanged2(
            OperatorParameterAction action, MTime cur_pos, int[] parameter_ids)
        {
            // Unlike OnEffectParametersChanged, there is no empty-input guard here, and the ID
            // array is passed on as given.
            if (!this.DisableResetPresetOnParamChange)
            {
                this.ResetCurrentPreset();
            }
            this.OnChangingProperties();

            ICommandRegistry commandRegistry = PublicInterface.Get<ICommandRegistry>();
            IEffectPropertyParameterCommand editCommand =
                commandRegistry.CreateCommand<IEffectPropertyParameterCommand>();
            if (editCommand != null)
            {
                editCommand.EffectId = this.iE.ObjectId;
                editCommand.SetAction(action);
                editCommand.SetParameterIDs(parameter_ids);
                editCommand.EffectDuration = this._iEP.Duration;
                // Only EnableKeyframes carries a position. Coming from KeyframesEnabled, that
                // position is the property bag's CurrentPos.
                if ( action == OperatorParameterAction.EnableKeyframes )
                {
                    editCommand.SetPosition(cur_pos);
                }

                if (this.CommandSequence.TryLockContext(editCommand))
                {
                    this.CommandSequence.Execute(editCommand);
                }
            }
        }

        protected override void OnEffectPresetChanged(String PresetName)
        {
            // A null name is ignored entirely, with no event and no command.
            if (PresetName != null)
            {
                OnChangingProperties();
                //Tell app someone else may want to provide the preset command
                EffectPresetApplyingEventArgs eventArgs = 
                    new EffectPresetApplyingEventArgs();
                // A subscriber may place its own command in eventArgs.Command; that command is
                // then used instead of one from the registry.
                this.OnEffectPresetApplying(eventArgs);

                ICommandRegistry commandRegistry = PublicInterface.Get<ICommandRegistry>();
                IEffectPropertyPresetCommand presetCommand = 
                        ( eventArgs.Command != null ) ? 
                        eventArgs.Command :
                        commandRegistry.CreateCommand<IEffectPropertyPresetCommand>();

                if ( presetCommand != null )
                {
                    presetCommand.EffectId = this.iE.ObjectId;
                    presetCommand.EffectDuration = this._iEP.Duration;

                    // The chosen name is mapped to the name stored in the command. The localized
                    // "no preset" label becomes null, the display label of the default preset
                    // becomes _Defaultpresetname, and any other name passes through unchanged.
                    string internalPresetName = null; 
                    if (PresetName != StringTranslator.GetString("Effect_NoPreset"))
                    {
                        if (PresetName != _displayDefaultPresetName)
                        {
                            internalPresetName = PresetName;
                        }
                        else
                        {
                            internalPresetName = this._Defaultpresetname;
                        }
                    }

                    presetCommand.SetPresetName(internalPresetName);

                    if (this.CommandSequence.TryLockContext(presetCommand))
                    {
                        this.CommandSequence.Execute(presetCommand);
                    }
                }
            }
        }

        public void UpdateValues()
        {
            // Reading TheTransitionProperty may refetch the property and update KeyframesEnabled
            // before the values are pushed.
            if (TheTransition != null && TheTransitionProperty != null)
            {
                UpdateValues(TheTransitionProperty);
            }
        }
        #endregion

        #region Support Methods

        public event EventHandler QueryCustomUI;
        private void OnQueryCustomUI(object sender, System.EventArgs e)
        {
            if (QueryCustomUI != null)
            {
                // Re-raised with this model as sender and fresh empty arguments, so subscribers
                // never see the property bag.
                this.QueryCustomUI(this, new EventArgs());
            }
        }

        public event EventHandler QueryAuto;
        private void OnQueryAuto(object sender, System.EventArgs e)
        {
            if (QueryAuto != null)
            {
                this.QueryAuto(this, new EventArgs());
            }
        }

        public event EventHandler QueryActivateTool;
        private void OnActivateTool(object sender, System.EventArgs e)
        {
            if (QueryActivateTool != null)
            {
                // Unlike the other relays, this one forwards the property bag's original sender
                // and arguments.
                this.QueryActivateTool(sender, e);
            }
        }

        public event EventHandler ChangingProperties;
        private void OnChangingProperties()
        {
            if (this.ChangingProperties != null)
            {
                this.ChangingProperties(this, new EventArgs());
            }
        }

        public event EventHandler<EffectPresetApplyingEventArgs> EffectPresetApplying;
        private void OnEffectPresetApplying(EffectPresetApplyingEventArgs args)
        {
            if (EffectPresetApplying != null)
            {
                EffectPresetApplying(this, args);
            }
        }

        public event EventHandler MorphingTransitionEdit;
        private void OnMorphingTransitionEdit(object sender, System.EventArgs e)
        {
            if (MorphingTransitionEdit != null)
            {
                MorphingTransitionEdit(this, new EventArgs());
            }
        }

        /// <summary>
        /// Converts a value to preset text by its declared type. Doubles use the "F" format with
        /// the invariant culture, so 1.5 becomes "1.50". Booleans give "True" or "False", and types
        /// not listed give an empty string.
        /// </summary>
        private String ParamValToString(ParameterValue val)
        {
            switch (val.ValueType)
            {
                case ParameterType.Boolean:
                    return ((TypedParameterValue<bool>)val).Value.ToString();
                case ParameterType.Byte:
                    return ((TypedParameterValue<byte>)val).Value.ToString();
                case ParameterType.DOUBLE:
                    return ((TypedParameterValue<double>)val).Value.ToString("F", CultureInfo.InvariantCulture);
                case ParameterType.Int64:
                    return ((TypedParameterValue<long>)val).Value.ToString();
                case ParameterType.INTEGER:
                    return ((TypedParameterValue<int>)val).Value.ToString();
                case ParameterType.STRING:
                    return ((TypedParameterValue<string>)val).Value.ToString();
            }
            return "";
        }
        
        public System.Xml.XmlDocument GetCurrentPropAsPreset()
        {
            // Returns null when no transition is loaded, no operator manager is registered, or the
            // manager has no property for this ID.
            if (TheTransitionProperty == null)
                return null;

            IOperatorManager operatorManager = PublicInterface.Get<IOperatorManager>();
            if (operatorManager == null)
                return null;

            IOperatorProperty currentSysProp =
                operatorManager.GetOperatorProperties(TheTransitionProperty.ID);
            if (currentSysProp == null)
                return null;

            // Gives the reference property the edited property's duration before the values of the
            // two are compared.
            currentSysProp.Duration = TheTransitionProperty.Duration;
            
            System.Xml.XmlDocument p = new System.Xml.XmlDocument();
            // Builds a nesting of root, UI description extension and preset. The root carries the
            // engine and effect IDs, the extension carries the UI ID, and the preset has a
            // placeholder name. One parameter element is added for each parameter that differs.
            System.Xml.XmlElement root = p.CreateElement(OperatorXMLTags.OperatorExtension_NodeName);
            root.SetAttribute(OperatorXMLTags.Root_EngineGuid, TheTransitionProperty.ID.Engine.ToString());
            root.SetAttribute(OperatorXMLTags.Root_EffectGuid, TheTransitionProperty.ID.Operator.ToString());
            System.Xml.XmlElement ui_desc_extension = p.CreateElement(OperatorXMLTags.UIDescExtension_NodeName);
            ui_desc_extension.SetAttribute(OperatorXMLTags.UIDesc_UIGuid, TheTransitionProperty.ID.UI.ToString());
            System.Xml.XmlElement ui_desc_preset = p.CreateElement(OperatorXMLTags.UIDesc_Preset_NodeName);
            ui_desc_preset.SetAttribute(OperatorXMLTags.UIDesc_Preset_Name, "Enter preset name here");

            // Loop through parameters
            IList<IParameter> opParams = TheTransitionProperty.Parameters;
            foreach (IParameter opParam in opParams)
            {
                // Only activated parameters are considered, and Handle and Unknown value types are
                // never written.
                if (opParam.IsActivated && 
                    opParam.ValueType != ParameterType.Handle && 
                    opParam.ValueType != ParameterType.Unknown)
                {
                    IParameter sysParam = currentSysProp.GetParameter(opParam.ID);
                    // A parameter missing from the reference property, or of a different type
                    // there, is skipped and not written.
                    if (sysParam != null && sysParam.ValueType == opParam.ValueType)
                    {
                        // When neither side has keyframes, only the values at CurrentPos are
                        // compared, and equal values are left out of the preset.
                        if ((sysParam.KeyframesEnabled == false || sysParam.Keyframes.Count == 0) &&
                            (opParam.KeyframesEnabled == false || opParam.Keyframes.Count == 0))
                        {
                            if (opParam.InterpolatedValue(CurrentPos).EqualValues(sysParam.InterpolatedValue(CurrentPos)))
                                continue;
                        }
                        else
                        {
                            // Otherwise the two sides are compared at every keyframe time of both,
                            // stopping at the first mismatch. For example, with reference keys at
                            // 0 and edited keys at 0 and 1 s, the comparison samples 0, 0 and 1 s.
                            bool areEqual = true;
                            for (int c = 0; areEqual && (c < sysParam.Keyframes.Count); ++c)
                            {
                                MTime timeSample = sysParam.Keyframes[c].key.Time;
                                areEqual = opParam.InterpolatedValue(timeSample).EqualValues(sysParam.InterpolatedValue(timeSample));
                            }
                            for (int c = 0; areEqual && (c < opParam.Keyframes.Count); ++c)
                            {
                                MTime timeSample = opParam.Keyframes[c].key.Time;
                                areEqual = opParam.InterpolatedValue(timeSample).EqualValues(sysParam.InterpolatedValue(timeSample));
                            }
                            if (areEqual)
                                continue;
                        }
                    }
                    else
                    {
                        continue;
                    }

                    // Print parameter to XML
                    System.Xml.XmlElement parameter = 
                        p.CreateElement(OperatorXMLTags.UIDesc_Preset_Parameter_NodeName);

                    parameter.SetAttribute(OperatorXMLTags.UIDesc_Preset_Parameter_ID, opParam.ID.ToString());
                    // The value is taken at CurrentPos, and each keyframe of the edited parameter
                    // follows as a child element.
                    parameter.SetAttribute(OperatorXMLTags.UIDesc_Preset_Parameter_Value, this.ParamValToString(opParam.InterpolatedValue(CurrentPos)));
                    foreach (Keyframe kf in opParam.Keyframes)
                    {
                        System.Xml.XmlElement keyframe = 
                            p.CreateElement(OperatorXMLTags.UIDesc_Preset_Keyframe_NodeName);
                        keyframe.SetAttribute(OperatorXMLTags.UIDesc_Preset_Keyframe_Value, this.ParamValToString(kf.key.Value));
                        // The position is stored as a fraction of the duration, so a keyframe
                        // halfway through is written as "0.50".
                        keyframe.SetAttribute(OperatorXMLTags.UIDesc_Preset_Keyframe_Position, ((double)(kf.key.Time / TheTransitionProperty.Duration)).ToString("F", CultureInfo.InvariantCulture));
                        // Interpolation types other than step, linear and bezier get no
                        // interpolation attribute.
                        switch (kf.Interpolation)
                        {
                            case InterpolationTypes.STEP:
                                keyframe.SetAttribute(OperatorXMLTags.UIDesc_Preset_Keyframe_Interpolation, "Hold");
                                break;
                            case InterpolationTypes.LINEAR:
                                keyframe.SetAttribute(OperatorXMLTags.UIDesc_Preset_Keyframe_Interpolation, "Linear");
                                break;
                            case InterpolationTypes.bezier:
                                keyframe.SetAttribute(OperatorXMLTags.UIDesc_Preset_Keyframe_Interpolation, "Bezier");
                                break;
                        }
                        parameter.AppendChild(keyframe);
                    }

                    ui_desc_preset.AppendChild(parameter);
                }
            }

            ui_desc_extension.AppendChild(ui_desc_preset);
            root.AppendChild(ui_desc_extension);
            p.AppendChild(root);

            return p;
        }

        protected void GetOperatorExpandedStates()
        {
            if (this.TheTransition == null)
            {
                return;
            }

            // Overwrites any earlier entry for this transition, so only the most recent states are
            // kept.
            this._expandedStates[this.TheTransition.ObjectId] = this.GetExpandedStates();
        }

        protected void SetOperatorExpandedStates()
        {
            if (this.TheTransition == null)
            {
                return;
            }

            IList<bool> states;
            // Nothing is applied for a transition whose states were never saved.
            if (this._expandedStates.TryGetValue(this.TheTransition.ObjectId, out states))
            {
                this.SetExpandedStates(states);
            }
        }

        #endregion

        #region Private Member Variables

        // the description of the current editor case
        private int _EditorDescriptorID;

        // if the Case will show the extended Parameters. Default is false.
        private bool _ExtendedParameters;

        // if the keyframes feature is supported for this property.
        private EffectModelKeyframeMode _AllowKeyframes;

        // the current effect
        private ITransition iE;
        /// <summary>
        /// Holds the transition's ObjectVersion at the moment _iEP was last fetched. The
        /// TheTransitionProperty getter compares against it to decide whether the cached property
        /// can be reused.
        /// </summary>
        private ChangeCount _EffectObjectVersion;

        // if the this._iEP has keyframable parameters.
        // note: this is different then if the parameters have KeyframesEnabled
        // set to true. it just means that there is at least one parameter in
        // the property that has an InterpolationType.
        private bool _EffectHasKeyframableParameters;

        // if the keyframes are enabled or not.
        private bool _KeyframesEnabled;

        // the duration of this transition
        private MTime _Duration;

        // if the Operator preset should be discarded when parameters are changed
        private bool _DisableResetPresetOnParamChange;

        #endregion
    }
}
