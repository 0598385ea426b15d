/*
 * Turns an operator's parameters and its editor description into a nested CC.ValuePropertyBag for
 * an editor UI, and routes edits made in that bag back out as events. An Init overload resolves
 * the operator property and its description, and then DoInit rebuilds the bag.
 * OperatorPropertyBagHelper builds the groups and controls, tool triggers are built locally, and
 * trigger buttons are appended for the custom editor, automatic, stabilize and morphing-transition
 * features. During the build, lookup tables are filled that link bag property IDs to parameter IDs
 * and parameter IDs to the bags showing them; tool activation and the ID queries read these tables
 * later. The bag's change and operator events return through OnBagChanged and DoOperator, which
 * handle the trigger buttons or forward everything else to subscribers. Position and condition
 * environment set here are pushed down to the nested bags held in _subProps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CC = Braveren.AppFramework;
using PS = Braveren.TaltaNia;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.Util
{
    public partial class OperatorPropertyBag : IOperatorPropertyData
    {
        /// <summary>
        /// Operator manager fetched in the constructor; the Init overloads use it to refresh the
        /// operator property and to look up editor descriptions.
        /// </summary>
        protected PS.IOperatorManager _opMan;

        /// <summary>
        /// Bound operator property; null means nothing is bound, and the ID-based Init also clears
        /// it when no editor description is found.
        /// </summary>
        private PS.IOperatorProperty _iEP = null;

        /// <summary>
        /// Editor description the bag is built from; Elements and Presets return null while it is
        /// null.
        /// </summary>
        private PS.IOperatorEditorDescription _iEED = null;

        /// <summary>
        /// Copied from the Init argument by DoInit and handed to the helper when controls are
        /// created.
        /// </summary>
        private bool _EnableKeyframing = false;

        private bool _IsExpanded = false;

        /// <summary>
        /// The initializer value is replaced by MTime.Zero in the constructor, so a new instance
        /// reports zero rather than Unassigned.
        /// </summary>
        private PS.MTime pos = PS.MTime.Unassigned;

        protected PS.ParameterPointTimeTypes _parameterPointTimeType = PS.ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE;

        public OperatorPropertyBag()
        {
            this._iEP = null;
            this._iEED = null;
            // Every instance takes the manager here, because both Init paths call it before
            // anything is built.
            this._opMan = CC.PublicInterface.Get<PS.IOperatorManager>();
            this.pos = PS.MTime.Zero;
            this._parameterPointTimeType = PS.ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE;
        }

        public PS.IConditionEnvironment Environment
        {
            get
            {
                return this._environment;
            }
            // The value is stored and then assigned through each nested bag's own setter, so the
            // whole sub-prop tree ends up sharing one environment.
            set
            {
                this._environment = value;
                foreach (List<OperatorPropertyBag> obs in this._subProps.Values)
                {
                    foreach (OperatorPropertyBag operatorPropertyBag in obs)
                    {
                        operatorPropertyBag.Environment = value;
                    }
                }
            }
        }

        private PS.IConditionEnvironment _environment = null;

        /// <summary>
        /// Nested OperatorPropertyBag instances grouped in lists under an integer key; position,
        /// environment and sub-prop selection lookups walk every list recursively.
        /// </summary>
        private Dictionary<int, List<OperatorPropertyBag>> _subProps = new Dictionary<int, List<OperatorPropertyBag>>();

        /// <summary>
        /// Usage names read by ExcludeGroup together with _GroupUsageAction; only the Init overload
        /// that takes a usage list sets them here.
        /// </summary>
        private List<string> _GroupUsageList = null;

        private OperatorPropertyBag.GroupUsageActions _GroupUsageAction = OperatorPropertyBag.GroupUsageActions.None;

        /// <summary>
        /// When true, OnBagChanged stops forwarding ordinary changes to BagChanged; the trigger
        /// buttons are still handled.
        /// </summary>
        private bool _bSuppressNotify;

        /// <summary>
        /// Root bag, replaced by every DoInit and set to null when Init unbinds.
        /// </summary>
        private CC.ValuePropertyBag _bag;

        /// <summary>
        /// Flat list of created properties; SetBoolPropertyValue assumes index i here matches
        /// top-level element i of the description.
        /// </summary>
        private List<CC.ValuePropertyBase> _BagProps;

        /// <summary>
        /// A group is excluded only when a filter is active, meaning the action is not None and the
        /// list is non-empty. With Include, groups whose usage is not in the list are excluded;
        /// with Exclude, listed groups are excluded. Example: Include with ["basic"] excludes a
        /// group of usage "advanced", while a null or empty list excludes nothing.
        /// </summary>
        private bool ExcludeGroup(PS.IOperatorEditorGroupDescription group)
        {
            return this.GroupUsageAction != OperatorPropertyBag.GroupUsageActions.None && this.GroupUsageList != null && this.GroupUsageList.Count != 0 && ((this.GroupUsageAction == OperatorPropertyBag.GroupUsageActions.Include && !this.GroupUsageList.Contains(group.usage)) || (this.GroupUsageAction == OperatorPropertyBag.GroupUsageActions.Exclude && this.GroupUsageList.Contains(group.usage)));
        }

        public PS.MTime CurrentPos
        {
            get
            {
                return this.pos;
            }
            // Equal values are skipped. Negative values are clamped to zero only after that check,
            // so setting -1 twice reruns the refresh each time, because -1 differs from the stored
            // zero.
            set
            {
                if (this.pos != value)
                {
                    this.pos = value;
                    if (this.pos < (PS.MTime)0.0)
                    {
                        this.pos = PS.MTime.Zero;
                    }
                    // Nested bags receive only the new position; SetValues refreshes just this
                    // bag.
                    this.SetSubPosition(this.pos);
                    this.SetValues();
                }
            }
        }

        /// <summary>
        /// Writes pos directly on each nested bag, recursively, which bypasses their CurrentPos
        /// setters, so children neither clamp the value nor refresh their values.
        /// </summary>
        private void SetSubPosition(PS.MTime p)
        {
            this.pos = p;
            foreach (KeyValuePair<int, List<OperatorPropertyBag>> keyValuePair in this._subProps)
            {
                foreach (OperatorPropertyBag operatorPropertyBag in keyValuePair.Value)
                {
                    operatorPropertyBag.SetSubPosition(p);
                }
            }
        }

        public IList<PS.IOperatorEditorElement> Elements
        {
            get
            {
                if (this._iEED != null)
                {
                    return this._iEED.Elements;
                }
                return null;
            }
        }

        public PS.IOperatorProperty IEP
        {
            get
            {
                return this._iEP;
            }
            // Only replaces the reference: unlike Init or UpdateValues, the bag is neither rebuilt
            // nor refreshed.
            set
            {
                if (this._iEP != value)
                {
                    this._iEP = value;
                }
            }
        }

        public IList<PS.IOperatorPreset> Presets
        {
            get
            {
                if (this._iEED == null)
                {
                    return null;
                }
                return this._iEED.Presets;
            }
        }

        /// <summary>
        /// When true, the ID-based Init keeps _controlCount so control numbering continues across
        /// nested builds, and OnBagChanged leaves SubPropSelectIndex changes unhandled.
        /// </summary>
        public bool IsSubProp { get; set; }

        public PS.ParameterPointTimeTypes ParameterPointTimeType
        {
            get
            {
                return this._parameterPointTimeType;
            }
            set
            {
                this._parameterPointTimeType = value;
            }
        }

        /// <summary>
        /// Reads the parameter at Position and writes it into BagItem, which must be a
        /// ValuePropertyDouble; otherwise the as-cast yields null and the assignment throws. It
        /// returns false for an unknown ParamID or a parameter type other than Double or Integer.
        /// </summary>
        public static bool SetNumericProperty(PS.IOperatorProperty iEP, int ParamID, PS.MTime Position, CC.ValuePropertyBase BagItem)
        {
            PS.IParameter parameter = iEP.GetParameter(ParamID);
            if (parameter == null)
            {
                return false;
            }
            if (parameter.ValueType == PS.ParameterType.Double)
            {
                ((CC.ValueProperty<double>)(BagItem as CC.ValuePropertyDouble)).Value = OperatorPropertyBag.IParamererToDouble(parameter, Position);
                return true;
            }
            if (parameter.ValueType != PS.ParameterType.Integer)
            {
                return false;
            }
            ((CC.ValueProperty<double>)(BagItem as CC.ValuePropertyDouble)).Value = (double)((int)OperatorPropertyBag.IParamererToDouble(parameter, Position));
            return true;
        }

        /// <summary>
        /// Passed to the helper during DoInit, so subscribers must attach before Init to see the
        /// properties being created.
        /// </summary>
        public event PropertyCreatedHandler DefaultPropertyCreated;

        public event PropertyQueriedHander PropertyQueried;

        public event PropertySettedHandler PropertySetted;

        /// <summary>
        /// Null before the first successful Init and after Init unbinds.
        /// </summary>
        public CC.ValuePropertyBag TheBag
        {
            get
            {
                return this._bag;
            }
        }

        /// <summary>
        /// Handlers are first removed from the old bag, so a previous bag stops calling back once
        /// it is replaced. A null iEP unbinds and reports success. EditorDescriptionID 0 selects
        /// the operator's default description, and a description that cannot be found unbinds and
        /// returns false.
        /// </summary>
        public bool Init(PS.IOperatorProperty iEP, int EditorDescriptionID, bool ExtendedParameters, bool EnableKeyframing)
        {
            if (this._bag != null)
            {
                this._bag.DoOperatorEvent -= this.DoOperator;
                this._bag.ChangeEvent -= this.OnBagChanged;
            }

            this._iEP = iEP;
            if (this._iEP == null)
            {
                this._bag = null;
                this._iEED = null;
                return true;
            }
            // The property is refreshed from the manager before the bag is built, so values come
            // from the manager's current copy.
            this._iEP = this._opMan.GetUpdatedOperatorProperties(this._iEP);
            if (EditorDescriptionID == 0)
            {
                this._iEED = this._opMan.GetEditorDescription(iEP.ID);
            }
            else
            {
                this._iEED = this._opMan.GetEditorDescription(iEP.ID, EditorDescriptionID);
            }
            if (this._iEED == null)
            {
                this._bag = null;
                this._iEP = null;
                return false;
            }
            // Top-level bags restart control numbering at each ID-based Init; sub-props continue
            // from the count they already hold.
            if (!this.IsSubProp)
            {
                this._controlCount = 0;
            }

            return this.DoInit(ExtendedParameters, EnableKeyframing);
        }

        /// <summary>
        /// Uses the given description directly. A null property or description unbinds and still
        /// returns true. _controlCount is not reset here, so numbering continues from earlier
        /// builds.
        /// </summary>
        public bool Init(PS.IOperatorProperty iEP, PS.IOperatorEditorDescription iEED, bool ExtendedParameters, bool EnableKeyframing)
        {
            if (this._bag != null)
            {
                this._bag.DoOperatorEvent -= this.DoOperator;
                this._bag.ChangeEvent -= this.OnBagChanged;
            }
            this._iEP = iEP;
            this._iEED = iEED;
            if (this._iEP == null || this._iEED == null)
            {
                this._bag = null;
                this._iEP = null;
                this._iEED = null;
                return true;
            }
            this._iEP = this._opMan.GetUpdatedOperatorProperties(this._iEP);
            return this.DoInit(ExtendedParameters, EnableKeyframing);
        }

        public bool Init(PS.IOperatorProperty iEP, PS.IOperatorEditorDescription iEED, bool ExtendedParameters, bool EnableKeyframing, List<string> UsageList, OperatorPropertyBag.GroupUsageActions UsageAction)
        {
            // The filter is stored before delegating, so ExcludeGroup sees it while the bag is
            // built.
            this.GroupUsageList = UsageList;
            this.GroupUsageAction = UsageAction;
            return this.Init(iEP, iEED, ExtendedParameters, EnableKeyframing);
        }

        /// <summary>
        /// Searches the parameter IDs stored as values in _Bag2FX, which stays null until the first
        /// DoInit.
        /// </summary>
        public bool IsIDExist(int id)
        {
            return this._Bag2FX.ContainsValue(id);
        }

        /// <summary>
        /// Returns a copy of the parameter IDs mapped to the property, or an empty array when the
        /// property has no mapping.
        /// </summary>
        public int[] GetPropertyIDs(CC.ValuePropertyBase property)
        {
            if (!this._Bag2FX.ContainsKey(property.ID))
            {
                return new int[0];
            }
            List<int> list = new List<int>();
            foreach (int item in this._Bag2FX[property.ID])
            {
                list.Add(item);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Bag property ID to parameter IDs; one property can map to several parameters.
        /// </summary>
        private MultiMap<string, int> _Bag2FX = null;

        /// <summary>
        /// Group description to the bag built for it; UpdateGroupRatios looks groups up here.
        /// </summary>
        private Dictionary<PS.IOperatorEditorGroupDescription, CC.ValuePropertyBag> _SubBags = new Dictionary<PS.IOperatorEditorGroupDescription, CC.ValuePropertyBag>();

        /// <summary>
        /// Parameter ID to every bag that shows it; tool activation expands and collapses these
        /// bags.
        /// </summary>
        private MultiMap<int, CC.ValuePropertyBag> _FX2Bag = null;

        private Dictionary<string, int> _Bag2SubFX = new Dictionary<string, int>();

        private OperatorPropertyBag _parentProp = null;

        /// <summary>
        /// Parameter ID to the last sub-prop selection index recorded by
        /// DealSubPropSelectIndexChanged.
        /// </summary>
        private Dictionary<int, int> _SubBagSelectIndex = new Dictionary<int, int>();

        /// <summary>
        /// Unless the debug user-level check passes, no tools are built and the method reports
        /// success. Otherwise each tool trigger goes into a new bag that is always expanded and
        /// cannot collapse. That bag is attached to parentbag only if every tool succeeds.
        /// </summary>
        private bool DoInitTools(PS.IOperatorEditorToolsDescription Tools, CC.ValuePropertyBag parentbag, ref int iControlIdx, bool ExtendedParameters)
        {
            if (!CC.ResDebug.Is_wPrintf_User_Level_Active(168U, 0))
            {
                return true;
            }
            CC.ValuePropertyBag valuePropertyBag = new CC.ValuePropertyBag(Tools.name);
            valuePropertyBag.IsExpanded = true;
            valuePropertyBag.CanCollapse = false;
            IList<PS.IOperatorEditorElement> elements = Tools.Elements;

            foreach (PS.IOperatorEditorElement iOperatorEditorElement in elements)
            {
                bool toolInitialized = true;
                if (iOperatorEditorElement is PS.IOperatorEditorToolDescription)
                {
                    // The tools bag receives the trigger, while parentbag is recorded as the group
                    // whose expansion changes end the tool's activation.
                    toolInitialized = this.DoInitTool(iOperatorEditorElement as PS.IOperatorEditorToolDescription, valuePropertyBag, parentbag, ref iControlIdx, ExtendedParameters);
                }
                if (!toolInitialized)
                {
                    return false;
                }
            }
            valuePropertyBag.CreateLocks();
            parentbag.AddProperty(valuePropertyBag);
            return true;
        }

        private List<ToolPropertyTrigger> _BagTools = new List<ToolPropertyTrigger>();

        private Dictionary<ToolPropertyTrigger, CC.ValuePropertyBag> _Tool2Bag = new Dictionary<ToolPropertyTrigger, CC.ValuePropertyBag>();

        private CC.ValuePropertyBase _activeToolGroup;

        private ToolPropertyTrigger _activeTool;

        private bool _ignoreSetValues;

        /// <summary>
        /// The counter is advanced even for tools without parameters, so later controls keep their
        /// numbering. Tools without parameter IDs get no trigger. An empty description falls back
        /// to the control-description attribute. Example: with _controlCount 10 and iControlIdx 2
        /// on entry, the id is "ctrl_13".
        /// </summary>
        private bool DoInitTool(PS.IOperatorEditorToolDescription tool, CC.ValuePropertyBag parentbag, CC.ValuePropertyBag masterParentGroup, ref int iControlIdx, bool ExtendedParameters)
        {
            bool result;
            iControlIdx++;
            string controlId = "ctrl_" + (iControlIdx + this._controlCount).ToString();
            if (tool.ParameterIDs.Count == 0)
            {
                result = true;
            }
            else
            {
                List<int> paramIDs = new List<int>(tool.ParameterIDs);
                string text = tool.description;
                if (string.IsNullOrEmpty(text))
                {
                    text = tool.GetAttribute(PS.OperatorXMLTags.UIDesc_Editor_Control_Description);
                }
                ToolPropertyTrigger toolPropertyTrigger = new ToolPropertyTrigger(tool, text, new CC.ValuePropertyBase.ChangeEventHandler(this.OnActivateTool));
                if (toolPropertyTrigger != null)
                {
                    toolPropertyTrigger.NameVisible = false;
                    this._BagTools.Add(toolPropertyTrigger);
                    this._Tool2Bag[toolPropertyTrigger] = masterParentGroup;
                    parentbag.AddProperty(toolPropertyTrigger);
                }
                result = true;
            }
            return result;
        }

        /// <summary>
        /// No-op for a null or inactive tool. Bags are collapsed only when activation had to expand
        /// at least one of them (the Collapse flag). Listeners are then told through
        /// QueryActivateTool with false.
        /// </summary>
        private void DeactivateTool(ToolPropertyTrigger tool)
        {
            if (tool == null || !tool.Active)
            {
                return;
            }
            if (tool.Collapse)
            {
                PS.IOperatorEditorToolDescription toolDescription = tool.Tool;
                foreach (int parameterPropertyID in toolDescription.ParameterIDs)
                {
                    foreach (CC.ValuePropertyBag valuePropertyBag in this._FX2Bag[parameterPropertyID])
                    {
                        if (valuePropertyBag.IsExpanded)
                        {
                            valuePropertyBag.IsExpanded = false;
                        }
                    }
                }
            }
            tool.Active = false;
            this._activeTool = null;
            this._activeToolGroup = null;
            if (this.QueryActivateTool != null)
            {
                this.QueryActivateTool.Invoke(tool, new CC.GenericEventArgs<bool>(false));
            }
        }

        /// <summary>
        /// Opens every bag that shows any of the tool's parameters and records in Collapse whether
        /// any was closed. Example: if bag A is open and bag B is closed, activation opens B and
        /// sets Collapse, and deactivation later closes both A and B.
        /// </summary>
        private void ActivateTool(ToolPropertyTrigger tool)
        {
            if (tool == null || tool.Active)
            {
                return;
            }
            bool collapse = false;
            PS.IOperatorEditorToolDescription toolDescription = tool.Tool;
            foreach (int parameterPropertyID in toolDescription.ParameterIDs)
            {
                foreach (CC.ValuePropertyBag valuePropertyBag in this._FX2Bag[parameterPropertyID])
                {
                    if (!valuePropertyBag.IsExpanded)
                    {
                        valuePropertyBag.IsExpanded = true;
                        collapse = true;
                    }
                }
            }
            tool.Collapse = collapse;
            tool.Active = true;
            this._activeTool = tool;
            // Remembering the group lets OnBagChanged end the activation when that group's
            // expansion changes.
            this._activeToolGroup = this._Tool2Bag[tool];
            if (this.QueryActivateTool != null)
            {
                this.QueryActivateTool.Invoke(tool, new CC.GenericEventArgs<bool>(true));
            }
        }

        /// <summary>
        /// Only "Trigger" changes matter. Every tool is deactivated, including the one clicked, and
        /// the clicked tool is then activated only if it had been inactive. Clicking an active tool
        /// therefore switches it off, and at most one tool stays active.
        /// </summary>
        private void OnActivateTool(CC.ValuePropertyBase sender, string propertyname)
        {
            ToolPropertyTrigger toolPropertyTrigger = sender as ToolPropertyTrigger;
            if (propertyname == "Trigger")
            {
                // Must be read before the loop, because DeactivateTool clears Active on the
                // clicked tool too.
                bool wasInactive = !toolPropertyTrigger.Active;
                foreach (ToolPropertyTrigger tool in this._BagTools)
                {
                    this.DeactivateTool(tool);
                }
                if (wasInactive)
                {
                    this.ActivateTool(toolPropertyTrigger);
                }
            }
        }

        /// <summary>
        /// Recurses depth-first so nested groups update before their parent's bag. Excluded groups
        /// are skipped together with everything below them, and groups without a built bag add
        /// nothing.
        /// </summary>
        private void UpdateGroupRatios(PS.IOperatorEditorGroupDescription group)
        {
            if (this.ExcludeGroup(group))
            {
                return;
            }
            IList<PS.IOperatorEditorElement> elements = group.Elements;
            foreach (PS.IOperatorEditorElement element in elements)
            {
                if (element is PS.IOperatorEditorGroupDescription)
                {
                    this.UpdateGroupRatios(element as PS.IOperatorEditorGroupDescription);
                }
            }
            if (this._SubBags.ContainsKey(group))
            {
                CC.ValuePropertyBag valuePropertyBag = this._SubBags[group];
                valuePropertyBag.UpdateRatios();
            }
        }

        /// <summary>
        /// Does nothing while unbound or when the description is empty; only top-level group
        /// elements start the recursion.
        /// </summary>
        public void UpdateRatios()
        {
            if (this._iEP == null || this._iEED == null || this._iEED.IsEmpty)
            {
                return;
            }
            IList<PS.IOperatorEditorElement> elements = this._iEED.Elements;
            foreach (PS.IOperatorEditorElement element in elements)
            {
                if (element is PS.IOperatorEditorGroupDescription)
                {
                    this.UpdateGroupRatios(element as PS.IOperatorEditorGroupDescription);
                }
            }
        }

        /// <summary>
        /// Running offset for generated control ids. DoInit adds the number of controls it
        /// numbered, and the ID-based Init resets it for top-level bags.
        /// </summary>
        private int _controlCount;

        /// <summary>
        /// Trigger buttons created by DoInit; OnBagChanged compares senders against these
        /// references to recognise them.
        /// </summary>
        private CC.ValuePropertyTrigger _customEditProp;

        private CC.ValuePropertyTrigger _customAutomaticProp;

        private CC.ValuePropertyTrigger _customStabilizeProp;

        private CC.ValuePropertyTrigger _morphingtransitionProp;

        /// <summary>
        /// Replaces the bag and every lookup table, so no mapping from an earlier build survives.
        /// The bag can hide the effect only when the operator has the display-effect parameter.
        /// </summary>
        private bool DoInit(bool ExtendedParameters, bool EnableKeyframing)
        {
            this._EnableKeyframing = EnableKeyframing;
            this._IsExpanded = ExtendedParameters;
            this._bag = new CC.ValuePropertyBag(this._iEED.name);
            this._BagProps = new List<CC.ValuePropertyBase>();
            this._SubBags = new Dictionary<PS.IOperatorEditorGroupDescription, CC.ValuePropertyBag>();
            this._Bag2FX = new MultiMap<string, int>();
            this._BagTools = new List<ToolPropertyTrigger>();
            this._FX2Bag = new MultiMap<int, CC.ValuePropertyBag>();
            this._Tool2Bag = new Dictionary<ToolPropertyTrigger, CC.ValuePropertyBag>();
            if (this._iEP.GetParameter(PS.OperatorIDs.MaskGraphCommonID_IsDisplayEffect) != null)
            {
                this._bag.CanUnDisplayEffect = true;
            }
            int iControlIdx = 0;
            IList<PS.IOperatorEditorElement> elements = this._iEED.Elements;
            if (elements != null)
            {
                // Elements are handled in description order with one shared counter; element types
                // other than groups, controls and tools are ignored.
                foreach (PS.IOperatorEditorElement element in elements)
                {
                    if (element is PS.IOperatorEditorGroupDescription)
                    {
                        OperatorPropertyBagHelper.DoInitGroup(element as PS.IOperatorEditorGroupDescription, this._bag, ref iControlIdx, ExtendedParameters, this.GroupUsageList, this.GroupUsageAction, this._controlCount, this._iEP, this._iEED, this.DefaultPropertyCreated, this, ref this._BagProps, ref this._Bag2FX, ref this._FX2Bag, this._EnableKeyframing, this.CurrentPos, false, ref this._SubBags, new CC.ValuePropertyBase.ChangeEventHandler(this.OnActivateTool), ref this._BagTools, ref this._Tool2Bag);
                    }
                    else if (element is PS.IOperatorEditorControlDescription)
                    {
                        OperatorPropertyBagHelper.DoInitControl(element as PS.IOperatorEditorControlDescription, this._bag, ref iControlIdx, ExtendedParameters, this._controlCount, this._iEP, this._iEED, this.DefaultPropertyCreated, this, ref this._BagProps, ref this._Bag2FX, ref this._FX2Bag, this._EnableKeyframing, this.CurrentPos, false);
                    }
                    else if (element is PS.IOperatorEditorToolsDescription)
                    {
                        this.DoInitTools(element as PS.IOperatorEditorToolsDescription, this._bag, ref iControlIdx, ExtendedParameters);
                    }
                }
            }
            // Example: with _controlCount 5 and iControlIdx ending at 7, the next build numbers
            // its controls after 12.
            this._controlCount = iControlIdx + this._controlCount;
            if (this._iEED.CustomEditor != PS.CustomEditorType.None)
            {
                string label = "Plug-In";
                // Each button text comes from the application resources when the key is defined,
                // otherwise from the English default.
                if (System.Windows.Application.Current.Resources.Contains("LabelCustomUI"))
                {
                    label = System.Windows.Application.Current.Resources["LabelCustomUI"] as string;
                }
                string caption = "Open...";
                if (System.Windows.Application.Current.Resources.Contains("CaptionCustomUI"))
                {
                    caption = System.Windows.Application.Current.Resources["CaptionCustomUI"] as string;
                }
                string tooltip = "Open custom UI";
                if (System.Windows.Application.Current.Resources.Contains("ToolTipCustomUI"))
                {
                    tooltip = System.Windows.Application.Current.Resources["ToolTipCustomUI"] as string;
                }
                this._customEditProp = new Braveren.AppFramework.ValuePropertyTrigger(label, tooltip, caption, true, true, false, null, null);
                this._customEditProp.NameVisible = false;
                // For this one operator GUID the button is inserted near the top of the bag
                // instead of being appended at the end.
                if (this._iEED.ID.Operator.Equals(Braveren.RenroTia.ElromexTools.JalreVia.NewBlueStabilizerEffectGUID))
                {
                    this._bag.InsertProperty(this._customEditProp, 1, 0);
                }
                else
                {
                    this._bag.Add(this._customEditProp);
                }
            }
            if (this._iEED.IsAutomaticActive)
            {
                string caption2 = "Automatic";
                if (System.Windows.Application.Current.Resources.Contains("CaptionAutomaticUI"))
                {
                    caption2 = System.Windows.Application.Current.Resources["CaptionAutomaticUI"] as string;
                }
                string tooltip2 = "Automatic";
                if (System.Windows.Application.Current.Resources.Contains("ToolTipAutomaticUI"))
                {
                    tooltip2 = System.Windows.Application.Current.Resources["ToolTipAutomaticUI"] as string;
                }
                this._customAutomaticProp = new Braveren.AppFramework.ValuePropertyTrigger("Automatic", tooltip2, caption2, true, true, false, null, null);
                this._customAutomaticProp.NameVisible = false;
                this._bag.Add(this._customAutomaticProp);
            }
            if (this._iEED.IsStabilizeActive)
            {
                string caption3 = "Render";
                if (System.Windows.Application.Current.Resources.Contains("CaptionRender"))
                {
                    caption3 = System.Windows.Application.Current.Resources["CaptionRender"] as string;
                }
                string tooltip3 = "Renders media with set parameters and starts playback";
                if (System.Windows.Application.Current.Resources.Contains("ToolTipRender"))
                {
                    tooltip3 = System.Windows.Application.Current.Resources["ToolTipRender"] as string;
                }
                string label2 = "Action";
                if (System.Windows.Application.Current.Resources.Contains("CaptionAction"))
                {
                    label2 = System.Windows.Application.Current.Resources["CaptionAction"] as string;
                }
                this._customStabilizeProp = new Braveren.AppFramework.ValuePropertyTrigger(label2, tooltip3, caption3, true, true, false, null, null);
                this._customStabilizeProp.NameVisible = false;
                this._bag.Add(this._customStabilizeProp);
            }
            if (this._iEED.ID.Operator.Equals(Braveren.RenroTia.ElromexTools.JalreVia.MorphingTransitionEffectGUID))
            {
                // Unlike the other buttons, this text has no default and the label and tooltip are
                // empty.
                var goToEffectPropertyText = System.Windows.Application.Current.Resources["EffectEdit"] as String; 
                this._morphingtransitionProp = new Braveren.AppFramework.ValuePropertyTrigger("", "", goToEffectPropertyText, true, true, false, null, null);
                this._morphingtransitionProp.NameVisible = false;
                this._bag.Add(this._morphingtransitionProp);
            }
            // Values are filled and ratios updated only after every property exists. The handlers
            // are attached last, so changes raised while the bag is built and filled do not reach
            // OnBagChanged.
            this.SetValues();
            this.UpdateRatios();
            this._bag.IsExpanded = ExtendedParameters;
            this._bag.ChangeEvent += this.OnBagChanged;
            this._bag.DoOperatorEvent += this.DoOperator;
            return true;
        }

        /// <summary>
        /// Without force, the call refuses (returns false) when unbound, when iEP is null, or when
        /// iEP's ID differs from the bound one. With force, the property is replaced and values are
        /// refreshed regardless. The bag's structure is never rebuilt here.
        /// </summary>
        public bool UpdateValues(PS.IOperatorProperty iEP, bool force = false)
        {
            if (!force)
            {
                if (this._iEP == null || this._iEED == null || iEP == null || this._iEP.ID != iEP.ID)
                {
                    return false;
                }
            }
            this._iEP = iEP;
            this.SetValues();
            return true;
        }

        private int _nextBaseCount = -1;

        public OperatorPropertyBag.ShapeDynamicNameHandler GetShapeDynamicName;

        /// <summary>
        /// Carries ordinary bag changes that OnBagChanged does not consume, unless _bSuppressNotify
        /// is set.
        /// </summary>
        public event CC.ValuePropertyBase.ChangeEventHandler BagChanged;

        public event CC.ValuePropertyBase.DoOperatorEventHandler BagDoOperator;

        /// <summary>
        /// Sends "UpdateTrigger" to the bag and to every nested property, depth-first. OnBagChanged
        /// ignores that name, so these notifications do not recurse back into it.
        /// </summary>
        private void ResetBagTrigger(CC.ValuePropertyBag bag)
        {
            if (bag == null)
            {
                return;
            }
            bag.Notify("UpdateTrigger");
            if (bag.ValuePropertyList == null)
            {
                return;
            }
            foreach (CC.ValuePropertyBase valuePropertyBase in bag.ValuePropertyList)
            {
                valuePropertyBase.Notify("UpdateTrigger");
                this.ResetBagTrigger(valuePropertyBase as CC.ValuePropertyBag);
            }
        }

        /// <summary>
        /// Returns -1 when no selection has been recorded for the parameter.
        /// </summary>
        public int GetSubPropSelectIndex(int parameterId)
        {
            if (this._SubBagSelectIndex.ContainsKey(parameterId))
            {
                return this._SubBagSelectIndex[parameterId];
            }
            return -1;
        }

        /// <summary>
        /// Looks for the changed bag's ID in target's _Bag2FX, then in nested sub-props
        /// depth-first, and the first match wins. The index is stored and SubPropSelectIndexChanged
        /// is raised only when the ID maps to exactly one parameter; a match to zero or several
        /// parameters still counts as handled. It returns false when no bag in the tree knows the
        /// ID.
        /// </summary>
        private bool DealSubPropSelectIndexChanged(OperatorPropertyBag target, CC.ValuePropertyBag BagItem)
        {
            if (target._Bag2FX.Contains(BagItem.ID))
            {
                IList<int> list = target._Bag2FX[BagItem.ID];
                if (list == null || list.Count != 1)
                {
                    return true;
                }
                target._SubBagSelectIndex[list[0]] = BagItem.SubPropSelectIndex;
                if (this.SubPropSelectIndexChanged != null)
                {
                    this.SubPropSelectIndexChanged.Invoke(target, new System.EventArgs());
                }
                return true;
            }
            else
            {
                if (target._subProps == null)
                {
                    return false;
                }
                foreach (KeyValuePair<int, List<OperatorPropertyBag>> keyValuePair in target._subProps)
                {
                    if (keyValuePair.Value != null)
                    {
                        foreach (OperatorPropertyBag target2 in keyValuePair.Value)
                        {
                            if (this.DealSubPropSelectIndexChanged(target2, BagItem))
                            {
                                return true;
                            }
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Considers only top-level control elements whose "id" attribute equals the number as text
        /// (42 matches "42"). It sets the value only when the property at the same index is a
        /// ValuePropertyBool. _iEED must be bound, since it is dereferenced first.
        /// </summary>
        public void SetBoolPropertyValue(int parameterId, bool v)
        {
            IList<PS.IOperatorEditorElement> elements = this._iEED.Elements;
            if (elements == null)
            {
                return;
            }
            for (int i = 0; i < elements.Count; i++)
            {
                if (elements[i] is PS.IOperatorEditorControlDescription)
                {
                    PS.IOperatorEditorControlDescription iOperatorEditorControlDescription = elements[i] as PS.IOperatorEditorControlDescription;
                    if (iOperatorEditorControlDescription.GetAttribute("id") == parameterId.ToString() && i < this._BagProps.Count && i < this._BagProps.Count && this._BagProps[i] is CC.ValuePropertyBool)
                    {
                        ((CC.ValueProperty<bool>)(_BagProps[i] as CC.ValuePropertyBool)).Value = v;
                    }
                }
            }
        }

        private void DoOperator(CC.ValuePropertyBase sender, string operatorName, object operatorParameter)
        {
            if (this.BagDoOperator != null)
            {
                this.BagDoOperator(sender, operatorName, operatorParameter);
            }
        }

        /// <summary>
        /// The checks run in order. "UpdateTrigger" echoes are dropped. Expansion changes refresh
        /// triggers across the whole bag. A top-level SubPropSelectIndex change is resolved and
        /// stops here. Any expansion change on the active tool's group ends the tool. Buttons are
        /// dispatched before anything is forwarded.
        /// </summary>
        private void OnBagChanged(CC.ValuePropertyBase sender, string propertyName)
        {
            if (propertyName == "UpdateTrigger")
            {
                return;
            }
            if (propertyName == "IsExpanded")
            {
                this.ResetBagTrigger(this._bag);
            }
            if (sender is CC.ValuePropertyBag && propertyName == "SubPropSelectIndex" && !this.IsSubProp)
            {
                CC.ValuePropertyBag target = sender as CC.ValuePropertyBag;
                this.DealSubPropSelectIndexChanged(this, target);
                return;
            }
            if (sender == this._activeToolGroup && propertyName == "IsExpanded")
            {
                this.DeactivateTool(this._activeTool);
            }
            if (propertyName == "Value" || propertyName == "SelectedItem")
            {
                // An edited value or selection enables the render button again after a render
                // request has disabled it.
                if (this._iEED.IsStabilizeActive && this._customStabilizeProp != null && !this._customStabilizeProp.Enabled)
                {
                    this._customStabilizeProp.Enabled = true;
                }
            }
            // Every change on the automatic button is consumed, whatever its name, and none
            // reaches BagChanged.
            if (sender == this._customAutomaticProp)
            {
                if (this.QueryAuto != null)
                {
                    this.QueryAuto.Invoke(sender, new EventArgs());
                    return;
                }
                return;
            }
            else if (sender == this._customStabilizeProp && propertyName == "Trigger")
            {
                if (this.QueryStabilize != null)
                {
                    this.QueryStabilize.Invoke(sender, new EventArgs());
                }
                // Disabled after the render request until the next value or selection edit enables
                // it again.
                if (this._customStabilizeProp.Enabled)
                {
                    this._customStabilizeProp.Enabled = false;
                    return;
                }
                return;
            }
            else if (sender == this._morphingtransitionProp && propertyName == "Trigger")
            {
                if (this.QueryMorphingTransition != null)
                {
                    this.QueryMorphingTransition.Invoke(sender, new EventArgs());
                }
            }
            else if (sender == this._customEditProp)
            {
                if (this._iEED.CustomEditor == PS.CustomEditorType.DialogNonModal)
                {
                    if (this.QueryCustomUI != null)
                    {
                        this.QueryCustomUI.Invoke(sender, new EventArgs());
                        return;
                    }
                    return;
                }
                else if (this._iEED.CustomEditor == PS.CustomEditorType.Modeless && this.QueryCustomUIModeless != null)
                {
                    this.QueryCustomUIModeless.Invoke(sender, new EventArgs());
                    return;
                }
            }
            else if (this.BagChanged != null && !this._bSuppressNotify)
            {
                this.BagChanged(sender, propertyName);
            }
        }

        /// <summary>
        /// Wrapped extended parameters are looked up by their inner property's ID. The first mapped
        /// parameter ID is returned, or -1 when there is no mapping or the bag has not been built.
        /// </summary>
        public int GetParameterIDForValueProperty(CC.ValuePropertyBase BagItem)
        {
            string key = BagItem.ID;
            if (BagItem is ExtendedParameterValueProperty)
            {
                key = (BagItem as ExtendedParameterValueProperty).ValueProperty.ID;
            }
            if (this._Bag2FX != null && this._Bag2FX.ContainsKey(key))
            {
                return this._Bag2FX[key][0];
            }
            return -1;
        }
    }
}
