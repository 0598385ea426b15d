/*
 * Command that removes the speed setting from a clip, with no options of its own beyond the
 * inherited indices.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.ElrenoServices;

	[Serializable]
	class CClipSpeedDeleteCommand : CBaseClipSpeedCommand, IClipSpeedDeleteCommand
	{
		public override bool ProvidesProgress { [return: MarshalAs(UnmanagedType.U1)]get { return false; } }
		public override bool SubCommand { [return: MarshalAs(UnmanagedType.U1)]get { return false; } }
		public override bool ProtectDocumentVesion { [return: MarshalAs(UnmanagedType.U1)]get { return false; } }

		public override string Name
		{
			// The returned name includes literal quote characters.
			get { return "\"Remove Speed\""; }
		}

		public override string Description
		{
			get { return "\"Remove Speed\""; }
		}

		#region INGCommand Members
		public override System.Type GetPublicType()
		{
			return typeof(IClipSpeedDeleteCommand);
		}
		#endregion

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool OnIsInitialized()
		{
			// Always ready: neither the clip nor the track index is checked here.
			return true;
		}

	}
