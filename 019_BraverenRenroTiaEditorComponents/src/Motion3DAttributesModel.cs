/*
 * Keeps the in and out 3D motion settings of the selected title text layer as two property bags
 * and turns user edits in them into titler commands. InitializeModel builds both bags once from
 * the Motion3D operator's editor description. RefreshBag and RefreshTextAndSelectTypeAndIndex
 * reload values and selection state from the titler whenever the title or document changes or the
 * model is activated. OnBagChanged finds which bag an edit came from and sends it through
 * SetMotionParameter, using the _Bag2FX key map to find the parameter ID. The SelectIndexs and
 * Motion3DSelectType setters send selection commands for _layerID. Every refresh, handler and
 * command path does nothing while IsActive is false.
 */
using System;
using System.Collections.Generic;
using Braveren.TaltaNia;
using Braveren.AppFramework;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    public class Motion3DAttributesModel : BaseTitleEditorModel, IOperatorPropertyData
    {
        /// <summary>
        /// -1 means no text layer is selected; only RefreshTextAndSelectTypeAndIndex sets it, and
        /// both select commands send it as the object ID.
        /// </summary>
        private Int32 _layerID = -1;
        private bool _isActive = false;
        /// <summary>
        /// Set on the first InitializeModel call so the bags are built once; it stays true even if
        /// nothing could be built.
        /// </summary>
        private bool _isInitial = false;
        /// <summary>
        /// Cast to MTime and read once when InitializeModel builds the bags; later changes only
        /// raise PropertyChanged.
        /// </summary>
        private double _position;
        private Motion3DSelectType _motion3DSelectType = Motion3DSelectType.None;
        /// <summary>
        /// The in and out Motion3D operators of the selected layer, read by RefreshBag and used
        /// there as the value sources for the two bags.
        /// </summary>
        private IOperatorProperty _iniEP;
        private IOperatorProperty _outiEP;
        private string _text;
        private List<Int32> _selectIndexs;

        public Motion3DAttributesModel()
            : base()
        {
            // InitializeModel fills these bags and RefreshBag changes their event subscriptions,
            // so both must exist before either method runs.
            _InMotionBag = new ValuePropertyBag();
            _OutMotionBag = new ValuePropertyBag();
        }

        private ValuePropertyBase CreateDoubleProperty(string id, string name, string hint, double dmin, double dmax, double ddefault, double dgranularity, string customizedType, string tooltip)
        {
            return new ValuePropertyDouble(id, name, hint, dmin, dmax, ddefault, dgranularity, true, true, false,
                customizedType, null, tooltip);
        }

        public override string Description
        {
            get { return "Motion3DAttributesModel"; }
        }

        /// <summary>
        /// Both refreshes return at once unless IsActive is true, an adapter with a titler exists
        /// and a text layer is selected.
        /// </summary>
        public override void OnTitleChangedUIThread(TitleChangedEventArgs changedArgs)
        {
            RefreshBag();
            RefreshTextAndSelectTypeAndIndex();
        }
        public override void OnDocumentChangedUIThread(IDocument SenderDocument, DocumentChangedEventArgs changedArgs)
        {
            base.OnDocumentChangedUIThread(SenderDocument, changedArgs);
            RefreshBag();
            RefreshTextAndSelectTypeAndIndex();
        }

        /// <summary>
        /// Each control element of the editor description is added twice, first to the in bag and
        /// then to the out bag; x and y are separate running offsets, one per bag, carried across
        /// the loop by ref.
        /// </summary>
        public override void InitializeModel()
        {
            if (_isInitial)
                return;
            _isInitial = true;
            IOperatorManager manager = PublicInterface.Get<IOperatorManager>();
            IOperatorPropertyHelper propHelper = PublicInterface.Get<IOperatorPropertyHelper>();
            int x = 0;
            int y = 0;
            const int mimSpace = 5;
            // Throwaway maps for the out bag's call, so only the in bag's call receives _Bag2FX
            // and _FX2Bag; edits from either bag are later looked up in _Bag2FX.
            MultiMap<string, Int32> Dummy = new MultiMap<string, Int32>();
            MultiMap<Int32, ValuePropertyBag> Dummy2 = new MultiMap<Int32, ValuePropertyBag>();

            if (propHelper != null)
            {
                IOperatorProperty p = propHelper.GetOperatorByID(OperatorIDs.TitlerMotion3DID);
                IOperatorEditorDescription editor = manager.GetEditorDescription(p.ID);
                if (editor.Elements != null)
                {
                    foreach (IOperatorEditorElement element in editor.Elements)
                    {
                        if (element is IOperatorEditorControlDescription)
                        {
                            OperatorPropertyBagHelper.DoInitControl(element as IOperatorEditorControlDescription, _InMotionBag, ref x, false, mimSpace,
                                                                    p, editor, null, this, ref _BagProps, ref _Bag2FX, ref _FX2Bag
                                                                    , true /*mimic IParameterToSubProp function*/, (MTime)_position, false);

                            OperatorPropertyBagHelper.DoInitControl(element as IOperatorEditorControlDescription, _OutMotionBag, ref y, false, mimSpace,
                                                                    p, editor, null, this, ref _OutBagProps, ref Dummy, ref Dummy2
                                                                    , true /*mimic IParameterToSubProp function*/, (MTime)_position, false);
                        }
                    }
                }
            }
        }

        public override void OnDocumentSet()
        {
        }

        public override void ResetModel()
        {
        }

        protected override void ForceDocumentUpdate()
        {
        }

        /// <summary>
        /// Writes the fields directly instead of going through the SelectIndexs and
        /// Motion3DSelectType setters, so reading state from the titler sends no select command
        /// back; PropertyChanged is raised by hand instead, and Text uses its setter because that
        /// setter sends no command.
        /// </summary>
        private void RefreshTextAndSelectTypeAndIndex()
        {
            if (!IsActive)
                return;
            if (Adapter == null || Adapter.Titler == null)
                return;
            _layerID = SequenceHelper.GetSelectTextLayer(Adapter);
            if (_layerID == -1)
                return;
            Text = Adapter.Titler.TextLayer_GetText();
            _motion3DSelectType = Adapter.Titler.GetMotion3DSelectType(_layerID);
            _selectIndexs = Adapter.Titler.GetMotion3DSelectIndex(_layerID);
            OnPropertyChanged("SelectIndexs");
            OnPropertyChanged("Motion3DSelectType");
        }
        /// <summary>
        /// Loads the current values of the selected layer's in and out operators into the two bags.
        /// If any piece is missing (inactive, no titler, no layer, or either operator null), it
        /// returns before the handlers are touched, so the subscriptions stay as they were.
        /// OnBagChanged is therefore not attached until the first complete refresh.
        /// </summary>
        private void RefreshBag()
        {
            if (!IsActive)
                return;
            if (Adapter == null || Adapter.Titler == null)
                return;

            int id = Braveren.RenroTia.EditorComponents.MovieEditorComponents.SequenceHelper.GetSelectTextLayer(Adapter);
            if (id == -1)
                return;
            _iniEP = Adapter.Titler.GetMotion3DProperty(id, true);
            _outiEP = Adapter.Titler.GetMotion3DProperty(id, false);
            if (_iniEP == null || _outiEP == null)
                return;
            // Object IDs of the two motions; OnBagChanged picks one of them for each edit.
            _InMotionId = Adapter.Titler.GetMotion3DId(id, true);
            _OutMotionId = Adapter.Titler.GetMotion3DId(id, false);

            // The handlers are detached while values are loaded, so change events raised during
            // loading are not turned into commands; removing before adding also keeps repeated
            // refreshes from subscribing twice.
            _InMotionBag.ChangeEvent -= OnBagChanged;
            _OutMotionBag.ChangeEvent -= OnBagChanged;
            // The layout comes from the in operator's editor description only and is applied to
            // both bags.
            IOperatorEditorDescription editor = PublicInterface.Get<IOperatorManager>().GetEditorDescription(_iniEP.ID);
            IList<IOperatorEditorElement> elements = editor.Elements;
            int x = 0; int y = 0;
            bool update = false;
            bool hasExt = false;
            bool hasAnim = false;
            bool hasExp = false;
            if (elements != null)
            {
                foreach (var element in elements)
                {
                    if (element is IOperatorEditorControlDescription)
                    {
                            // The same element is applied to the in operator with offset x and
                            // then to the out operator with offset y; both calls share the update
                            // and has* flags.
                            OperatorPropertyBagHelper.SetControlValues(element as IOperatorEditorControlDescription, ref x,
                                                                        0.0,
                                                                        _iniEP, ref update,
                                                                        double.NaN,
                                                                        ref hasExt, ref hasAnim,
                                                                        ref hasExp, this);
                            OperatorPropertyBagHelper.SetControlValues(element as IOperatorEditorControlDescription, ref y,
                                                                        0.0,
                                                                        _outiEP, ref update,
                                                                        double.NaN,
                                                                        ref hasExt, ref hasAnim,
                                                                        ref hasExp, this);
                    }
                }
            }

            _InMotionBag.ChangeEvent += OnBagChanged;
            _OutMotionBag.ChangeEvent += OnBagChanged;
        }

        /// <summary>
        /// Follows Parent links up to the topmost property. For example, a property nested two
        /// levels under _OutMotionBag yields _OutMotionBag. It returns null only when the input is
        /// null.
        /// </summary>
        private ValuePropertyBase FindRoot(ValuePropertyBase vp)
        {
            ValuePropertyBase par = vp;
            while (par != null && par.Parent != null)
            {
                par = par.Parent;
            }
            return par;
        }

        private void OnBagChanged(ValuePropertyBase sender, string propertyName)
        {
            if (!IsActive)
                return;
            ValuePropertyBase root = FindRoot(sender);
            if (root == null)
                return;
            // Any root other than _InMotionBag is treated as the out motion, so _OutMotionId is
            // used.
            bool isIn = (root == _InMotionBag);
            #region .
            // Keyframe toggling sends every parameter ID mapped to the changed key in one command,
            // not just the first one.
            if (propertyName == "KeyframesEnabled" && sender is ExtendedParameterValueProperty)
            {
                ExtendedParameterValueProperty prop = (ExtendedParameterValueProperty)sender;
                string ID = null;
                MotionPropertyHelper.GetMotionParameterChanged(sender, ref ID);
                if (!_Bag2FX.Contains(ID))
                    return;
                IList<Int32> iDs = _Bag2FX[ID];
                if (iDs == null || iDs.Count == 0)
                    return;
                ISetObjectMotionParameterKeyframeEnableCommand command = CreateTitleCommand<ISetObjectMotionParameterKeyframeEnableCommand>();
                if (command == null)
                    return;
                command.ParameterID = iDs;
                command.KeyframeEnable = prop.KeyframesEnabled;
                command.IMGObjectID = isIn ? _InMotionId : _OutMotionId;
                CommandSequence.Execute(command);
            }
            else if (propertyName == "Changing")
            {
                // A Changing=true notice marks an edit in progress and is skipped. The matching
                // Changing=false notice then commits, because commit is !Changing, which is true.
                if (sender.Changing == true)
                    return;
                OnMotionParameterChanged(sender, (isIn ? _InMotionId : _OutMotionId), !sender.Changing);
            }
            else if (propertyName == "SelectedItem" && sender is ValuePropertyMappedItemList)
            {
                OnMotionParameterChanged(sender, (isIn ? _InMotionId : _OutMotionId), !sender.Changing);
            }
            else if (propertyName != "Hint" && propertyName != "HintCaption")
            {
                OnMotionParameterChanged(sender, (isIn ? _InMotionId : _OutMotionId), !sender.Changing);
            }
            
            #endregion
            return;
        }

        private void OnMotionParameterChanged(ValuePropertyBase sender, Int32 id, Boolean commit)
        {
            string ID = null;
            // Returns the new value and fills ID with the bag key; a null value means there is
            // nothing to send.
            TitlerValue value = MotionPropertyHelper.GetMotionParameterChanged(sender, ref ID);
            if (value == null)
                return;
            
            SetMotionParameter(ID, value, id, commit);
        }

        /// <summary>
        /// Only the first parameter ID mapped to the key is used, cast to
        /// TitlerMotion3DParameterID, and the time is fixed at 0.0. With commit false, the command
        /// is flagged Simulate and queued asynchronously with no callbacks. With commit true, it
        /// runs synchronously.
        /// </summary>
        private void SetMotionParameter(string ID, TitlerValue value, Int32 IMGObjectID, bool commit)
        {
            ISetObjectMotionParametersCommand command = CreateTitleCommand<ISetObjectMotionParametersCommand>();
            if (command == null)
                return;


            if (!_Bag2FX.Contains(ID))
                return;
            IList<Int32> iDs = _Bag2FX[ID];
            if (iDs == null || iDs.Count == 0)
                return;
            int mid = iDs[0];

            command.ParameterID = (TitlerMotion3DParameterID)mid;
            command.Time = 0.0;
            command.TValue = value;
            command.IMGObjectID = IMGObjectID;
            command.Simulate = !commit;
            if (commit)
            {
                CommandSequence.Execute(command);
            }
            else
            {
                CommandSequence.ExecuteAsync(command, null, null);
            }
        }

        /// <summary>
        /// Sends the whole index list for _layerID; SelectIndexs must hold a list, because ToArray
        /// is called on it.
        /// </summary>
        private void UpdateSelectIndex()
        {
            if (!IsActive)
                return;
            IMotion3DIndexSelectCommand command = CreateTitleCommand<IMotion3DIndexSelectCommand>();
            if (command == null)
                return;
            command.IMGObjectID = _layerID;
            command.Index = SelectIndexs.ToArray();
            CommandSequence.Execute(command);
        }
        /// <summary>
        /// Sends the current select type for _layerID, which stays -1 until a text layer has been
        /// read.
        /// </summary>
        private void UpdateSelectType()
        {
            if (!IsActive)
                return;
            IMotion3DIndexSelectTypeCommand command = CreateTitleCommand<IMotion3DIndexSelectTypeCommand>();
            if (command == null)
                return;
            command.IMGObjectID = _layerID;
            command.SelectType = Motion3DSelectType;
            CommandSequence.Execute(command);
        }
        public ValuePropertyBag InMotionBag { get { return _InMotionBag; } }
        public ValuePropertyBag OutMotionBag { get { return _OutMotionBag; } }

        public List<Int32> SelectIndexs
        {
            get { return _selectIndexs; }
            // Equality here is by reference: if the held list is changed in place and then
            // assigned again, nothing is sent. A new list instance is needed to send
            // IMotion3DIndexSelectCommand.
            set
            {
                if (_selectIndexs != value)
                {
                    _selectIndexs = value;
                    OnPropertyChanged("SelectIndexs");
                    UpdateSelectIndex();
                }
            }
        }
        public Motion3DSelectType Motion3DSelectType
        {
            get { return _motion3DSelectType; }
            // Sends the command only on an actual change, which also stops the round trip when the
            // view writes back the value it was just shown.
            set
            {
                if (_motion3DSelectType != value)
                {
                    _motion3DSelectType = value;
                    OnPropertyChanged("Motion3DSelectType");
                    UpdateSelectType();
                }
            }
        }
        public string Text
        {
            get { return _text; }
            set
            {
                if (_text != value)
                {
                    _text = value;
                    OnPropertyChanged("Text");
                }
            }
        }
        public double Position
        {
            get { return _position; }
            set
            {
                if (_position != value)
                {
                    _position = value;
                    OnPropertyChanged("Position");
                }
            }
        }
        public bool IsActive
        {
            get { return _isActive; }
            // There is no change check, so every assignment of true reloads both bags and the
            // selection state; assigning false only blocks later refreshes, handlers and commands.
            set
            {
                _isActive = value;
                if (_isActive)
                {
                    RefreshBag();
                    RefreshTextAndSelectTypeAndIndex();
                }
            }
        }
        /// <summary>
        /// Both collections come from the in bag's pass in InitializeModel.
        /// </summary>
        public List<ValuePropertyBase> BagProp { get { return _BagProps; } }
        public MultiMap<string, Int32> Bag2FX { get { return _Bag2FX; } }

        #region IOperatorPropertyData Members

        private Dictionary<IOperatorEditorGroupDescription, ValuePropertyBag> _SubBags = new Dictionary<IOperatorEditorGroupDescription, ValuePropertyBag>();
        public Dictionary<IOperatorEditorGroupDescription, ValuePropertyBag> SubBags { get { return _SubBags; } }

        public List<string> GroupUsageList
        {
            // Returns a new empty list on each read.
            get { return new System.Collections.Generic.List<string>(); }
        }

        public EditorComponents.Util.OperatorPropertyBag.GroupUsageActions GroupUsageAction
        {
            get { return OperatorPropertyBag.GroupUsageActions.None; }
        }

        /// <summary>
        /// Returns a new ConditionEnvironment on each read, so state set on one instance is not
        /// kept.
        /// </summary>
        public IConditionEnvironment Environment { get { return new ConditionEnvironment(); } }

        public void IParameterToSubProp(IParameter par, ValuePropertyBag parent)
        {
        }
        #endregion

        private List<ValuePropertyBase> _BagProps = new List<ValuePropertyBase>();
        #region Motion 3D - Edit Type
        private Int32 _InMotionId;
        private Int32 _OutMotionId;
        private ValuePropertyBag _InMotionBag;
        private ValuePropertyBag _OutMotionBag;
        /// <summary>
        /// Maps a bag property key to one or more operator parameter IDs. SetMotionParameter uses
        /// the first of them, and keyframe toggling uses all of them.
        /// </summary>
        private MultiMap<string, Int32> _Bag2FX = new MultiMap<string, Int32>();
        private MultiMap<Int32, ValuePropertyBag> _FX2Bag = new MultiMap<Int32, ValuePropertyBag>();
        #endregion
        #region Motion 3D - Out Edit Type
        private List<ValuePropertyBase> _OutBagProps = new List<ValuePropertyBase>();
        #endregion

        #region IOperatorPropertyData Members


        public void OnPropertySetted(object sender, Braveren.RenroTia.Api.PropertySettedArgs e)
        {
            
        }

        #endregion
    }
}
