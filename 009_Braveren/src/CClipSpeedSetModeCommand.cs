/*
 * Command that sets a clip's speed mode, held in a nullable field until a mode is supplied.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.ElrenoServices;

	[Serializable]
	class CClipSpeedSetModeCommand : CBaseClipSpeedCommand, IClipSpeedSetModeCommand
	{
		/// <summary>
		/// Null until Mode is set, which is what OnIsInitialized tests.
		/// </summary>
		private SpeedMode? _speedMode;

		public override bool ProvidesProgress { [return: MarshalAs(UnmanagedType.U1)]get { return false; } }
		public override bool SubCommand { [return: MarshalAs(UnmanagedType.U1)]get { return false; } }
		public override bool ProtectDocumentVesion { [return: MarshalAs(UnmanagedType.U1)]get { return false; } }

		public override string Name
		{
			get { return "\"Set Speed Mode\""; }
		}

		public override string Description
		{
			get { return "\"Set Speed Mode\""; }
		}

		#region IVFCommand Members
		public override System.Type GetPublicType()
		{
			return typeof(IClipSpeedSetModeCommand);
		}
		#endregion

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool OnIsInitialized()
		{
			// Only the mode is required; the clip and track indices are not checked here.
			return (_speedMode.HasValue);
		}

		public virtual SpeedMode Mode
		{
			set { _speedMode = value; }
		}
	}
