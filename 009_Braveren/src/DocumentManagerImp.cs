/*
 * Holds the value types for command contexts and brush parameters. DocumentCommandContext treats a
 * command's reach as a set of document ids. The ids are the keys of a dictionary whose values are
 * always null. Its set operations build new contexts and change neither operand, except that a
 * union or difference with an empty context hands back this instance. The two brush classes are
 * serializable holders: a solid colour of four bytes, and a linear gradient of an angle, a colour
 * list, a position list and a fill spread.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;

/// <summary>
/// The uint constructor gives a context of one document, and the parameterless one gives an empty
/// context that holds no id.
/// </summary>
[Serializable]
class DocumentCommandContext : CommandContext
{
    public DocumentCommandContext(uint docId)
    {
        _values = new Dictionary<uint, object>();
        _values.Add(docId, null);
    }

    public DocumentCommandContext()
    {
        _values = new Dictionary<uint,object>();
    }

    public override bool IsEmpty
    {
        get
        {
            // Counting values matches counting keys, since every key is stored with a null value.
            return _values.Values.Count == 0;
        }
    }

    /// <summary>
    /// With this {1,2} and other {2,3}, the result is a new context {1,2,3}. A non-empty other must
    /// be a DocumentCommandContext, as it is cast to one. An empty other returns this instance
    /// itself, not a copy.
    /// </summary>
    public override CommandContext UnionWith(CommandContext other)
    {
        if (other.IsEmpty)
            return this;

        DocumentCommandContext result = new DocumentCommandContext();

        foreach (uint i in _values.Keys)
            result._values[i] = null;

        foreach (uint i in ((DocumentCommandContext)other)._values.Keys)
            result._values[i] = null;

        return result;
    }

    public override CommandContext IntersectWith(CommandContext other)
    {
        // Intersecting with an empty context returns a new empty context.
        if (other.IsEmpty)
            return new DocumentCommandContext();

        // Keeps only this context's ids that other also holds, so {1,2} with {2,3} gives {2}.
        DocumentCommandContext result = new DocumentCommandContext();

        foreach (uint i in _values.Keys)
        {
            if (((DocumentCommandContext)other)._values.ContainsKey(i))
                result._values[i] = null;
        }
        return result;
    }

    /// <summary>
    /// This context's ids that other lacks, so {1,2} except {2,3} gives {1}. With an empty other,
    /// this same instance comes back.
    /// </summary>
    public override CommandContext ExceptWith(CommandContext other)
    {
        if (other.IsEmpty)
            return this;

        DocumentCommandContext result = new DocumentCommandContext();

        foreach (uint i in _values.Keys)
        {
            if (!((DocumentCommandContext)other)._values.ContainsKey(i))
                result._values[i] = null;
        }
        return result;
    }

    /// <summary>
    /// True at the first id both contexts hold. False whenever other is empty, even if this context
    /// is not.
    /// </summary>
    [return: MarshalAs(UnmanagedType.I1)]
    public override bool Overlaps(CommandContext other)
    {
        if (other.IsEmpty)
            return false;

        foreach (uint i in _values.Keys)
        {
            if (((DocumentCommandContext)other)._values.ContainsKey(i))
                return true;
        }

        return false;
    }

    [return: MarshalAs(UnmanagedType.I1)]
    public override bool IsSubsetOf(CommandContext other)
    {
        if (other.IsEmpty)
            return false;

        foreach (uint i in ((DocumentCommandContext)other)._values.Keys)
        {
            if (!_values.ContainsKey(i))
                return false;
        }
        return true;
    }

    public override int GetHashCode()
    {
        return _values.GetHashCode();
    }

    /// <summary>
    /// Compares the ids as sets, so {1,2} equals {2,1}, while {1,2} and {1,3} differ although their
    /// counts match. Two empty contexts are equal whatever their types. A non-empty context can
    /// equal only a DocumentCommandContext.
    /// </summary>
    [return: MarshalAs(UnmanagedType.I1)]
    public override bool Equals(CommandContext other)
    {
        if (object.ReferenceEquals(this, other))
            return true;

        if (this.IsEmpty != other.IsEmpty)
            return false;

        if (this.IsEmpty)
            return true;

        DocumentCommandContext pOther = other as DocumentCommandContext;

        if (pOther == null)
            return false;

        bool result = true;
        // Equal counts, together with every id of this context being found in other, make the two
        // key sets the same, because dictionary keys are distinct.
        if (this._values.Count != pOther._values.Count)
        {
            result = false;
        }
        else
        {
             foreach (uint i in _values.Keys)
             {
                 if (!((DocumentCommandContext)other)._values.ContainsKey(i))
                 {
                     result = false;
                     break;
                 }
             }
        }

        return result;
    }

    /// <summary>
    /// Only the keys carry meaning; each value is null.
    /// </summary>
    private Dictionary<uint, object> _values;
}


/// <summary>
/// Each colour channel is a byte that stays 0 until set. The constructor fixes the type to
/// SolidColorBrush.
/// </summary>
[Serializable]
class SolidColorBrushParameterValue : ISolidColorBrushParameterValue
{
    public SolidColorBrushParameterValue()
    {
        this._type = ParameterTypes.SolidColorBrush;
    }
    public virtual ParameterTypes Type
    {
        get
        {
            return _type;
        }
    }
    public virtual byte ColorA
    {
        set
        {
            _colorA = value;
        }
        get
        {
            return _colorA;
        }
    }
    public virtual byte ColorR   
    {
        set
        {
            _colorR = value;
        }
        get
        {
            return _colorR;
        }
    }
    public virtual byte ColorG
    {
        set
        {
            _colorG = value;
        }
        get
        {
            return _colorG;
        }
    }
    public virtual byte ColorB
    {
        set
        {
            _colorB = value;
        }
        get
        {
            return _colorB;
        }
    }
    public virtual FillSpreadTypes FillSpreadType
    {
        set 
        { 
            //ignore the value by the moment
        }
        get 
        { 
            // Since the Background and Foreground have no border, Fill Spread Type is not applicable
            return FillSpreadTypes.None; 
        }
    }
    public virtual string Description
    {
        get 
        { 
            return "SolidColorBrushParameterValue"; 
        }
    }

    ParameterTypes _type;
    byte _colorA;
    byte _colorR;
    byte _colorG;
    byte _colorB;
}


/// <summary>
/// The constructor fixes the type to LinearGradientBrush. Angle starts at 0, and both lists stay
/// null until they are set.
/// </summary>
[Serializable]
class LinearGradientBrushParameterValue : ILinearGradientBrushParameterValue
{
    public LinearGradientBrushParameterValue()
    {
        this._type = ParameterTypes.LinearGradientBrush;
    }

    public virtual ParameterTypes Type
    {
        get
        {
            return _type;
        }
    }
    public virtual double Angle
    {
        set
        {
            _angle = value;
        }
        get
        {
            return _angle;
        }        
    } 
    /// <summary>
    /// The setter keeps the list it is given rather than a copy, so later changes its caller makes
    /// to that list show here.
    /// </summary>
    public virtual IList<ISolidColorBrushParameterValue> Colors
    {
        set
        {
             _colors = value;
        }
        get
        {
             return _colors;
        }        
    } 
    public virtual IList<double> ColorPositionPercents
    {
        set
        {
            _colorPositionPercents = value;
        }
        get
        {
            return _colorPositionPercents;
        }
    } 
    public virtual FillSpreadTypes FillSpreadType
    {
        set
        {
             _fillSpreadType = value;
        }
        get
        {
             return _fillSpreadType;
        }        
    } 
    public virtual string Description
    {
        get 
        { 
            return "LinearGradientBrushParameterValue"; 
        }
    }

    ParameterTypes _type;
    double _angle;
    IList<ISolidColorBrushParameterValue> _colors;
    IList<double> _colorPositionPercents;
    FillSpreadTypes _fillSpreadType;
}
