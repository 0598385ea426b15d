/*
 * Holds a serializable FillClip value, plus notifying properties for a mark-in time, a dropped
 * database object and newly picked solid or gradient colours. The constructors record
 * EnableMediaDrop and pass the remaining arguments to the base Init. Equality compares only
 * MarkIn, so clips that differ in other fields still count as equal.
 */
using System;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;

using Braveren.AppFramework;
using Braveren.RenroTia.ElromexTools;

#nullable disable
namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents;
[Serializable]
public class ValuePropertyFillClip : ValueProperty<FillClip>

{

    #region Public methods
    public ValuePropertyFillClip()
    {
    }

    public ValuePropertyFillClip(string name, string hint, FillClip defaultValue, bool visible, bool enabled, bool selected, bool enableMediaDrop, string customizedControlType, ValuePropertyBase.ChangeEventHandler change)
    {
        // EnableMediaDrop has a private setter, so the constructors are the only place in this
        // class that set it.
        EnableMediaDrop = enableMediaDrop;
        Init(name, hint, defaultValue, visible, enabled, selected, customizedControlType, change);
    }

    public ValuePropertyFillClip(string id, string name, string hint, FillClip defaultValue, bool visible, bool enabled, bool selected, bool enableMediaDrop, string customizedControlType, ValuePropertyBase.ChangeEventHandler change)
    {
        ID = id;
        EnableMediaDrop = enableMediaDrop;
        Init(name, hint, defaultValue, visible, enabled, selected, customizedControlType, change);
    }
    #endregion

    /// <summary>
    /// Null equals only null; for two non-null clips only MarkIn decides, so clips with the same
    /// MarkIn and different other fields are equal.
    /// </summary>
    protected override bool Equal(FillClip value1, FillClip value2)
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
        if (value1.MarkIn == value2.MarkIn)
        {
            return true;
        }
        return false;
    }

    #region public Methods

    /// <summary>
    /// Reads and writes go through Value, so Value must be non-null; setting the current time again
    /// raises no OnChange.
    /// </summary>
    public MTime MarkIn
    {
        get { return Value.MarkIn; }
        set
        { 
            if (Value.MarkIn == value)
                return;

            Value.MarkIn = value;
            OnChange("MarkIn");
        }
    }

    /// <summary>
    /// Every assignment is stored, but only a non-null object raises OnChange, so clearing to null
    /// is silent.
    /// </summary>
    public IDbObject DroppedObject
    {
        get { return _droppedObject; }
        set
        {
            _droppedObject = value;
            if (value != null)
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

    /// <summary>
    /// Follows the DroppedObject pattern: null is stored without notification; NewGradientColor
    /// below does the same.
    /// </summary>
    public ISolidColorBrushParameterValue NewSolidColor
    {
        get { return _newSolidColor; }
        set
        {
            _newSolidColor = value;
            if (value != null)
                OnChange("NewSolidColor");
        }
    }

    public ILinearGradientBrushParameterValue NewGradientColor
    {
        get { return _newGradientColor; }
        set
        {
            _newGradientColor = value;
            if (value != null)
                OnChange("NewGradientColor");
        }
    }
    #endregion

    #region Private fields
    private IDbObject _droppedObject;
    private bool _enableMediaDrop;
    private ISolidColorBrushParameterValue _newSolidColor;
    private ILinearGradientBrushParameterValue _newGradientColor;
    #endregion
}
