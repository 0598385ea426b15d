/*
 * Holds the inputs of an adjust-object title command and reports how the command presents itself
 * through always-false flags, a public interface type and a quoted display name. Callers set the
 * inputs through write-only properties. OnIsInitialized then tells whether the three required
 * inputs are present, and OnCanDoEditTitle gives the same answer OnDoEditTitle gives for the title
 * passed in.
 */
using System;
using System.Windows.Forms;
using Braveren;
using Braveren.TaltaNia;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.TextFormatting;

[Serializable]
internal class CAdjustObjectTitleCommand : CBaseTitleCommand, IAdjustObjectTitleCommand
{
    /// <summary>
    /// Each input starts null so OnIsInitialized can tell an input never set from one set to zero
    /// or false. Time, Shift and AltMode are not checked there and may stay null.
    /// </summary>
    protected double? _Time = null; // IN: nullable
    protected double? _CurrentX = null; // IN: nullable
    protected double? _CurrentY = null; // IN: nullable
    protected bool? _Shift = null; // IN: nullable
    protected bool? _AltMode = null; // IN: nullable
    protected HandleTypes? _HandleType = null; // IN: nullable

    public override bool ProvidesProgress
    {
        get { return false; }
    }

    public override bool SubCommand
    {
        get { return false; }
    }

    public override bool ProtectDocumentVesion
    {
        get { return false; }
    }

    public override string Name
    {
        get
        {
            // The verbatim literal doubles its quote marks, so the returned text carries the
            // quotes: Adjust Object inside a pair of quotation marks, 15 characters.
            return @"""Adjust Object""";
        }
    }

    public override string Description
    {
        get
        {
        return @"""Adjust Object""";
        }
    }

    public override Type GetPublicType()
    {
        return typeof(IAdjustObjectTitleCommand);
    }

    public CAdjustObjectTitleCommand() : base()
    {
    }

    /// <summary>
    /// Passes the same pointer on, so the can-do answer matches what OnDoEditTitle returns for that
    /// title.
    /// </summary>
    unsafe public override bool OnCanDoEditTitle(ColorPair* iTitle)
    {
        return OnDoEditTitle(iTitle);
    }

    public override bool OnIsInitialized()
    {
        // True only when CurrentX, CurrentY and HandleType all hold values; for example, setting
        // only CurrentX and CurrentY gives false.
        return (
            _CurrentX.HasValue &&
            _CurrentY.HasValue &&
            _HandleType.HasValue
        );
    }

    /// <summary>
    /// The setters take non-nullable values, so once an input is set it cannot be returned to null
    /// through its property.
    /// </summary>
    public virtual double Time
    {
        set
        {
            this._Time = value;
        }
    }

    public virtual double CurrentX
    {
        set
        {
            this._CurrentX = value;
        }
    }

    public virtual double CurrentY
    {
        set
        {
            this._CurrentY = value;
        }
    }

    public virtual bool Shift
    {
        set
        {
            this._Shift = value;
        }
    }

    public virtual bool AltMode
    {
        set
        {
            this._AltMode = value;
        }
    }

    public virtual HandleTypes HandleType
    {
        set
        {
            this._HandleType = value;
        }
    }
}
