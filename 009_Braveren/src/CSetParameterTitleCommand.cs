/*
 * Collects an object id, parameter name, string value and force-scene-change flag to set a title
 * object's parameter, and reports always-false flags, its public interface type and a quoted name.
 * Unlike the bool and double scene parameter commands, it counts as ready only when the id, name
 * and value are all present.
 */
using System;
using System.Windows.Forms;
using Braveren;
using Braveren.TaltaNia;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.TextFormatting;

[Serializable]
internal class CSetParameterTitleCommand : CBaseTitleCommand, ISetParameterTitleCommand
{
    protected int? _ObjectId = null; // IN: nullable
    protected string _ParameterName = null; // IN
    /// <summary>
    /// The value is held as a string, so any text is accepted here and only null marks it missing.
    /// </summary>
    protected string _ParameterValue = null; // IN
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
            return @"""Set Title Object Parameter""";
        }
    }

    public override string Description
    {
        get
        {
        return @"""Set Title Object Parameter""";
        }
    }

    public override Type GetPublicType()
    {
        return typeof(ISetParameterTitleCommand);
    }

    public CSetParameterTitleCommand() : base()
    {
    }

    unsafe public override bool OnCanDoEditTitle(ColorPair* iTitle)
    {
        return OnDoEditTitle(iTitle);
    }

    public override bool OnIsInitialized()
    {
        // ForceSceneChange is optional. Setting ObjectId to 7 and ParameterName but leaving
        // ParameterValue null gives false until a non-null value string is assigned.
        return (
            _ParameterName != null &&
            _ParameterValue != null &&
            _ObjectId.HasValue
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

    public virtual string ParameterValue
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
