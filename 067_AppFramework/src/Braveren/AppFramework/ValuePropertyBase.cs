using System;
using System.ComponentModel;

namespace Braveren.AppFramework
{
    /// <summary>
    /// One named, displayable setting: its description (name, hint, visibility, ...) and the
    /// notifications of its changes. ValueProperty&lt;T&gt; adds the value.
    /// </summary>
    [Serializable]
    public class ValuePropertyBase : INotifyPropertyChanged
    {
        public delegate void ChangeEventHandler(ValuePropertyBase sender, string propertyName);

        /// <summary>
        /// Asks the owner of the property's bag to run an operator on the property, e.g. an ease.
        /// </summary>
        public delegate void DoOperatorEventHandler(ValuePropertyBase sender, string operatorName, object operatorParameter);

        /// <summary>
        /// Raised with the name of the member that changed ("Value", "Enabled", ...).
        /// </summary>
        [field: NonSerialized]
        public event ChangeEventHandler ChangeEvent;

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        [field: NonSerialized]
        public event DoOperatorEventHandler DoOperatorEvent;

        private string _id;
        private string _name;
        private string _hint;
        private bool _visible = true;
        private bool _enabled = true;
        private bool _selected;
        private bool _updateOnEveryKey;
        private string _customizedControlType;
        private string _tooltip;
        private bool _changing;
        private int _lockID = -1;
        private bool _defalutLock;
        private string _margin;
        private bool _nameVisible = true;
        private string _unit;
        private int? _tooltipInitDelay;
        private bool _hasUpDownButton;
        private bool _isForceGranularity;
        private bool _isKeyframeExpand;
        private bool _isActive = true;
        private bool _isModifyProperty;
        private bool _isReplaceProperty;
        private bool _isModifyButtonVis;
        private bool _isReplaceButtonVis;
        private bool _isSetVisibleByDefaultCondition;
        private bool _isHeaderSection;
        private bool _resetButtonVis;

        [NonSerialized]
        private ValuePropertyLocking _propertyLocking;

        [NonSerialized]
        private ValuePropertyBag _parent;

        public ValuePropertyBase()
        {
        }

        /// <summary>
        /// The key of the property in its bag; the name unless set apart.
        /// </summary>
        public string ID
        {
            get { return _id ?? _name; }
            set { _id = value; }
        }

        public string Name
        {
            get { return _name; }
            set { SetField(ref _name, value, "Name"); }
        }

        public string Hint
        {
            get { return _hint; }
            set { SetField(ref _hint, value, "Hint"); }
        }

        public bool Visible
        {
            get { return _visible; }
            set { SetField(ref _visible, value, "Visible"); }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set { SetField(ref _enabled, value, "Enabled"); }
        }

        public bool Selected
        {
            get { return _selected; }
            set { SetField(ref _selected, value, "Selected"); }
        }

        /// <summary>
        /// Whether a text editor commits the value on every key instead of on leaving.
        /// </summary>
        public bool UpDateOnEveryKey
        {
            get { return _updateOnEveryKey; }
            set { SetField(ref _updateOnEveryKey, value, "UpDateOnEveryKey"); }
        }

        /// <summary>
        /// Names the control that shows the property, where it is not the default for its type.
        /// </summary>
        public string CustomizedControlType
        {
            get { return _customizedControlType; }
            set { SetField(ref _customizedControlType, value, "CustomizedControlType"); }
        }

        /// <summary>
        /// The bag the property is in.
        /// </summary>
        public ValuePropertyBag Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }

        public string Tooltip
        {
            get { return _tooltip; }
            set { SetField(ref _tooltip, value, "Tooltip"); }
        }

        /// <summary>
        /// True while the user is still changing the value (e.g. dragging a slider); the last
        /// change comes with Changing false.
        /// </summary>
        public bool Changing
        {
            get { return _changing; }
            set { SetField(ref _changing, value, "Changing"); }
        }

        /// <summary>
        /// Properties of one bag with the same LockID (0 or more) are locked together by
        /// ValuePropertyBag.CreateLocks; -1 locks nothing.
        /// </summary>
        public int LockID
        {
            get { return _lockID; }
            set { _lockID = value; }
        }

        /// <summary>Whether the lock of the property starts locked.</summary>
        public bool DefalutLock
        {
            get { return _defalutLock; }
            set { _defalutLock = value; }
        }

        /// <summary>The lock the property is in, or null.</summary>
        public ValuePropertyLocking PropertyLocking
        {
            get { return _propertyLocking; }
            set { SetField(ref _propertyLocking, value, "PropertyLocking"); }
        }

        /// <summary>The margin of the property's control, as "left,top,right,bottom".</summary>
        public string Margin
        {
            get { return _margin; }
            set { SetField(ref _margin, value, "Margin"); }
        }

        public bool NameVisible
        {
            get { return _nameVisible; }
            set { SetField(ref _nameVisible, value, "NameVisible"); }
        }

        /// <summary>The unit shown after the value, e.g. "dB".</summary>
        public string Unit
        {
            get { return _unit; }
            set { SetField(ref _unit, value, "Unit"); }
        }

        public int? TooltipInitDelay
        {
            get { return _tooltipInitDelay; }
            set { SetField(ref _tooltipInitDelay, value, "TooltipInitDelay"); }
        }

        public bool HasUpDownButton
        {
            get { return _hasUpDownButton; }
            set { SetField(ref _hasUpDownButton, value, "HasUpDownButton"); }
        }

        public bool IsForceGranularity
        {
            get { return _isForceGranularity; }
            set { SetField(ref _isForceGranularity, value, "IsForceGranularity"); }
        }

        public bool IsKeyframeExpand
        {
            get { return _isKeyframeExpand; }
            set { SetField(ref _isKeyframeExpand, value, "IsKeyframeExpand"); }
        }

        public bool IsActive
        {
            get { return _isActive; }
            set { SetField(ref _isActive, value, "IsActive"); }
        }

        public bool IsModifyProperty
        {
            get { return _isModifyProperty; }
            set { SetField(ref _isModifyProperty, value, "IsModifyProperty"); }
        }

        public bool IsReplaceProperty
        {
            get { return _isReplaceProperty; }
            set { SetField(ref _isReplaceProperty, value, "IsReplaceProperty"); }
        }

        public bool IsModifyButtonVis
        {
            get { return _isModifyButtonVis; }
            set { SetField(ref _isModifyButtonVis, value, "IsModifyButtonVis"); }
        }

        public bool IsReplaceButtonVis
        {
            get { return _isReplaceButtonVis; }
            set { SetField(ref _isReplaceButtonVis, value, "IsReplaceButtonVis"); }
        }

        public bool IsSetVisibleByDefaultCondition
        {
            get { return _isSetVisibleByDefaultCondition; }
            set { SetField(ref _isSetVisibleByDefaultCondition, value, "IsSetVisibleByDefaultCondition"); }
        }

        /// <summary>Whether the property heads a section of its panel.</summary>
        public bool IsHeaderSection
        {
            get { return _isHeaderSection; }
            set { SetField(ref _isHeaderSection, value, "IsHeaderSection"); }
        }

        /// <summary>Whether the property's control offers a button that resets it.</summary>
        public bool ResetButtonVis
        {
            get { return _resetButtonVis; }
            set { SetField(ref _resetButtonVis, value, "ResetButtonVis"); }
        }

        /// <summary>Whether the value is its default.</summary>
        public virtual bool IsDefault
        {
            get { return true; }
        }

        /// <summary>Lowers the smallest value the property takes, where it has one.</summary>
        public virtual void SetMinRange(double min)
        {
        }

        /// <summary>Takes the value of a property of the same kind.</summary>
        public virtual void Assign(ValuePropertyBase other)
        {
            TextToValue(other.ValueToText());
        }

        /// <summary>
        /// Tells both kinds of subscribers about a change that is not a member's, e.g. a request to
        /// refresh.
        /// </summary>
        public void Notify(string propertyName)
        {
            OnPropertyChanged(propertyName);
            OnChange(propertyName);
        }

        public void NotifyChanged(string propertyName)
        {
            Notify(propertyName);
        }

        /// <summary>
        /// Asks the subscribers of DoOperatorEvent, usually through the bag, to run an operator.
        /// </summary>
        protected void DoOperator(ValuePropertyBase sender, string operatorName, object operatorParameter)
        {
            DoOperatorEventHandler handler = DoOperatorEvent;
            if (handler != null)
            {
                handler(sender, operatorName, operatorParameter);
            }
        }

        protected void Init(string name, string hint, bool visible, bool enabled, bool selected, string customizedControlType)
        {
            _name = name;
            _hint = hint;
            _visible = visible;
            _enabled = enabled;
            _selected = selected;
            _customizedControlType = customizedControlType;
        }

        protected void Init(string name, string hint, bool visible, bool enabled, bool selected, string customizedControlType, ChangeEventHandler change)
        {
            Init(name, hint, visible, enabled, selected, customizedControlType);
            if (change != null)
            {
                ChangeEvent += change;
            }
        }

        /// <summary>
        /// The value as text, for saving.
        /// </summary>
        public virtual string ValueToText()
        {
            return string.Empty;
        }

        /// <summary>
        /// Sets the value from text made by ValueToText.
        /// </summary>
        public virtual void TextToValue(string text)
        {
        }

        public virtual void ResetValueToDefault()
        {
        }

        /// <summary>
        /// Tells the ChangeEvent subscribers that a member changed.
        /// </summary>
        protected void OnChange(string propertyName)
        {
            RaiseChange(this, propertyName);
        }

        /// <summary>
        /// Tells the ChangeEvent subscribers of a change, naming the given sender.
        /// </summary>
        protected void OnChange(ValuePropertyBase sender, string propertyName)
        {
            RaiseChange(sender, propertyName);
        }

        /// <summary>
        /// Raises ChangeEvent for a change of another property, e.g. one inside a bag.
        /// </summary>
        protected void RaiseChange(ValuePropertyBase sender, string propertyName)
        {
            ChangeEventHandler handler = ChangeEvent;
            if (handler != null)
            {
                handler(sender, propertyName);
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Stores a new member value and raises both notifications; an equal value raises none.
        /// </summary>
        private void SetField<T>(ref T field, T value, string propertyName)
        {
            if (Equals(field, value))
            {
                return;
            }
            field = value;
            OnPropertyChanged(propertyName);
            OnChange(propertyName);
        }
    }
}
