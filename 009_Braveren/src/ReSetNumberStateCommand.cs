/*
 * A serializable sequence command that, unlike its sibling commands, reports itself as a
 * sub-command once IsSubCommand has been set to true, and carries a place-holder flag that can be
 * read back. Both flags start false in the constructor; it reports no progress, leaves the
 * document version unprotected and names IReSetNumberStateCommand as its public type.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;

[Serializable]
internal class ReSetNumberStateCommand : BaseSplitGraphCommand, IReSetNumberStateCommand
{
    private bool _isSubCommand;
    private bool _isPlaceHolderRecord;

    public override bool ProvidesProgress
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Returns whatever IsSubCommand last stored, false by default.
    /// </summary>
    public override bool SubCommand
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            return _isSubCommand;
        }
    }

    public override bool ProtectDocumentVesion
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            return false;
        }
    }

    public override string Name
    {
        get
        {
            return "\"\"";
        }
    }

    public override string Description
    {
        get
        {
            return "\"\"";
        }
    }

    public override Type GetPublicType()
    {
        return typeof(IReSetNumberStateCommand);
    }

    public ReSetNumberStateCommand()
        : base()
    {
        _isSubCommand = false;
        _isPlaceHolderRecord = false;
    }

    public virtual bool IsSubCommand
    {
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            _isSubCommand = value;
        }
    }

    /// <summary>
    /// The one flag here that callers can also read back; false until set.
    /// </summary>
    public virtual bool IsPlaceHolderRecord
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            return _isPlaceHolderRecord;
        }
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            _isPlaceHolderRecord = value;
        }
    }
}
