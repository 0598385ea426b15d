/*
 * Command that applies a speed effect to one clip. Its write-only setters record each option in a
 * nullable field, so unset options stay null. The command counts as ready once clip, track and
 * mode are set.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.ElrenoServices;

	[Serializable]
	class CClipSpeedApplyEffectCommand : CBaseClipSpeedCommand, IClipSpeedApplyEffectCommand
	{
		public override bool ProvidesProgress { [return: MarshalAs(UnmanagedType.U1)]get { return false; } }
		public override bool SubCommand { [return: MarshalAs(UnmanagedType.U1)]get { return false; } }
		public override bool ProtectDocumentVesion { [return: MarshalAs(UnmanagedType.U1)]get { return false; } }

		public override string Name
		{
			// The returned name includes literal quote characters.
			get { return "\"Apply Speed Effect\""; }
		}

		public override string Description
		{
			get { return "\"Apply Speed Effect\""; }
		}

		#region INGCommand Members
		public override System.Type GetPublicType()
		{
			return typeof(IClipSpeedApplyEffectCommand);
		}
		#endregion

		#region IClipSpeedCommand member
		/// <summary>
		/// Each option below is nullable, so leaving it unset is kept distinct from its default
		/// value.
		/// </summary>
		private Braveren.TaltaNia.MTime? _anchorPosition;
		public virtual Braveren.TaltaNia.MTime AnchorPosition
		{
			set { _anchorPosition = value; }
		}
		private double? _speed;
		public virtual double Speed
		{
			set { _speed = value; }
		}
		private Braveren.TaltaNia.SpeedMode? _speedMode;
		public virtual Braveren.TaltaNia.SpeedMode Mode
		{
			set { _speedMode = value; }
		}
		private bool? _reverse;
		public virtual bool Reverse
		{
			[param: MarshalAs(UnmanagedType.U1)] set	{ _reverse = value; }
		}
		private bool? _smooth;
		public virtual bool Smooth
		{
			[param: MarshalAs(UnmanagedType.U1)] set	{ _smooth = value; }
		}
		private bool? _holdPitch;
		public virtual bool HoldPitch
		{
			[param: MarshalAs(UnmanagedType.U1)] set	{ _holdPitch = value; }
		}
		#endregion

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool OnIsInitialized()
		{
			// Requires the clip index, the track index and the speed mode; speed, anchor, reverse,
			// smooth and hold pitch may be left unset.
			return (_clipIndex.HasValue && _trackIndex.HasValue && _speedMode.HasValue);
		}
	}
