/*
 * Abstract sequence command that adds a settable sub-command flag, stored in _IsSub and false
 * after construction.
 */
using System;
using Braveren.TaltaNia;
using System.Security.Permissions;
using System.Runtime.InteropServices;

[Serializable]
internal abstract class BaseSequenceSubCommand:
    BaseSequenceCommand
{
    protected bool _IsSub;
    
    public override bool SubCommand
    {
        [param: MarshalAs(UnmanagedType.U1)]
        set { _IsSub = value; }
    }
    
    public BaseSequenceSubCommand()
    {
        _IsSub = false;
    }
}
