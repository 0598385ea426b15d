/*
 * Command that sets a clip's playback speed around an anchor position, and is ready only once both
 * values are supplied.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.ElrenoServices;

	[Serializable]
	class CClipSpeedSetSpeedCommand : CBaseClipSpeedCommand, IClipSpeedSetSpeedCommand
	{
		/// <summary>
		/// Both values are nullable, so a missing one can be detected.
		/// </summary>
		private Braveren.TaltaNia.MTime? _anchorPosition;
		private double? _speed;

		public override bool ProvidesProgress { [return: MarshalAs(UnmanagedType.U1)]get { return false; } }
		public override bool SubCommand { [return: MarshalAs(UnmanagedType.U1)]get { return false; } }
		public override bool ProtectDocumentVesion { [return: MarshalAs(UnmanagedType.U1)]get { return false; } }

		public override string Name
		{
			get { return "\"Set Speed\""; }
		}

		public override string Description
		{
			get { return "\"Set Speed\""; }
		}

		#region INGCommand Members
		public override System.Type GetPublicType()
		{
			return typeof(IClipSpeedSetSpeedCommand);
		}
		#endregion

		#region IClipSpeedSetSpeedCommand Members
		public virtual MTime AnchorPosition
		{
			set { _anchorPosition = value; }
		}

		public virtual double Speed
		{
			set { _speed = value; }
		}

		#endregion IClipSpeedSetSpeedCommand Members

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool OnIsInitialized()
		{
			// Requires both the speed and the anchor; the clip and track indices are not checked
			// here.
			return (_speed.HasValue && _anchorPosition.HasValue);
		}

	}
