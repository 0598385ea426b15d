/*
 * Command that sets a clip's reverse, smooth and hold-pitch flags. Each flag is nullable, so any
 * subset can be supplied and the rest stay unset.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.ElrenoServices;

	[Serializable]
	class CClipSpeedSetOptionsCommand : CBaseClipSpeedCommand, IClipSpeedSetOptionsCommand
	{
		/// <summary>
		/// Null means the flag was not supplied.
		/// </summary>
		private bool? _reverse;
		private bool? _smooth;
		private bool? _holdPitch;

		public override bool ProvidesProgress { [return: MarshalAs(UnmanagedType.U1)]get { return false; } }
		public override bool SubCommand { [return: MarshalAs(UnmanagedType.U1)]get { return false; } }
		public override bool ProtectDocumentVesion { [return: MarshalAs(UnmanagedType.U1)]get { return false; } }

		public override string Name
		{
			get { return "\"Set Speed Options\""; }
		}

		public override string Description
		{
			get { return "\"Set Speed Options\""; }
		}

		#region INGCommand Members
		public override System.Type GetPublicType()
		{
			return typeof(IClipSpeedSetOptionsCommand);
		}
		#endregion

		#region IClipSpeedSetOptionsCommand Members
		public virtual bool Reverse
		{
			[param: MarshalAs(UnmanagedType.U1)] set	{ _reverse = value; }
		}
		public virtual bool Smooth
		{
			[param: MarshalAs(UnmanagedType.U1)] set	{ _smooth = value; }
		}
		public virtual bool HoldPitch
		{
			[param: MarshalAs(UnmanagedType.U1)] set	{ _holdPitch = value; }
		}
		#endregion IClipSpeedSetOptionsCommand Members

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool OnIsInitialized()
		{
			// Ready when at least one flag is set, for example only Smooth = true.
			return (_reverse.HasValue || _smooth.HasValue || _holdPitch.HasValue);
		}
	}
