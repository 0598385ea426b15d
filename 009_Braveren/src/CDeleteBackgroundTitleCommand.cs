/*
 * Defines a delete-background edit on a title that takes no parameters. It reports no progress, is
 * not a sub-command and returns false for ProtectDocumentVesion. Because it holds no data,
 * OnIsInitialized is always true and the command is ready as soon as it is constructed. Whether it
 * can run on a given title is left to OnDoEditTitle.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;

[Serializable]
internal partial class CDeleteBackgroundTitleCommand : CBaseTitleCommand, IDeleteBackgroundTitleCommand
{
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
            return "\"Delete Background\"";
        }
    }
    public override string Description
    {
        get
        {
            return "\"Delete Background\"";
        }
    }

    public override Type GetPublicType()
    {
        return (typeof(IDeleteBackgroundTitleCommand));
    }
    public CDeleteBackgroundTitleCommand() : base()
    {
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override unsafe bool OnCanDoEditTitle(ColorPair* iTitle)
    {
        // Passes the same title pointer on and returns OnDoEditTitle's result unchanged.
        return OnDoEditTitle(iTitle);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        // With no parameters there is nothing to wait for.
        return true;
    }
}
