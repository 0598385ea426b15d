/*
 * Holds a transparency value for a track effect command. Its constructor builds the operator id
 * that addresses the transparency parameter from three fixed GUIDs. Readiness needs only the
 * transparency value, and CalculateCRC folds that value into the checksum after the base has added
 * its own.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using Braveren.AppFramework;
using Braveren.AppFramework.WinToolsExtensions;
using Braveren.TaltaNia;


[Serializable]
internal class DeleteTrackTransparencyCommand : BaseTrackEffectCommand, IDeleteTrackTransparencyCommand
{
	// mandatory
	protected double? _transparency;
	protected OperatorId TransparencyPropertyOperatorID;

	#region Overrides
	public override Boolean ProvidesProgress { get { return false; } }
	public override Boolean SubCommand { get { return _isSub; } }
	public override Boolean ProtectDocumentVesion { get { return false; } }
	#endregion

	#region BaseCommand Members
	public override string Name { get { return "\"delete transparency\""; } }
	public override string Description { get { return "\"delete transparency\""; } }
	#endregion

	#region RemoteObjectBase
	public override Type GetPublicType() { return typeof (IDeleteTrackTransparencyCommand); }
	#endregion


	public DeleteTrackTransparencyCommand()
	{
		Guid kLumaKeyEffect = new Guid("{77A462EA-5EC3-43e2-B92B-ACFCB8E411E4}");
		Guid kAvbaseUIDescriptionID = new Guid("{8A8C3277-8305-464c-8EF8-579FBD725580}");
		Guid kAvbaseParameterOperatorID = new Guid("{DE43A45F-212E-41fe-8FFB-0F0203D79579}");

		TransparencyPropertyOperatorID = new OperatorId(kAvbaseParameterOperatorID, kAvbaseUIDescriptionID, kLumaKeyEffect);
	}

	#region Inherited Methods
	public override bool OnIsInitialized()
	{
		// This check does not call the base's OnIsInitialized, so only the transparency value
		// decides readiness.
		return _transparency.HasValue;
	}

	public override Boolean CalculateCRC(ref UInt32 crc)
	{
		base.CalculateCRC(ref crc);
		// The double's hash code is cast to uint and mixed into the running crc. An unset value
		// hashes as 0.0, the GetValueOrDefault default.
		crc = Crc.ApplyDWORD((uint)_transparency.GetValueOrDefault().GetHashCode(), crc);
		GC.KeepAlive(this);
		return true;
	}
	#endregion

	#region Public Methods
	public virtual double Transparency
	{
		set
		{
			_transparency = value;
		}
	}
	#endregion
}
