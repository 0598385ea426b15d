/*
 * A serializable sequence command that holds one split-screen shape to add, handed in through the
 * write-only AddGraph property. It reports no progress, is not a sub-command, leaves the document
 * version unprotected, and names IAddSplitGraphCommand as its public type, taking its shape
 * helpers from BaseSplitGraphCommand.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;

[Serializable]
internal class AddSplitGraphCommand : BaseSplitGraphCommand, IAddSplitGraphCommand
{
    /// <summary>
    /// Null until AddGraph is set; nothing here reads it back.
    /// </summary>
    private SplitGraph _graph;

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
        return typeof(IAddSplitGraphCommand);
    }

    public virtual SplitGraph AddGraph
    {
        set
        {
            _graph = value;
        }
    }
}
