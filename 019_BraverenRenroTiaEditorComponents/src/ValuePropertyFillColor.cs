/*
 * Holds a serializable FillColor that is either a solid colour or a gradient, along with an
 * expanded state, a dropped database object and a flag that allows media drops. IsExpanded can
 * always be set to true but can be set to false only while CanCollapse is true, and each change
 * raises both OnPropertyChanged and OnChange. Equality converts each side's colour or gradient to
 * parameter-value form and compares them field by field.
 */
using System;
using System.Linq;

using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;

using Braveren.AppFramework;
using System.Windows.Media;
using Braveren.RenroTia.ElromexTools;

#nullable disable
namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents;
[Serializable]
public class ValuePropertyFillColor : ValueProperty<FillColor>
{
    bool _canCollapse;
    private IDbObject _droppedObject;
    private bool _enableMediaDrop;
    /// <summary>
    /// Starts expanded; collapsing requires CanCollapse.
    /// </summary>
    private bool _isExpanded = true;

    public ValuePropertyFillColor()
    {
    }

    public ValuePropertyFillColor(string name, string hint, FillColor defaultValue, bool visible, bool enabled, bool selected, bool enableMediaDrop, string customizedControlType, ValuePropertyBase.ChangeEventHandler change)
    {
        EnableMediaDrop = enableMediaDrop;
        Init(name, hint, defaultValue, visible, enabled, selected, customizedControlType, change);
    }

    public ValuePropertyFillColor(string id, string name, string hint, FillColor defaultValue, bool visible, bool enabled, bool selected, bool enableMediaDrop, string customizedControlType, ValuePropertyBase.ChangeEventHandler change)
    {
        ID = id;
        EnableMediaDrop = enableMediaDrop;
        Init(name, hint, defaultValue, visible, enabled, selected, customizedControlType, change);
    }

    public bool IsExpanded
    {
        get { return _isExpanded; }
        set {
            if (_isExpanded != value) {
                // With CanCollapse false, setting false leaves the property true and raises
                // nothing; expanding is never blocked.
                if (value || CanCollapse) {
                    _isExpanded = value;
                    OnPropertyChanged("IsExpanded");
                    OnChange("IsExpanded");
                }
            }
        }
    }

    public bool CanCollapse
    {
        get { return _canCollapse; }
        set
        {
            // Raises only OnPropertyChanged, not OnChange; turning it off does not expand a
            // property that is already collapsed.
            if(_canCollapse != value)
            {
                _canCollapse = value;
                OnPropertyChanged("CanCollapse");
            }
        }
    }

    public IDbObject DroppedObject
    {
        get { return _droppedObject; }
        set
        {
            _droppedObject = value;
            // Null is stored but raises no OnChange, as in ValuePropertyFillClip.
            if (value!= null)
                OnChange("DroppedObject");
        }
    }

    public bool EnableMediaDrop
    {
        get { return _enableMediaDrop; }
        private set
        {
            _enableMediaDrop = value;
        }
    }

    protected override bool Equal(FillColor value1, FillColor value2)
    {
        if (value1 == null && value2 == null)
        {
            return true;
        }
        if (value1 == null)
        {
            return false;
        }
        if (value2 == null)
        {
            return false;
        }

        // Equal needs both values to have a colour with matching type and ARGB channels, or both
        // to have a gradient matching in every compared field; a colour-only value never equals a
        // gradient-only one.
        if (value1.HasColor && value2.HasColor && AreColorsEqual(value1.Color.TitlerColorToISCBPV(), value2.Color.TitlerColorToISCBPV()))
        {
            return true;
        }

        if (value1.HasGradient && value2.HasGradient && AreGradientsEqual(value1.Gradient.TitlerGradientBrushToILGBPV(), value2.Gradient.TitlerGradientBrushToILGBPV()))
        {
            return true;
        }

        return false;
    }

    private bool AreColorsEqual(ISolidColorBrushParameterValue Color1, ISolidColorBrushParameterValue Color2)
    {
        // Type is checked before the channels, so the same ARGB values with a different Type are
        // unequal.
        if (Color1.Type != Color2.Type)
        {
            return false;
        }
        if (Color1.ColorA == Color2.ColorA &&
            Color1.ColorB == Color2.ColorB &&
            Color1.ColorG == Color2.ColorG &&
            Color1.ColorR == Color2.ColorR)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Compares the scalar fields first, then the stop positions and the colours index by index.
    /// Lengths are checked before each loop so indexing stays in range, and order matters: the same
    /// stops in a different order are unequal.
    /// </summary>
    private bool AreGradientsEqual(ILinearGradientBrushParameterValue Gradient1, ILinearGradientBrushParameterValue Gradient2)
    {
        if (Gradient1.Type != Gradient2.Type)
        {
            return false;
        }

        if(Gradient1.FillSpreadType != Gradient2.FillSpreadType)
        {
            return false;
        }

        if(Gradient1.Angle != Gradient2.Angle)
        {
            return false;
        }

        if(Gradient1.ColorPositionPercents.Count != Gradient2.ColorPositionPercents.Count)
        {
            return false;
        }

        for (int i = 0; i < Gradient1.ColorPositionPercents.Count; i++)
        {
            if (Gradient1.ColorPositionPercents[i] != Gradient2.ColorPositionPercents[i])
            {
                return false;
            }
        }


        if (Gradient1.Colors.Count != Gradient2.Colors.Count)
        {
            return false;
        }

        for (int i = 0; i < Gradient1.Colors.Count; i++)
        {
            if (Gradient1.Colors[i] != Gradient2.Colors[i])
            {
                return false;
            }
        }

        return true;
    }
}
