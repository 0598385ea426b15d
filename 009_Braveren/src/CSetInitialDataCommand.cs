using System;
using Braveren.TaltaNia;
using Braveren.AppFramework;

#region CSetInitialDataCommand
/// <summary>
/// set Command Init data
/// </summary>
[Serializable]
class  CSetInitialDataCommand : BaseSingleObjectCommand, ISetInitialDataCommand
{
    /// <summary>
    /// Stored by the setter only; this command exposes no getter for it.
    /// </summary>
    string _data;

    /// <summary>
    /// no progress
    /// </summary>
    public override bool ProvidesProgress
    {
        get{ return false;}
    }
    bool _isSubcommand;
    /// <summary>
    /// if you set this flag to true, the consumer must ctor command with session command id
    /// Subcommand could only work with top level command together.
    /// </summary>
    public override bool SubCommand
    {
        get { return _isSubcommand; }
    }

    /// <summary>
    /// Returns false, so running this command does not protect the document version.
    /// </summary>
    public override bool ProtectDocumentVesion
    {
        get{ return false;}
    }

    /// <summary>
    /// get the command name
    /// </summary>
    public override string Name
    {
        get { return "\"Set Initial Data\""; }
    }

    /// <summary>
    /// get the Command description
    /// </summary>
    public override string Description
    {
        get { return "\"Set Initial Data\""; }
    }
    

    /// <summary>
    /// get the command public type
    /// </summary>
    public override Type GetPublicType()
    {
        return typeof (ISetInitialDataCommand);
    }

    /// <summary>
    /// ctor
    /// </summary>
    public CSetInitialDataCommand() 		
    {
        _isSubcommand = false;
    }


    #region ISetInitialDataCommand Members

    /// <summary>
    /// Gets if all necessary parameters has been set
    /// </summary>
    /// <returns>True</returns>
    public override bool IsInitialized
    {
        // Always reports initialised, since there are no required parameters.
        get { return true; }
    }

    /// <summary>
    /// Set initial data
    /// </summary>
    public virtual string InitialData
    {
        set { _data = value; }
    }

    /// <summary>
    /// Set subcommand flag
    /// </summary>
    public virtual bool IsSubcommand
    {
        set { _isSubcommand = value; }
    }

    /// <summary>
    /// Set the source whose nested objects get the data
    /// </summary>
    public new virtual ID TargetObjectId
    {
        set { _idTargetObject = value as NGID; }
    }

    // The native part of the edit, applied to the command's target object.
    public unsafe override CPNGObject* OnCanDoEdit(CPNGObject* p0, CPNGObject* cpTarget) { return OnDoEdit(p0, cpTarget); }
    public unsafe override CPNGObject* OnDoEdit(CPNGObject* p0, CPNGObject* cpTarget) { return vfcore.NativeEdit.Apply(this, cpTarget) ? cpTarget : null; }


    #endregion




    #region ISimulateAbsolute Members

    /// <summary>
    /// Specifies whether or not this command is handling SimulateAbsolute... it's the only way to be sure.
    /// </summary>
    public override bool OnIsSimulateAbsolute()
    {
        // Returns true, claiming this command handles absolute simulation itself.
        return true;
    }

    #endregion
}
#endregion CSetInitialDataCommand
