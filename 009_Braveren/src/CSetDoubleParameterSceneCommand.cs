/*
 * Holds an object id, parameter name, double value and force-scene-change flag for setting a
 * double scene parameter, and reports always-false flags, its public interface type and a quoted
 * name. OnIsInitialized returns true whatever has been set, so it gives callers no signal about
 * missing inputs.
 */
using System;
using System.Windows.Forms;
using Braveren;
using Braveren.TaltaNia;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.TextFormatting;

[Serializable]
internal class CSetDoubleParameterSceneCommand : CBaseTitleCommand, ISetDoubleParameterSceneCommand
{
    protected int? _ObjectId = null; // IN: nullable
    protected string _ParameterName = null; // IN
    /// <summary>
    /// A nullable double keeps "never set" apart from 0.0, since assigning any double, NaN
    /// included, makes HasValue true.
    /// </summary>
    protected double? _ParameterValue = null; // IN: nullable
    protected bool? _ForceSceneChange = null; // IN: nullable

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
            return @"""Set Scene Double Parameter""";
        }
    }

    public override string Description
    {
        get
        {
        return @"""Set Scene Double Parameter""";
        }
    }

    public override Type GetPublicType()
    {
        return typeof(ISetDoubleParameterSceneCommand);
    }

    public CSetDoubleParameterSceneCommand() : base()
    {
    }

    unsafe public override bool OnCanDoEditTitle(ColorPair* iTitle)
    {
        return OnDoEditTitle(iTitle);
    }

    public override bool OnIsInitialized()
    {
        // Returns true unconditionally; with only ParameterValue set to 1.5, for example, the
        // command still reports ready.
        return (
            true
        );
    }

    public virtual int ObjectId
    {
        set
        {
            this._ObjectId = value;
        }
    }

    public virtual string ParameterName
    {
        set
        {
            this._ParameterName = value;
        }
    }

    public virtual double ParameterValue
    {
        set
        {
            this._ParameterValue = value;
        }
    }

    public virtual bool ForceSceneChange
    {
        set
        {
            this._ForceSceneChange = value;
        }
    }
}
