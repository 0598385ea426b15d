using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace Braveren.AppFramework
{
    /// <summary>
    /// A named, ordered set of value properties, found by their ID. A change of any property in the
    /// bag, and any operator it asks for, is passed on to the bag's subscribers. Bags nest.
    /// </summary>
    [Serializable]
    public class ValuePropertyBag : ValuePropertyBase, IEnumerable<ValuePropertyBase>
    {
        private const string BagElement = "ValuePropertyBag";
        private const string PropertyElement = "ValueProperty";
        private const string IdAttribute = "ID";

        private readonly List<ValuePropertyBase> _properties = new List<ValuePropertyBase>();
        private bool _isExpanded;
        private bool _canCollapse = true;
        private bool _displayEffect = true;
        private bool _hasActiveChildren;
        private int _subPropSelectIndex;
        private bool _subPropHasKeyframe;
        private bool _subPropKeyframesEnabled;
        private bool _isMotionTrackEnable;

        public ValuePropertyBag()
        {
        }

        public ValuePropertyBag(string name)
        {
            Init(name, string.Empty, true, true, false, null);
        }

        public ValuePropertyBag(string name, ChangeEventHandler change)
        {
            Init(name, string.Empty, true, true, false, null, change);
        }

        public ValuePropertyBag(string name, string margin)
            : this(name)
        {
            Margin = margin;
        }

        /// <summary>
        /// The properties, in the order they were added.
        /// </summary>
        public List<ValuePropertyBase> ValuePropertyList
        {
            get { return _properties; }
        }

        /// <summary>The bag itself, for the views that show a bag's properties.</summary>
        public ValuePropertyBag Bag
        {
            get { return this; }
        }

        public int Count
        {
            get { return _properties.Count; }
        }

        /// <summary>The property at this place in the bag.</summary>
        public ValuePropertyBase this[int index]
        {
            get { return _properties[index]; }
        }

        public IEnumerator<ValuePropertyBase> GetEnumerator()
        {
            return _properties.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public bool IsEmpty
        {
            get { return _properties.Count == 0; }
        }

        public void AddProperty(ValuePropertyBase property)
        {
            InsertProperty(property, _properties.Count);
        }

        public void Add(ValuePropertyBase property)
        {
            AddProperty(property);
        }

        public void InsertProperty(ValuePropertyBase property, int index)
        {
            _properties.Insert(index, property);
            property.Parent = this;
            property.ChangeEvent += OnPropertyChange;
            property.DoOperatorEvent += OnPropertyDoOperator;
        }

        /// <summary>
        /// Inserts the property into the lock group lockID (-1: none).
        /// </summary>
        public void InsertProperty(ValuePropertyBase property, int index, int lockID)
        {
            property.LockID = lockID;
            InsertProperty(property, index);
        }

        public void RemoveProperty(ValuePropertyBase property)
        {
            int index = _properties.IndexOf(property);
            if (index >= 0)
            {
                RemoveAtProperty(index);
            }
        }

        public void RemoveAtProperty(int index)
        {
            ValuePropertyBase property = _properties[index];
            _properties.RemoveAt(index);
            property.ChangeEvent -= OnPropertyChange;
            property.DoOperatorEvent -= OnPropertyDoOperator;
            property.Parent = null;
        }

        public void Clear()
        {
            while (_properties.Count > 0)
            {
                RemoveAtProperty(_properties.Count - 1);
            }
        }

        /// <summary>
        /// The property with this ID, or null.
        /// </summary>
        public ValuePropertyBase GetProperty(string id)
        {
            return _properties.Find(p => p.ID == id);
        }

        public T GetProperty<T>(string id) where T : ValuePropertyBase
        {
            return GetProperty(id) as T;
        }

        /// <summary>
        /// Takes the values of the other bag's properties of the same ID; with addNew, the other's
        /// properties this bag lacks are added to it.
        /// </summary>
        public void Merge(ValuePropertyBag other, bool addNew = false)
        {
            foreach (ValuePropertyBase property in other._properties.ToArray())
            {
                ValuePropertyBase own = GetProperty(property.ID);
                ValuePropertyBag ownBag = own as ValuePropertyBag;
                if (ownBag != null && property is ValuePropertyBag)
                {
                    ownBag.Merge((ValuePropertyBag)property, addNew);
                }
                else if (own != null)
                {
                    own.Assign(property);
                }
                else if (addNew)
                {
                    other.RemoveProperty(property);
                    AddProperty(property);
                }
            }
        }

        /// <summary>
        /// The values of the bag as XML text, each property by its ID, nested bags nested; this is
        /// how settings are saved.
        /// </summary>
        public string XMLValueTree
        {
            get
            {
                XmlDocument doc = new XmlDocument();
                doc.AppendChild(WriteValues(doc));
                return doc.OuterXml;
            }
        }

        /// <summary>
        /// Sets the values of the properties named in XML made by XMLValueTree; values of IDs the
        /// bag does not hold are skipped, and the bag's other properties keep their values.
        /// </summary>
        public void XMLMerge(string xmlValueTree)
        {
            if (string.IsNullOrEmpty(xmlValueTree))
            {
                return;
            }
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xmlValueTree);
            ReadValues(doc.DocumentElement);
        }

        private XmlElement WriteValues(XmlDocument doc)
        {
            XmlElement element = doc.CreateElement(BagElement);
            element.SetAttribute(IdAttribute, ID ?? string.Empty);
            foreach (ValuePropertyBase property in _properties)
            {
                ValuePropertyBag bag = property as ValuePropertyBag;
                if (bag != null)
                {
                    element.AppendChild(bag.WriteValues(doc));
                    continue;
                }
                XmlElement value = doc.CreateElement(PropertyElement);
                value.SetAttribute(IdAttribute, property.ID ?? string.Empty);
                value.InnerText = property.ValueToText();
                element.AppendChild(value);
            }
            return element;
        }

        private void ReadValues(XmlElement element)
        {
            foreach (XmlNode node in element.ChildNodes)
            {
                XmlElement child = node as XmlElement;
                if (child == null)
                {
                    continue;
                }
                ValuePropertyBase property = GetProperty(child.GetAttribute(IdAttribute));
                if (property is ValuePropertyBag && child.Name == BagElement)
                {
                    ((ValuePropertyBag)property).ReadValues(child);
                }
                else if (property != null && child.Name == PropertyElement)
                {
                    property.TextToValue(child.InnerText);
                }
            }
        }

        /// <summary>
        /// Locks together the properties of the bag that share a LockID; a lock starts locked when
        /// one of its properties has DefalutLock. The bag holds the lock as well.
        /// </summary>
        public void CreateLocks()
        {
            Dictionary<int, List<ValuePropertyBase>> groups = new Dictionary<int, List<ValuePropertyBase>>();
            foreach (ValuePropertyBase property in _properties)
            {
                if (property.LockID < 0)
                {
                    continue;
                }
                List<ValuePropertyBase> group;
                if (!groups.TryGetValue(property.LockID, out group))
                {
                    group = new List<ValuePropertyBase>();
                    groups.Add(property.LockID, group);
                }
                group.Add(property);
            }
            foreach (List<ValuePropertyBase> group in groups.Values)
            {
                if (group.Count < 2)
                {
                    continue;
                }
                ValuePropertyLocking locking = new ValuePropertyLocking(group.ToArray(), group.Exists(p => p.DefalutLock));
                foreach (ValuePropertyBase property in group)
                {
                    property.PropertyLocking = locking;
                }
                PropertyLocking = locking;
            }
        }

        public void UpdateLocks()
        {
            CreateLocks();
        }

        /// <summary>
        /// Takes the ratios of the bag's locks from the current values.
        /// </summary>
        public void UpdateRatios()
        {
            foreach (ValuePropertyBase property in _properties)
            {
                if (property.PropertyLocking != null)
                {
                    property.PropertyLocking.UpdateRatio();
                }
            }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { SetBagField(ref _isExpanded, value, "IsExpanded"); }
        }

        public bool IsExpandedDefault { get; set; }

        public bool CanCollapse
        {
            get { return _canCollapse; }
            set { SetBagField(ref _canCollapse, value, "CanCollapse"); }
        }

        /// <summary>Whether the effect the bag describes is shown.</summary>
        public bool DisplayEffect
        {
            get { return _displayEffect; }
            set { SetBagField(ref _displayEffect, value, "DisplayEffect"); }
        }

        public bool CanUnDisplayEffect { get; set; }

        public void UpdateDisplayEffectState(bool displayEffect)
        {
            DisplayEffect = displayEffect;
        }

        public bool HasActiveChildren
        {
            get { return _hasActiveChildren; }
            set { SetBagField(ref _hasActiveChildren, value, "HasActiveChildren"); }
        }

        /// <summary>The property that heads the bag's group.</summary>
        public ValuePropertyBase GroupProperty { get; set; }

        /// <summary>The property shown above the bag's others.</summary>
        public ValuePropertyBase TopProperty { get; set; }

        public bool DisableWhenFirst { get; set; }

        public bool FeatureBagKeyframeEnabled { get; set; }

        public bool FeaturePath { get; set; }

        public bool IsBagKeyframeEnabled { get; set; }

        public bool IsPathEnabled { get; set; }

        public bool IsShapeDynamicName { get; set; }

        public bool IsTrackButtonEnable { get; set; }

        public bool IsMotionTrackEnable
        {
            get { return _isMotionTrackEnable; }
            set { SetBagField(ref _isMotionTrackEnable, value, "IsMotionTrackEnable"); }
        }

        /// <summary>Whether the bag is one of a list of sub properties, such as the shapes of a mask.</summary>
        public bool IsSubProp { get; set; }

        public string SubPropName { get; set; }

        public int SubPropSelectIndex
        {
            get { return _subPropSelectIndex; }
            set { SetBagField(ref _subPropSelectIndex, value, "SubPropSelectIndex"); }
        }

        public bool SubPropHasKeyframe
        {
            get { return _subPropHasKeyframe; }
            set { SetBagField(ref _subPropHasKeyframe, value, "SubPropHasKeyframe"); }
        }

        public bool SubPropKeyframesEnabled
        {
            get { return _subPropKeyframesEnabled; }
            set { SetBagField(ref _subPropKeyframesEnabled, value, "SubPropKeyframesEnabled"); }
        }

        /// <summary>The name of the template that shows each sub property.</summary>
        public string CustomizedSubPropItemTemplate { get; set; }

        public System.Windows.Input.ICommand DeleteSubPropCommand { get; set; }

        public System.Windows.Input.ICommand MotionTrackBackwardCommand { get; set; }

        public System.Windows.Input.ICommand MotionTrackBackwardStepCommand { get; set; }

        public System.Windows.Input.ICommand MotionTrackBothCommand { get; set; }

        public System.Windows.Input.ICommand MotionTrackForwardStepCommand { get; set; }

        public System.Windows.Input.ICommand MotionTrackForwardCommand { get; set; }

        public string TrackBackwardAllTip { get; set; }

        public string TrackBackwardOneTip { get; set; }

        public string TrackBothTip { get; set; }

        public string TrackForwardOneTip { get; set; }

        public string TrackForwardAllTip { get; set; }

        private void SetBagField<T>(ref T field, T value, string propertyName)
        {
            if (Equals(field, value))
            {
                return;
            }
            field = value;
            OnPropertyChanged(propertyName);
            OnChange(propertyName);
        }

        private void OnPropertyChange(ValuePropertyBase sender, string propertyName)
        {
            RaiseChange(sender, propertyName);
        }

        private void OnPropertyDoOperator(ValuePropertyBase sender, string operatorName, object operatorParameter)
        {
            DoOperator(sender, operatorName, operatorParameter);
        }
    }
}
