/*
 * Holds the parameters for applying a transparency value. The constructor builds a fixed
 * OperatorId from three constant Guids. The Transparency setter supplies the only value that
 * readiness checks, and CalculateCRC adds that value to the base CRC.
 */
using Braveren.TaltaNia.Commands.Sequence;
using System.Security.Permissions;
using System;
using System.Runtime.InteropServices;
using vfcore;

[Serializable]
internal partial class ApplyTrackTransparencyCommand :
    BaseTrackEffectCommand,
    Braveren.TaltaNia.IApplyTrackTransparencyCommand
{
    public override bool ProvidesProgress
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return false; }
    }
    
    public override bool SubCommand
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return _isSub; }
    }
    
    public override bool ProtectDocumentVesion
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return false; }
    }

    public override string Name
    {
        get { return ("\"apply transparency\""); }
    }

    public override string Description
    {
        get { return ("\"apply transparency\""); }
    }

    public override Type GetPublicType()
    {
        return typeof(Braveren.TaltaNia.IApplyTrackTransparencyCommand);
    }

    protected double? _transparency;

    /// <summary>
    /// Set in the constructor from the three Guids declared there.
    /// </summary>
    protected Braveren.TaltaNia.OperatorId TransparencyPropertyOperatorID;

    public ApplyTrackTransparencyCommand()
    {
        Guid Timeline_Transparency_CategoryId = new Guid("{77A462EA-5EC3-43e2-B92B-ACFCB8E411E4}");
        Guid PropertyOperatorId = new Guid("{8A8C3277-8305-464c-8EF8-579FBD725580}");
        Guid Timeline_Transparency_UsageId = new Guid("{DE43A45F-212E-41fe-8FFB-0F0203D79579}");
        // The Guids are passed in usage, operator, category order, which differs from the order in
        // which they are declared above.
        TransparencyPropertyOperatorID = new Braveren.TaltaNia.OperatorId(Timeline_Transparency_UsageId, PropertyOperatorId, Timeline_Transparency_CategoryId);
    }
    
    public virtual double Transparency { set { _transparency = value; } }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        // Only the transparency is required, so TrackIndex and the clip index may stay unset.
        return _transparency != null;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool CalculateCRC(ref uint crc)
    {
        base.CalculateCRC(ref crc);
        // A null transparency and 0.0 both hash to 0.
        crc = DebugUtilFx.Core.CRC32.CalcCRC32(_transparency.GetHashCode(), crc);
        GC.KeepAlive(this);
        return true;
    }
}
