using System;
using System.Runtime.InteropServices;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;

[Serializable]
internal class ReCalcSplitGraphCommand : BaseSplitGraphCommand, IReCalcSplitGraphCommand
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
        return typeof(IReCalcSplitGraphCommand);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override unsafe bool OnDoEditSequence(SequenceHandle* iSequence)
    {
        return true;
    }

    public virtual bool AddInsertInfo(Braveren.TaltaNia.Commands.Sequence.RecordInsertInfo info)
    {
        _insertInfos.Add(info);
        return true;
    }

    public virtual MTime CurrentTime
    {
        set { _currentTime = value; }
    }

    public virtual MTime Duration
    {
        set { _duration = value; }
    }

    public virtual bool DynamicSplitScreenFeatureEnable
    {
        set { _dynamicSplitScreenFeatureEnable = value; }
    }
}
