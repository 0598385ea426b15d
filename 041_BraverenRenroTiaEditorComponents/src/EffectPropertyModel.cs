/*
 * Wraps one OperatorPropertyBag so an effect editor view can show and edit an operator's
 * parameters, presets and keyframes. The constructor subscribes to the bag's events once. Init
 * then loads an operator property into the bag, rebuilds the filtered preset list and selects the
 * entry that matches the current parameter values. Edits that the bag reports through BagChanged
 * and BagDoOperator become interpolation actions or parameter actions, raised as
 * EffectParametersChanged or EffectParametersChanged2; color, white-balance and selective-color
 * gestures go out as their own events. Keyframe selection is handed to two host callbacks, and
 * group expansion can be saved and restored as a flat list in tree order.
 */
namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Windows.Data;
    using Braveren.AppFramework;
    using Braveren.AppFramework.WPF;
    using Braveren.RenroTia.Api;
    using Braveren.RenroTia.EditorComponents.Util;
    using Braveren.TaltaNia;

    public class EffectPropertyModel : Model, IEffectPropertyModel
    {
        /// <summary>
        /// The single bag instance created in the constructor. Every property and command of this
        /// model reads from or writes to it, and Init and Deinit reinitialize this same object
        /// rather than replacing it.
        /// </summary>
        protected OperatorPropertyBag _EffectPropertyBag;
        /// <summary>
        /// The operator property from the last Init call. SetRealPresetsFilter uses it to re-match
        /// the current preset after refiltering, and skips that step while it is still null.
        /// </summary>
        protected IOperatorProperty __iEP;

        /// <summary>
        /// Host-supplied callbacks for keyframe selection. They are stored through write-only
        /// properties and invoked only when set, so an unassigned callback turns the related step
        /// into a no-op.
        /// </summary>
        public delegate void SetNeedSelectChangedKeyframeFuction(ValuePropertyBase sender); 
        public delegate void UnselectAllKeyframeFuction();

        public EffectPropertyModel()
        {
            // Because the events are hooked here rather than in Init, reloading the same bag keeps
            // it reporting to this model without resubscribing. Sub-property index changes reach
            // views only as a property-change notification.
            this._EffectPropertyBag = new OperatorPropertyBag();

            this._EffectPropertyBag.BagChanged += new ValuePropertyBase.ChangeEventHandler(BagChanged);
            this._EffectPropertyBag.BagDoOperator += new ValuePropertyBase.DoOperatorEventHandler(BagDoOperator);
            this._EffectPropertyBag.DefaultPropertyCreated += OnDefaultPropertyCreated;
            this._EffectPropertyBag.PropertyQueried += OnPropertyQueried;
            this._EffectPropertyBag.PropertySetted += OnPropertySetted;

            this._EffectPropertyBag.SubPropSelectIndexChanged += OnSubPropSelectIndexChanged;
        }

        private UnselectAllKeyframeFuction _unSelectAll;
        public UnselectAllKeyframeFuction UnselectAll
        {
            set
            {
                _unSelectAll = value;
            }
        }

        /// <summary>
        /// Runs before most keyframe edits and before Value changes, so the host drops its keyframe
        /// selection before the new actions are raised.
        /// </summary>
        private void UnSelectAllKeyframe()
        {
            if (_unSelectAll != null)
            {
                _unSelectAll();
            }
        }

        private SetNeedSelectChangedKeyframeFuction _setNeedSelectChanged;
        public SetNeedSelectChangedKeyframeFuction SetNeedSelectChanged
        {
            set
            {
                _setNeedSelectChanged = value;
            }
        }

        /// <summary>
        /// Tells the host which property should have its changed keyframe reselected. It is used
        /// after a toggle and after a Value change, in both cases right after UnSelectAllKeyframe
        /// has cleared the old selection.
        /// </summary>
        private void SetNeedSelectChangedKeyframe(ValuePropertyBase sender)
        {
            if (_setNeedSelectChanged != null)
            {
                _setNeedSelectChanged(sender);
            }
        }

        public string Description
        {
            get
            {
                return "Effect Editor Model";
            }
        }

        public override bool Shutdown()
        {
            // The base result is discarded, so this override reports success whenever the base
            // shutdown returns without throwing.
            base.Shutdown();
            return true;
        }

        public override void Initialize(MVCInfo info)
        {
            base.Initialize(info);
        }

        /// <summary>
        /// gets the loaded OperatorPropertyBag
        /// </summary>
        public OperatorPropertyBag EffectPropertyBag
        {
            get
            {
                return this._EffectPropertyBag;
            }
        }

        /// <summary>
        /// Null means no filtering. Otherwise only presets whose PresetID appears in this list
        /// survive CreateExtendedPresetList.
        /// </summary>
        private List<int> _filter_presets = null; // List of all presets to show in the extended preset list.
        private List<ExtendedPresetListEntry> _extendedPresetList;
        /// <summary>
        /// Set only around CreateExtendedPresetList. While it is set, the CurrentPreset setter
        /// drops assignments, including any made by handlers of the Presets notification raised
        /// during the rebuild.
        /// </summary>
        bool _IgnorePresetChanges = false;
        /// <summary>
        /// Holds the operator type's exclusive presenter name, or null when it has none. A preset
        /// with this name is moved to index 1 of the list and shown under the default display text.
        /// </summary>
        protected string _Defaultpresetname = null;
        protected string _displayDefaultPresetName = string.Empty;
        private ExtendedPresetListEntry _CurrentPreset;
        private string _CurrentPanoramaPreset;
        private bool _pixieLocked;

        public virtual MTime CurrentPos
        {
            get
            {
                return this._EffectPropertyBag.CurrentPos;
            }

            // The change notification uses the name Position rather than CurrentPos and is raised
            // only when the value differs. The debug trace is written on every set, including
            // unchanged ones.
            set
            {
                if (this._EffectPropertyBag.CurrentPos != value)
                {
                    this._EffectPropertyBag.CurrentPos = value;

                    this.OnPropertyChanged("Position");
                }

                ResDebug.wPrintf((uint)ResDebug.debugID.ID_PROPERTIES, 20, "EffectPropertyModel.CurrentPos.Set: " + value.ToString() + "\n");
            }
        }

        /// <summary>
        /// This is for the UI to populate the select local, local fitlered
        /// </summary>
        /// <returns>the presets of the loaded bag, or null if there is no bag</returns>
        public IList<IOperatorPreset> GetRealPresets()
        {
            // Returns the bag's unfiltered presets. Presets, by contrast, holds the filtered,
            // condition-checked list built from them.
            if (this._EffectPropertyBag == null)
                return null;
            return this._EffectPropertyBag.Presets;
        }

        /// <summary>
        /// This is the IPS to be filtered. To turn off filter set to null
        /// </summary>
        /// <param name="filter_presets_ids"></param>
        public void SetRealPresetsFilter(List<int> filter_presets_ids)
        {
            // Passing null turns filtering off. Either way the list is rebuilt at once. The
            // current preset is re-matched only if Init has already stored an operator property
            // and an effect manager can be obtained.
            _filter_presets = filter_presets_ids;

            _IgnorePresetChanges = true;
            CreateExtendedPresetList();
            _IgnorePresetChanges = false;

            var iEM = PublicInterface.Get<IEffectManager>();
            if (__iEP != null && iEM != null)
                RefreshPresetNameFromParameters(__iEP, iEM);
        }

        /// <summary>
        /// gets the filtered preset list, including the default preset
        /// </summary>
        public IList<ExtendedPresetListEntry> Presets
        {
            get
            {
                return _extendedPresetList;
            }
        }

        /// <summary>
        /// When a bag exists, entry 0 is a placeholder with a null Preset. It shows the translated
        /// no-preset text if the operator has an exclusive presenter name, and the translated
        /// default text if not. A bag preset carrying the exclusive name is inserted at index 1,
        /// and all others are appended in bag order. For example, with exclusive name X and presets
        /// A, X and B all passing, the list becomes [no-preset, X, A, B].
        /// </summary>
        private void CreateExtendedPresetList()
        {
            if (this._EffectPropertyBag == null)
            {
                _extendedPresetList = null;
            }
            else
            {
                // Reset before the loop, so a display name left from an earlier load does not
                // survive when no preset matches the exclusive name.
                _displayDefaultPresetName = StringTranslator.GetString("Effect_Default");
                _extendedPresetList = new List<ExtendedPresetListEntry>();
                ConditionEnvironment env = new ConditionEnvironment();

                if (this._Defaultpresetname != null)
                {
                    _extendedPresetList.Add(new ExtendedPresetListEntry(
                       StringTranslator.GetString("Effect_NoPreset"), "", null));
                }
                else
                {
                    _extendedPresetList.Add(new ExtendedPresetListEntry(_displayDefaultPresetName, "", null));
                }

                var presets = this._EffectPropertyBag.Presets;
                if (presets != null)
                {
                    foreach (var p in presets)
                    {
                        // Only presets whose conditions ask for no action (shown), checked at time zero
                        // with a fresh environment, are listed. The filter is applied after this
                        // check.
                        if (p.CheckConditions(null, MTime.Zero, env) == ConditionAction.None)
                        {
                            // A preset is kept only if it passes both the condition check and the
                            // ID filter. With filtering off, each preset that passes its
                            // conditions is kept.
                            if (_filter_presets == null || _filter_presets.Contains(p.PresetID) == true)
                            {
                                if (p.PresetName != _Defaultpresetname)
                                {
                                    _extendedPresetList.Add(new ExtendedPresetListEntry(p.PresetName, p.Group, p));
                                }
                                else
                                {
                                    // When ForceName is set, the preset keeps its own name;
                                    // otherwise it is shown under the translated default text. The
                                    // chosen text is remembered in _displayDefaultPresetName.
                                    _displayDefaultPresetName = p.ForceName ? p.PresetName : StringTranslator.GetString("Effect_Default");
                                    // Index 1 places the entry directly after the placeholder. If
                                    // several presets share the exclusive name, each later one is
                                    // inserted ahead of the earlier ones.
                                    _extendedPresetList.Insert(1, new ExtendedPresetListEntry(_displayDefaultPresetName, p.Group, p));
                                }
                            }
                        }
                    }
                }
            }

            // Grouping by each entry's PresetGroupName is applied to the WPF default view of the
            // freshly built list, so bound views show presets under group headers.
            var CView = CollectionViewSource.GetDefaultView(_extendedPresetList) as CollectionView;
            if (CView != null && CView.CanGroup)
            {
                var groupDescription = new PropertyGroupDescription("PresetGroupName");
                CView.GroupDescriptions.Add((GroupDescription)groupDescription);
            }

            this.OnPropertyChanged("Presets");
            this.OnPropertyChanged("SelectPresetVisible");
        }        
        
        public bool SelectPresetVisible
        {
            get
            {
                // Hidden when there is no list, an empty list, or a single entry showing the
                // translated default text. For example, an operator without an exclusive name and
                // with no passing presets yields only [Default], so the selector stays hidden.
                return this.Presets != null && this.Presets.Count > 0 &&
                    (this.Presets.Count != 1 || ((string)this.Presets[0].PresetName) != StringTranslator.GetString("Effect_Default"));
            }
        }

        protected void SetToDefaultPreset()
        {
            // Clears the selection and announces the translated default text as the preset name,
            // unlike ResetCurrentPreset, which announces null and also clears the panorama preset.
            _CurrentPreset = null;
            this.OnEffectPresetChanged(StringTranslator.GetString("Effect_Default"));
            this.OnPropertyChanged("CurrentPreset");
        }

        protected void ResetCurrentPreset()
        {
            _CurrentPreset = null;
            _CurrentPanoramaPreset = null;
            this.OnEffectPresetChanged(null);
            this.OnPropertyChanged("CurrentPreset");
            this.OnPropertyChanged("CurrentPanoramaPreset");
        }

        public ExtendedPresetListEntry CurrentPreset
        {
            get { return _CurrentPreset; }
            set
            {
                // Null and the already-selected entry are ignored. EffectPresetChanged is raised
                // before the field is updated, so its handlers still read the old entry through
                // this property.
                if (!_IgnorePresetChanges)
                {
                    if (value != null && _CurrentPreset != value)
                    {
                        this.OnEffectPresetChanged(value.PresetName);
                        _CurrentPreset = value;
                        this.OnPropertyChanged("CurrentPreset");
                    }
                }
            }
        }

        public string CurrentPanoramaPreset
        {
            get { return _CurrentPanoramaPreset; }
            set
            {
                if (_CurrentPanoramaPreset != value)
                {
                    _CurrentPanoramaPreset = value;
                    this.OnPropertyChanged("CurrentPanoramaPreset");
                }
            }
        }

        /// <summary>
        /// gets or sets the list of parameter IDs to skip on preset calculation.
        /// There are some parameters, both internal and added by budle presenters,
        /// that doesn't affect operator result but is saved in a preset.
        /// These parameters may change depending on how or when the effect is added to the timeline.
        /// For exmple after effect rendering or change in usage type, as strength for LUT.
        /// </summary>
        public int[] IgnoreParameterIDs { get; set; } 

        /// <summary>
        /// gets the root node of the loaded OperatorPropertyBag
        /// </summary>
        public ValuePropertyBag TheBag
        {
            get
            {
                return this._EffectPropertyBag.TheBag;
            }
        }

        public IConditionEnvironment Environment
        {
            get
            {
                // Passes straight through to the bag. Preset listing does not use it, because
                // CreateExtendedPresetList checks conditions with its own fresh environment.
                return _EffectPropertyBag.Environment;
            }

            set
            {
                _EffectPropertyBag.Environment = value;
            }
        }

        /// <summary>
        /// This loads a new property bag into the OperatorPropertyBag
        /// </summary>
        /// <param name="iEP"></param>
        /// <param name="EditorDescriptionID"></param>
        /// <param name="ExtendedParameters"></param>
        /// <param name="EnableKeyframing"></param>
        /// <returns>false if the properties could not be loaded</returns>
        public bool Init(IOperatorProperty iEP, int EditorDescriptionID,
                                bool ExtendedParameters, bool EnableKeyframing)
        {
            // Cleared first, so a filter set for a previous operator never carries over into the
            // new preset list.
            _filter_presets = null;
            IEffectManager iEM = PublicInterface.Get<IEffectManager>();
            // A missing type description, or an empty exclusive presenter name, leaves
            // _Defaultpresetname null. In that case entry 0 of the preset list shows the
            // translated default text.
            var opTypeDescription = iEM.GetOperatorTypeDescription(iEP.ID);

            _Defaultpresetname = null;
            if (opTypeDescription != null)
            {
                if (opTypeDescription.ExclusivePresenterName != "")
                {
                    _Defaultpresetname = opTypeDescription.ExclusivePresenterName;
                }
            }                       

            __iEP = iEP;
            bool success;

            // make the normal bag
            var result = this._EffectPropertyBag.Init(iEP, EditorDescriptionID, ExtendedParameters, EnableKeyframing);
            success = result;

            // The fallback to an alternate editor description is tried only when the normal load
            // fails. The base class supplies none, so without an override a failed load stays
            // failed.
            if (!success)
            {

                // if there was a problem, try an alternate editor description
                IOperatorEditorDescription iEDOverride = this.GetAlternateEditorDescription();
                if (iEDOverride != null)
                {
                    success = _EffectPropertyBag.Init(iEP, iEDOverride, ExtendedParameters, EnableKeyframing);
                }
            }

            // Only a successful load marks the root collapsible, announces TheBag and records the
            // operator ID and its locked state. After a failure, PixieLocked keeps the value from
            // the previous load.
            if (success == true)
            {
                _EffectPropertyBag.TheBag.CanCollapse = true;

                this.OnBagChanged();
                _ID = iEP.ID;
                _pixieLocked = iEM.IsLocked(_ID);
            }

            // The preset list is rebuilt and re-matched even when loading failed, with
            // CurrentPreset assignments suppressed during the rebuild.
            _IgnorePresetChanges = true;
            CreateExtendedPresetList();
            _IgnorePresetChanges = false;
                        
            RefreshPresetNameFromParameters(iEP, iEM);

            return success;
        }

        protected virtual IOperatorEditorDescription GetAlternateEditorDescription()
        {
            // This can be overridden to supply an EditorDescription if one could not be found 
            // on the operator(like Stroke 3 Color 3 and Sparkle 8-12)
            return null;
        }

        OperatorId _ID;
        public bool PixieLocked
        { get { return _pixieLocked;}}
        
        /// <summary>
        /// Asks the effect manager which preset the current parameter values match, leaving out
        /// IgnoreParameterIDs. A result of 0 selects entry 0, and a positive result selects the
        /// entry with that PresetID. A negative result, or an ID not in the filtered list, clears
        /// the selection. _CurrentPreset is written directly, so no EffectPresetChanged is raised,
        /// unlike the setter. Returns the matched entry's name, or null.
        /// </summary>
        public string RefreshPresetNameFromParameters(IOperatorProperty iEP, IEffectManager iEM)
        {        
            if (iEM == null)
                iEM = PublicInterface.Get<IEffectManager>();

            // Returns null without touching the selection when there is no list, the list is
            // empty, or no operator property or effect manager is available.
            if (_extendedPresetList == null || _extendedPresetList.Count == 0 || iEP == null || iEM == null)
                return null;

            ExtendedPresetListEntry foundPreset = null;
            int presetID = iEM.IsPresetOrDefault(iEP, IgnoreParameterIDs);
            if (presetID == 0)
            {
                foundPreset = _extendedPresetList[0];
            }
            else if (presetID > 0)
            {
                // The loop does not stop at the first match, so when two entries share a PresetID
                // the later one is chosen.
                for (int i = 0; i < _extendedPresetList.Count; i++)
                {
                    if (_extendedPresetList[i].Preset != null 
                        && _extendedPresetList[i].Preset.PresetID == presetID)
                    {
                        foundPreset = _extendedPresetList[i];
                    }
                }
            }

            _CurrentPreset = foundPreset;
            this.OnPropertyChanged("CurrentPreset");

            if (foundPreset != null)
                return foundPreset.PresetName;
            else
                return null;
        }

        /// <summary>
        /// This updates the current OperatorPropertyBag's values from iOperatorProperty
        /// </summary>
        /// <param name="iOperatorProperty"></param>
        public void UpdateValues(IOperatorProperty iOperatorProperty)
        {
            // Refreshes the loaded bag in place. The preset list and current preset are not
            // re-matched here; RefreshPresetNameFromParameters does that separately.
            _EffectPropertyBag.UpdateValues(iOperatorProperty, false);
        }

        public void ResetToDefault()
        {
        }

        private void OnBagChanged()
        {
            this.OnPropertyChanged("TheBag");
        }

        /// <summary>
        /// gets the parameter ID for the given ValuePropertyBase BagItem
        /// </summary>
        public int GetParameterIDForValueProperty(ValuePropertyBase BagItem)
        {
            return _EffectPropertyBag.GetParameterIDForValueProperty(BagItem);
        }
 
        /// <summary>
        /// This method shuts down the OperatorPropertyBag
        /// </summary>
        protected void Deinit()
        {
            // Only TheBag is announced again. Presets, CurrentPreset and PixieLocked keep their
            // previous values until the next Init.
            _EffectPropertyBag.Init(null, 0, false, false);

            this.OnBagChanged();
        }

        public void DoEffectParametersChange(OperatorInterpolationAction[] actions, bool bCommit)
        {
            // Lets callers send ready-made actions through the same event path that edits made in
            // the bag use.
            this.OnEffectParametersChanged(actions, bCommit);
        }

        public event EffectParametersChangedEventHandler EffectParametersChanged;

        /// <summary>
        /// Raised with this model as sender. The handlers in this class pass bCommit false while
        /// the edited property reports Changing, marking an intermediate step rather than a final
        /// one.
        /// </summary>
        protected virtual void OnEffectParametersChanged(OperatorInterpolationAction[] actions, bool bCommit)
        {
            if (EffectParametersChanged != null)
            {
                EffectParametersChanged(this, new EffectParametersChangedEventArgs(actions, bCommit));
            }
        }

        public event EffectParametersChanged2EventHandler EffectParametersChanged2;

        /// <summary>
        /// Carries whole-parameter actions, such as enabling keyframes or visibility changes,
        /// together with the current position and the affected parameter IDs.
        /// </summary>
        protected virtual void OnEffectParametersChanged2(
            OperatorParameterAction action, MTime cur_pos, int[] parameter_ids)
        {
            if (EffectParametersChanged2 != null)
            {
                EffectParametersChanged2(this, new EffectParametersChanged2EventArgs(action, cur_pos, parameter_ids));
            }
        }

        public event EffectColorSelectAreaEventHandler EffectColorSelectArea;

        /// <summary>
        /// This and the color-tool raisers below carry the triggering property name, so one handler
        /// can tell start, completion and revert apart. The value arrives as cast by BagChanged and
        /// is null when the sender is of another type.
        /// </summary>
        protected virtual void OnEffectColorSelectArea(string propertyName, ValuePropertyBinary value)
        {
            if (EffectColorSelectArea != null)
            {
                EffectColorSelectAreaEventArgs arg = new EffectColorSelectAreaEventArgs();

                arg.Value = value;
                arg.PropertyName = propertyName;
                EffectColorSelectArea(this, arg);
            }
        }

        public event MaskColorSelectStrawEventHandler MaskColorSelectStraw;

        protected virtual void OnMaskColorSelectStraw(string propertyName, ValuePropertyColor value)
        {
            if (MaskColorSelectStraw != null)
            {
                MaskColorSelectStrawEventArgs arg = new MaskColorSelectStrawEventArgs();

                arg.Value = value;
                arg.PropertyName = propertyName;
                MaskColorSelectStraw(this, arg);
            }
        }

        public event EffectColorBasicWhiteBalanceEventHandler EffectColorBasicWhiteBalance;

        protected virtual void OnEffectColorBasicWhiteBalance(string propertyName, WhiteBalanceSelectorValueProperty value)
        {
            if (EffectColorBasicWhiteBalance != null)
            {
                EffectColorBasicWhiteBalanceEventArgs arg = new EffectColorBasicWhiteBalanceEventArgs();

                arg.Value = value;
                arg.PropertyName = propertyName;
                EffectColorBasicWhiteBalance(this, arg);
            }
        }

        public event ColorHSLAdjustEventHandler ColorHSLAdjust;

        protected virtual void OnColorHSLAdjust(string propertyName, ValuePropertyBinary value)
        {
            if (ColorHSLAdjust != null)
            {
                Api.ColorHSLAdjustEventArgs arg = new ColorHSLAdjustEventArgs();

                arg.Value = value;
                arg.PropertyName = propertyName;
                ColorHSLAdjust(this, arg);
            }
        }

        public event EffectSelectiveColorEventHandler EffectSelectiveColor;

        protected virtual void OnEffectSelectiveColor(string propertyName, ValuePropertyBase value)
        {
            if (EffectSelectiveColor != null)
            {
                EffectSelectiveColorEventArgs arg = new EffectSelectiveColorEventArgs();

                arg.ValueProperty = value;
                arg.PropertyName = propertyName;
                EffectSelectiveColor(this, arg);
            }
        }
        
        public event Action<object, string> EffectPresetChanged;

        /// <summary>
        /// Receives the chosen entry's name, the translated default text from SetToDefaultPreset,
        /// or null from ResetCurrentPreset.
        /// </summary>
        protected virtual void OnEffectPresetChanged(string PresetName)
        {
            if (EffectPresetChanged != null)
            {
                EffectPresetChanged(this, PresetName);
            }
        }

        public event PropertyCreatedHandler DefaultPropertyCreated;
        /// <summary>
        /// This and the two relays below pass on the bag's own sender rather than this model, so
        /// handlers see the bag as the source.
        /// </summary>
        protected void OnDefaultPropertyCreated(object sender, PropertyCreatedArgs e)
        {
            if (DefaultPropertyCreated != null) DefaultPropertyCreated(sender, e);
        }


        public event PropertyQueriedHander PropertyQueried;
        protected void OnPropertyQueried(Object sender, PropertyQueriedArgs e)
        {
            if (PropertyQueried != null) PropertyQueried(sender, e);
        }



        public event PropertySettedHandler PropertySetted;
        protected void OnPropertySetted(Object sender, PropertySettedArgs e)
        {
            if (PropertySetted != null) PropertySetted(sender, e);
        }

        public event Action<string> GroupExpanded;

        public event EffectModelEventHandler EffectModelEvent;

        protected virtual void BagDoOperator(ValuePropertyBase sender, string operatorName, object operatorParameter)
        {
            object theObj = null;
            EaseOperatorParameter easeOperatorParameter = null;
            // Only EaseOperator is handled. Any other operator name leaves theObj null, so nothing
            // is raised.
            if (operatorName == "EaseOperator")
            {
                easeOperatorParameter = operatorParameter as EaseOperatorParameter;
                // An EditPath request is only forwarded to EffectModelEvent. The method returns
                // before any actions are computed, so nothing reaches EffectParametersChanged.
                if (easeOperatorParameter != null && easeOperatorParameter.OperatorType == EaseOperatorParameter.EaseOperatorType.EditPath)
                {
                    if (EffectModelEvent != null)
                    {
                        EffectModelEvent(this, EffectModelEventEnum.EditPath, new EffectModelEventArgsEditPath()
                        {
                            ValueProperty = sender,
                            EaseOperatorParameter = easeOperatorParameter
                        });
                    }
                    return;
                }
                this._EffectPropertyBag.GetActionsForPathEaseOperator(sender, operatorParameter, out theObj);
                // A Preview request is reported with the same EditPath event kind, but only after
                // its actions were computed. Those actions are therefore also raised below.
                if (easeOperatorParameter != null && easeOperatorParameter.OperatorType == EaseOperatorParameter.EaseOperatorType.Preview)
                {
                    if (EffectModelEvent != null)
                    {
                        EffectModelEvent(this, EffectModelEventEnum.EditPath, new EffectModelEventArgsEditPath()
                        {
                            ValueProperty = sender,
                            EaseOperatorParameter = easeOperatorParameter
                        });
                    }
                }
            }

            OperatorInterpolationAction[] actions = theObj as OperatorInterpolationAction[];
            if (actions != null)
            {
                // The edit is sent uncommitted while the sender reports Changing, and committed
                // once it stops.
                this.OnEffectParametersChanged(actions, !sender.Changing);
            }
        }

        /// <summary>
        /// Walks the bag tree depth-first and returns the largest keyframe GroupID found, or -1
        /// when no extended parameter in the tree has keyframes. For example, keyframes with group
        /// IDs 0 and 3 in a nested bag give 3.
        /// </summary>
        private int GetMaxGroupIDFromBag(ValuePropertyBag bag)
        {
            int maxGroupID = -1;
            foreach (ValuePropertyBase item in bag.ValuePropertyList)
            {
                if (item is ExtendedParameterValueProperty)
                {
                    ExtendedParameterValueProperty extendedProperty = (ExtendedParameterValueProperty)item;
                    if (extendedProperty.Keyframes != null)
                    {
                        foreach (Keyframe keyframe in extendedProperty.Keyframes)
                        {
                            maxGroupID = Math.Max(maxGroupID, keyframe.key.GroupID);
                        }
                    }
                }
                else if (item is ValuePropertyBag)
                {
                    int subMaxGroupID = this.GetMaxGroupIDFromBag((ValuePropertyBag)item);
                    maxGroupID = Math.Max(subMaxGroupID, maxGroupID);
                }
            }

            return maxGroupID;
        }

        protected virtual void BagChanged(ValuePropertyBase sender, string propertyName)
        {
            ValuePropertyBag valueBag = sender as ValuePropertyBag;
            // Only groups directly under the root report expansion: the group name when it opens,
            // null when it closes. The method then returns. Nested bags continue to the handling
            // below.
            if (valueBag != null && valueBag.Parent == this._EffectPropertyBag.TheBag && propertyName == "IsExpanded")
            {
                if (GroupExpanded != null)
                {
                    if (valueBag.IsExpanded)
                        GroupExpanded(sender.Name);
                    else
                        GroupExpanded(null);
                }
                return;
            }

            object theObj, theParam;
            var _ExtendedBag = sender as ExtendedParameterValueProperty;
            // Extended parameter properties carry keyframe commands. The method returns after this
            // switch, so any other property name coming from them is ignored.
            if (_ExtendedBag != null)
            {
                ExtendedParameterValueProperty _bagProperty = (ExtendedParameterValueProperty)sender;
                switch(propertyName)
                {
                    case "KeyframesEnabled":
                        {
                            //if enable keyframes, unselect all keyframes first
                            UnSelectAllKeyframe();
                            // A sub-keyframe action array takes precedence. Otherwise keyframing
                            // is switched on or off for the bag's lock IDs of this property, at
                            // the current position.
                            this._EffectPropertyBag.GetSubKeyframeEnabledAction(_bagProperty, out theObj);
                            if (theObj is OperatorInterpolationAction[])
                            {
                                OnEffectParametersChanged(theObj as OperatorInterpolationAction[], !sender.Changing);
                            }
                            else
                            {
                                ValuePropertyBase valueProp = _bagProperty.ValueProperty;                                
                                OperatorParameterAction action = _bagProperty.KeyframesEnabled ? OperatorParameterAction.EnableKeyframes : OperatorParameterAction.DisableKeyframes;
                                int[] parameterIDs =this._EffectPropertyBag.GetLocksIDS(_bagProperty);
                                this.OnEffectParametersChanged2(action, this.CurrentPos, parameterIDs);
                            }
                        }                        
                        break;
                    // A position change reported by a parameter moves the shared bag position,
                    // which raises the Position notification only if the time actually differs.
                    case "Position":
                        this.CurrentPos = _bagProperty.Position;
                        break;
                    case "ToggleKeyframe":
                        {
                            // The toggle action is computed before the selection is cleared. The
                            // sender is then marked so the host can reselect its changed keyframe.
                            this._EffectPropertyBag.GetToggleKeyframeAction(_bagProperty, out theObj, out theParam, true);

                            UnSelectAllKeyframe();
                            SetNeedSelectChangedKeyframe(sender);

                            if (theObj is OperatorInterpolationAction[])
                            {
                                OnEffectParametersChanged(theObj as OperatorInterpolationAction[], !sender.Changing);
                            }
                        }
                        break;
                    case "DeleteKeyframe":
                        {
                            // Delete, paste, move and the other manipulator commands create a new
                            // Base-page manipulator for each call, and raise actions only when it
                            // hands back an action array.
                            _EffectPropertyBag.CreateMunipulator(PageType.Base).Delete(_bagProperty,out theObj);
                            UnSelectAllKeyframe();
                            if (theObj is OperatorInterpolationAction[])
                            {
                                OnEffectParametersChanged(theObj as OperatorInterpolationAction[], !sender.Changing);
                            }
                        }
                        break;

                    case "CopyKeyframe":
                        {
                            _EffectPropertyBag.CreateMunipulator(PageType.Base).Copy(_bagProperty);
                        }
                        break;
                    case "PasteKeyframe":
                    case "PasteBlankKeyframe":
                        {
                            UnSelectAllKeyframe();
                            // PasteBlankKeyframe reuses the paste path with the blank flag set.
                            _EffectPropertyBag.CreateMunipulator(PageType.Base).Paste(_bagProperty, out theObj, (propertyName == "PasteBlankKeyframe")? true : false);
                             if (theObj is OperatorInterpolationAction[])
                            {
                                OnEffectParametersChanged(theObj as OperatorInterpolationAction[], !sender.Changing);
                            }
                        }
                        break;
                    case "CanPasteKeyframe":
                        {
                            // This query, and CanDeleteKeyframe below, write their answer back to
                            // the property instead of raising actions.
                            _bagProperty.CanPasteKeyframe=_EffectPropertyBag.CreateMunipulator(PageType.Base).CanPaste(_bagProperty);
                        }
                        break;
                    case "CanDeleteKeyframe":
                        {
                            _bagProperty.CanDeleteKeyframe=_EffectPropertyBag.CreateMunipulator(PageType.Base).CanDelete(_bagProperty);
                        }
                        break;
                    case "GroupSelectedKeyframes":
                        {
                            _EffectPropertyBag.CreateMunipulator(PageType.Base).Group(_bagProperty, out theObj);
                            var tmpActions = theObj as OperatorInterpolationAction[];
                            // Group and ungroup also skip empty action arrays, unlike the other
                            // keyframe commands.
                            if (tmpActions != null && tmpActions.Length > 0)
                            {
                                OnEffectParametersChanged(tmpActions, !sender.Changing);
                            }
                        }
                        break;
                    case "UnGroupSelectedKeyframes":
                        {
                            _EffectPropertyBag.CreateMunipulator(PageType.Base).UnGroup(_bagProperty, out theObj);
                            var tmpActions = theObj as OperatorInterpolationAction[];
                            if (tmpActions != null && tmpActions.Length > 0)
                            {
                                OnEffectParametersChanged(tmpActions, !sender.Changing);
                            }
                        }
                        break;
                    case "StartDragKeyframe":
                        {
                            // The current selection is kept if the keyframe at the current
                            // position is already selected; otherwise it is cleared before the
                            // drag begins.
                            if (_bagProperty.IsCurpositionKeyframeSelected() == false)
                            {
                                UnSelectAllKeyframe();
                            }
                        }
                        break;
                    case "DragKeyframeDelta":
                        {
                            // IgnoreSetValue stays true from the first drag delta until
                            // EndDragKeyframe clears it, and the move is computed only once, at
                            // the end.
                            _EffectPropertyBag.IgnoreSetValue = true;
                        }
                        break;
                    case "EndDragKeyframe":
                        {
                            _EffectPropertyBag.IgnoreSetValue = false;
                            _EffectPropertyBag.CreateMunipulator(PageType.Base).Move(_bagProperty,out theObj);
                            
                            if (theObj is OperatorInterpolationAction[])
                            {
                                OnEffectParametersChanged(theObj as OperatorInterpolationAction[], !sender.Changing);
                            }
                        }
                        break;
                    case "IsPasteStage":
                        {
                            // Only leaving the paste stage produces actions, and those are always
                            // sent as committed, whatever the sender's Changing state.
                            if (_bagProperty.IsPasteStage == false)
                            {
                                this._EffectPropertyBag.GetModifyKeyframeIsPasteStageAction(_bagProperty, out theObj
                                    ,false);
                                if (theObj is OperatorInterpolationAction[])
                                {
                                    OnEffectParametersChanged(theObj as OperatorInterpolationAction[], true);
                                }                                
                            }
                        }
                        break;
                }
                return;
            }

            switch (propertyName)
            {
                case "IsActive":
                    {
                        // Visibility changes produce a single parameter action. If the bag returns
                        // anything other than an OperatorParameterAction, nothing is raised.
                        this._EffectPropertyBag.GetActionsForVisibleProperty(sender, out theObj, out theParam);
                        if (theObj is OperatorParameterAction)
                        {
                            OperatorParameterAction action = (OperatorParameterAction)theObj;
                           
                            this.OnEffectParametersChanged2(action, this.CurrentPos, theParam as int[]);
                        }
                    }
                    break;
                case "IsPathEnabled":
                    {
                        this._EffectPropertyBag.GetActionsForPathEnabled(sender, out theObj);
                        OperatorInterpolationAction[] actions = theObj as OperatorInterpolationAction[];
                        if (actions != null)
                        {
                            this.OnEffectParametersChanged(actions, !sender.Changing);
                        }

                        // The graph view reload is requested whether or not any path actions were
                        // produced.
                        if (EffectModelEvent != null)
                        {
                            EffectModelEvent(this, EffectModelEventEnum.ReloadGraphView, new EffectModelEventArgsBase()
                            {
                                ValueProperty = sender                            
                            });
                        }
                    }
                    break;
                case "ColorSelectArea":
                case "CompleteColorSelectArea":
                case "ColorSelectAreaRevertIsActiveChange":
                    // Each family of names goes to its own event with the name unchanged, so
                    // start, complete and revert steps share one handler.
                    this.OnEffectColorSelectArea(propertyName, sender as ValuePropertyBinary);
                    break;
                case "ColorSelectStraw":
                case "CompleteColorSelectStraw":
                    this.OnMaskColorSelectStraw(propertyName, sender as ValuePropertyColor);
                    break;
                case "ColorBasicWhiteBalance":
                case "CompleteColorBasicWhiteBalance":
                case "ColorColorBasicWhiteBalanceRevertIsActiveChange":
                    this.OnEffectColorBasicWhiteBalance(propertyName, sender as WhiteBalanceSelectorValueProperty);
                    break;
                case "HSLAdjust":
                case "CompleteHSLAdjust":
                    this.OnColorHSLAdjust(propertyName, sender as ValuePropertyBinary);
                    break;
                case "AddAnotherColor":
                case "DeleteSelectiveColor":
                    this.OnEffectSelectiveColor(propertyName, sender);
                    break;
                case "DeleteSubProp":
                    this.TryDeleteSubProp(sender);
                    break;
                case "DisplayEffect":
                    this.TryDisplaySubPropEffect(sender);
                    break;
                default:
                    {
                        // Hint and HintCaption changes never produce actions. All other names fall
                        // through to the generic modified-property path.
                        if (propertyName != "Hint" && propertyName != "HintCaption")
                        {
                            if (propertyName == "Value")
                            {
                                //if value changed, unselect all keyframes first
                                UnSelectAllKeyframe();
                                SetNeedSelectChangedKeyframe(sender);
                            }

                            // For the pitch-scaling operator the two parameters are kept in step:
                            // scale percent = 100 × 2^(pitch/12), and pitch = 12 ×
                            // log2(scale/100). For example, pitch 12 gives scale 200, and scale 50
                            // gives pitch −12.
                            if (_EffectPropertyBag.IEP.ID == OperatorIDs.PitchScalingOperatorID)
                            {
                                ValuePropertyDouble pitchProp = _EffectPropertyBag.BagProp[OperatorIDs.PitchScalingParameterID_Pitch] as ValuePropertyDouble;
                                ValuePropertyDouble scaleProp = _EffectPropertyBag.BagProp[OperatorIDs.PitchScalingParameterID_Scale] as ValuePropertyDouble;

                                if (sender.ID == pitchProp.ID)
                                {
                                    double pitchProp_value = pitchProp.Value;
                                    double scaleProp_value = Math.Pow(2.0, (pitchProp_value / 12.0));
                                    scaleProp.Value = scaleProp_value * 100.0;
                                }
                                else if (sender.ID == scaleProp.ID)
                                {
                                    double scaleProp_value = scaleProp.Value / 100.0;
                                    double pitchProp_value = Math.Log(scaleProp_value, 2.0) * 12.0;
                                    pitchProp.Value = pitchProp_value;
                                }
                            }


                            // Actions are computed after the sync step, for the property that was
                            // actually edited. An array goes out as an interpolation change, and a
                            // single action goes out as a parameter change at the current
                            // position.
                            this._EffectPropertyBag.GetActionsForModifiedProperty(sender, out theObj, out theParam);                               
                            if (theObj is OperatorInterpolationAction[])
                            {
                                this.OnEffectParametersChanged(theObj as OperatorInterpolationAction[], !sender.Changing);
                            }
                            else if (theObj is OperatorParameterAction)
                            {
                                this.OnEffectParametersChanged2((OperatorParameterAction)theObj, this.CurrentPos, theParam as int[]);
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Adds or removes keyframes across the whole bag at once. The result is always sent as
        /// committed.
        /// </summary>
        protected void ToggleKeyframe(bool isAdd)
        {
            object theObj;
            this._EffectPropertyBag.GetAllToggleKeyframeAction(this.TheBag, out theObj,isAdd);
            UnSelectAllKeyframe();
            if (theObj is OperatorInterpolationAction[])
            {
                OnEffectParametersChanged(theObj as OperatorInterpolationAction[], true);
            }
        }

        protected virtual void TryDisplaySubPropEffect(ValuePropertyBase sender)
        {
            // Only groups can show a sub-property effect; other senders are ignored.
            ValuePropertyBag bag = sender as ValuePropertyBag;
            if (bag == null)
                return;

            object theObj;
            this._EffectPropertyBag.GetActionsForDisplaySubPropEffect(sender,
                bag.DisplayEffect, out theObj);
            if (theObj is OperatorInterpolationAction[])
            {
                this.OnEffectParametersChanged(theObj as OperatorInterpolationAction[], !sender.Changing);
            }
        }


        protected virtual void TryDeleteSubProp(ValuePropertyBase sender)
        {
            object theObj;
            int deleteIndex;
            // Only the returned actions are raised here; the removal reaches the host through
            // EffectParametersChanged like any other edit.
            this._EffectPropertyBag.GetActionsForDeleteSubProp(sender, out theObj, out deleteIndex);
            if (theObj is OperatorInterpolationAction[])
            {
                this.OnEffectParametersChanged(theObj as OperatorInterpolationAction[], !sender.Changing);
            }
        }

        protected virtual void TryDeletePanelSourcePanel(int deleteIndex)
        {
        }

        #region "allow expanding of effect editor groups between save sets , cuts and changes"
        /// <summary>
        /// gets the expanded states of the groups contained in the OperatorPropertyBag
        /// </summary>
        /// <returns></returns>
        public IList<bool> GetExpandedStates()
        {
            // States are collected in pre-order, root first. For a root holding groups G1 (with
            // child G1a) and G2, the list is [root, G1, G1a, G2].
            if (this._EffectPropertyBag.TheBag == null)
                return null;

            Collection<bool> _states = new Collection<bool>();
            this.GetExpandedStatesImpl(this._EffectPropertyBag.TheBag, ref _states);

            return _states;
        }

        private void GetExpandedStatesImpl(ValuePropertyBag bag, ref Collection<bool> _states)
        {
            if (bag == null)
                return;

            _states.Add(bag.IsExpanded);

            foreach (ValuePropertyBase item in bag.ValuePropertyList)
            {
                if (item is ValuePropertyBag)
                {
                    this.GetExpandedStatesImpl(item as ValuePropertyBag, ref _states);
                }
            }
        }

        public void SetExpandedStates(IList<bool> _states)
        {
            // Replays a list from GetExpandedStates in the same pre-order. A shorter list leaves
            // the remaining groups unchanged and extra entries are ignored, so states line up only
            // when the tree shape matches.
            if (this._EffectPropertyBag.TheBag == null || _states == null)
                return;

            int idx = 0;
            this.SetExpandedStatesImpl(this._EffectPropertyBag.TheBag, _states, ref idx);
        }

        private void SetExpandedStatesImpl(ValuePropertyBag bag, IList<bool> _states, ref int idx)
        {
            // idx is shared by ref, so each visited group consumes exactly one entry in visit
            // order, across all levels of recursion.
            if (idx >= _states.Count)
                return;

            bag.IsExpanded = _states[idx];
            idx++;

            foreach (ValuePropertyBase item in bag.ValuePropertyList)
            {
                if (item is ValuePropertyBag)
                {
                    this.SetExpandedStatesImpl(item as ValuePropertyBag, _states, ref idx);
                }
            }
        }
        #endregion

        public bool IsEditSplitScreenProject
        {
            set
            {
                // Write-only. True switches the bag to relative parameter point times; false
                // leaves the current setting as it is.
                if (value == true)
                {
                    this._EffectPropertyBag.ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE;
                }
            }
        }

        public void SetParameterPointTimeType(ParameterPointTimeTypes v)
        {
            if (this._EffectPropertyBag != null)
            {
                this._EffectPropertyBag.ParameterPointTimeType = v;
            }
        }
                
        private void OnSubPropSelectIndexChanged(object sender, EventArgs e)
        {
            // Surfaces the bag event as a property-change notification named
            // SubPropSelectIndexChanged, which is not an actual property of this model.
            OnPropertyChanged("SubPropSelectIndexChanged");
        }
        
        public int GetSubPropSelectIndex(int parameterId)
        {
            return this._EffectPropertyBag.GetSubPropSelectIndex(parameterId);
        }
    }
}
