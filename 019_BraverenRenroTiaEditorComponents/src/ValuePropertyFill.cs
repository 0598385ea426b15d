/*
 * A value property whose value is a Fill, with an extra UI element height that notifies bindings
 * when it changes. Its Equal override decides when two Fill values are the same: colour, clip and
 * spread type must all agree, and a missing part only matches another missing part.
 */
using System;
using Braveren.AppFramework;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    [Serializable]
    public class ValuePropertyFill : ValueProperty<Fill>
    {
        public ValuePropertyFill() { }

        double _uiElementHeight;
        public double UIElementHeight
        {
            get
            {
                return _uiElementHeight;
            }
            set
            {
                if (_uiElementHeight != value)
                {
                    _uiElementHeight = value;
                    OnPropertyChanged(nameof(this.UIElementHeight));
                }
            }
        }

        public ValuePropertyFill(String name, String hint, Fill defaultValue, bool visible,
        bool enabled, bool selected, string customizedControlType, Braveren.AppFramework.ValuePropertyBase.ChangeEventHandler change)
        {
            Init(name, hint, defaultValue, visible, enabled, selected, customizedControlType, change);
        }

        public ValuePropertyFill(string id, String name, String hint, Fill defaultValue, bool visible,
            bool enabled, bool selected, string customizedControlType, Braveren.AppFramework.ValuePropertyBase.ChangeEventHandler change)
        {
            // The ID is set before Init; the other values are the same as in the constructor
            // without an id.
            ID = id;
            Init(name, hint, defaultValue, visible, enabled, selected, customizedControlType, change);
        }

        protected override bool Equal(Fill value1, Fill value2)
        {
            if(value1 == null && value2 == null)
            {
                return true;
            }
            else if(value1 == null)
            {
                return false;
            }
            else if(value2 == null)
            {
                return false;
            }

            bool colorSame = false;
            bool clipSame = false;

            // colorSame stays false when only one side has a colour, as when a solid fill is
            // compared with a clip-only fill.
            if(!value1.HasColor && !value2.HasColor)
            {
                // Clip is true or false
                colorSame = true;
            }
            else if(value1.HasColor && value2.HasColor)
            {
                // Have both Colors or Gradient ,do further compare, clip is true or false
                colorSame = FillColor.IsColorEqual(value1.FillColor, value2.FillColor);
            }

            if(!value1.HasClip && !value2.HasClip)
            {
                clipSame = true;
            }
            else if(value1.HasClip && value2.HasClip)
            {
                // Have both clips, do further compare color or gradient is true or false
                clipSame = FillClip.IsClipEqual(value1.FillClip, value2.FillClip);
            }

            // Example: two fills with equal colours and no clips still differ if one spreads as
            // None and the other does not.
            return colorSame && clipSame && (value1.FillSpreadTypes == value2.FillSpreadTypes);
        }
    }
}
