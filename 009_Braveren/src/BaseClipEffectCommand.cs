using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;

/// <summary>
/// The part that the commands on a source's effect lists share: which list they work on, and
/// whether it is the source's sub-effect list.
/// </summary>
[Serializable]
internal abstract class BaseClipEffectCommand : BaseSourceCommand
{
    public override bool ProvidesProgress
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return false; }
    }

    /// <summary>
    /// When true, the command works on the source's sub-effect list instead of its main list.
    /// </summary>
    protected bool _isSub;

    public override bool SubCommand
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return _isSub; }
        [param: MarshalAs(UnmanagedType.U1)]
        set { _isSub = value; }
    }

    public override bool ProtectDocumentVesion
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return false; }
    }

    /// <summary>
    /// The list of the source that the command works on: its effects, protocols or overrides.
    /// </summary>
    protected EffectUsage _listType;

    public virtual EffectUsage ListType
    {
        set { _listType = value; }
    }
}
