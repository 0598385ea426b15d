/*
 * A double value property that also belongs to a detail by ID and carries an expanded state whose
 * collapsing can be locked.
 */
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    public class ValuePropertyDetailDouble : ValuePropertyDouble
    {
        public ValuePropertyDetailDouble(string id,
            string name, string hint, double min, double max, double defaultValue,
            double granularity, bool visible, bool enabled, bool selected, string customizedControlType,
            ChangeEventHandler change)
            : base(id, name, hint, min, max, defaultValue, granularity, visible, enabled, selected, customizedControlType, change)
        {
        }

        public string DetailID
        {
            get
            {
                return _detailID;
            }
            set
            {
                _detailID = value;
            }
        }
        private string _detailID = string.Empty;

        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                if(_isExpanded != value)
                {
                    // Expanding is always allowed, but collapsing only while CanCollapse is true;
                    // a refused collapse changes nothing and raises no events. With the defaults,
                    // the property starts expanded and stays that way until CanCollapse is set.
                    if(value == true || _canCollapse == true)
                    {
                        _isExpanded = value;

                        OnPropertyChanged(nameof(this.IsExpanded));
                        // Both the binding notification and the value property's change callback
                        // fire, in that order.
                        OnChange(nameof(this.IsExpanded));
                    }
                }
            }
        }
        private bool _isExpanded = true;

        public bool CanCollapse
        {
            get => _canCollapse;
            set
            {
                if(_canCollapse != value)
                {
                    // Turning CanCollapse off does not expand an already collapsed property.
                    _canCollapse = value;
                    OnPropertyChanged(nameof(this.CanCollapse));
                }
            }
        }
        private bool _canCollapse;
    }
}
