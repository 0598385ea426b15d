/*
 * Stores an object id, parameter name, bool value and force-scene-change flag for setting a bool
 * scene parameter, and reports always-false flags, its public interface type and a quoted name.
 * Unlike most commands here, OnIsInitialized demands none of the inputs, so readiness does not
 * depend on what callers have set.
 */
using System;
using System.Windows.Forms;
using Braveren;
using Braveren.TaltaNia;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.TextFormatting;

[Serializable]
internal class CSetBoolParameterSceneCommand : CBaseTitleCommand, ISetBoolParameterSceneCommand
{
    /// <summary>
    /// All four inputs may still be null when the command reports ready. ParameterName is the only
    /// one a caller can set back to null.
    /// </summary>
    protected int? _ObjectId = null; // IN: nullable
    protected string _ParameterName = null; // IN
    protected bool? _ParameterValue = null; // IN: nullable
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
            return @"""Set Scene Bool Parameter""";
        }
    }

    public override string Description
    {
        get
        {
        return @"""Set Scene Bool Parameter""";
        }
    }

    public override Type GetPublicType()
    {
        return typeof(ISetBoolParameterSceneCommand);
    }

    public CSetBoolParameterSceneCommand() : base()
    {
    }

    unsafe public override bool OnCanDoEditTitle(ColorPair* iTitle)
    {
        return OnDoEditTitle(iTitle);
    }

    public override bool OnIsInitialized()
    {
        // Always true, so a command with no object id, name or value set still passes this check.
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

    public virtual bool ParameterValue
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
