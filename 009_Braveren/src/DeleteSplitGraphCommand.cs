/*
 * A serializable sequence command that carries the index of a split-screen shape to delete, set
 * through the write-only DeleteGraphIndex property. It reports no progress, no sub-command and no
 * document-version protection, and names IDeleteSplitGraphCommand as its public type, inheriting
 * the shape helpers of BaseSplitGraphCommand.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;

[Serializable]
internal class DeleteSplitGraphCommand : BaseSplitGraphCommand, IDeleteSplitGraphCommand
{
    /// <summary>
    /// Starts at 0, so a command whose DeleteGraphIndex was never set names index 0.
    /// </summary>
    private int _index;

    public override bool ProvidesProgress
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            return false;
        }
    }

    public override bool SubCommand
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            return false;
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
        return typeof(IDeleteSplitGraphCommand);
    }

    public virtual int DeleteGraphIndex
    {
        set
        {
            _index = value;
        }
    }
}
