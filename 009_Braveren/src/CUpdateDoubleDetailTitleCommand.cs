/*
 * Holds a detail id, a parameter name and a double value, each set through a write-only property.
 * It counts as initialized only once all three have been set, and it provides no progress, is not
 * a sub-command and does not protect the document version.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;

[Serializable]
internal partial class CUpdateDoubleDetailTitleCommand : CBaseTitleCommand, IUpdateDoubleDetailTitleCommand
{
    public override bool ProvidesProgress { get { return false; } }
    public override bool SubCommand { get { return false; } }
    public override bool ProtectDocumentVesion { get { return false; } }
    public override string Name { get { return "\"Update Double Detail\""; } }
    public override string Description { get { return "\"Update Double Detail\""; } }

    /// <summary>
    /// These are nullable so that OnIsInitialized can tell a value that was never set from a set
    /// value such as 0 or 0.0.
    /// </summary>
    protected Nullable<int> _DetailId = null;
    protected string _ParameterName = null;
    protected Nullable<double> _ParameterValue = null; 

    public override Type GetPublicType()
    {
        return typeof(IUpdateDoubleDetailTitleCommand);
    }

    public CUpdateDoubleDetailTitleCommand()
    {
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override unsafe bool OnCanDoEditTitle(vfcore.ColorPair* iTitle)
    {
        // The can-edit check gives back whatever OnDoEditTitle returns for the same title pointer.
        return OnDoEditTitle(iTitle);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        return _DetailId != null &&
        _ParameterName != null &&
        _ParameterValue != null;
    }

    public virtual int DetailId
    {
        set
        {
            _DetailId = value;
        }
    }
    public virtual string ParameterName
    {
        set
        {
            _ParameterName = value;
        }
    }
    public virtual double ParameterValue
    {
        set
        {
            _ParameterValue = value;
        }
    }

}
