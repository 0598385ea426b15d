using System;
using System.Runtime.InteropServices;
using Braveren.AppFramework;
using Braveren.ElrenoServices;

	/// <summary>
	/// Removes all content from SMART Collection pins.
	/// Has option to reset settings to defaults.
	/// </summary>

	[Serializable]
	partial class SmartClearContentCommand : BaseSmartCommand, ISmartClearContentCommand
  {
    public SmartClearContentCommand()
		{
			// By default only the content is removed and the settings are left as they are.
			_resetSettings = false;
		}

#region IVFCommand  Members
		///	<summary>
		///	False - does not provide progress.
		///	</summary>
		public override bool ProvidesProgress
		{
			[return: MarshalAs(UnmanagedType.U1)]get { return false; }
		}

		///	<summary>
		///	False - Does not support grouping.
		///	</summary>
		public override bool SubCommand
		{
			[return: MarshalAs(UnmanagedType.U1)]get { return false; }
		}

		///	<summary>
		///	Can this command be used when the version is protected.
		///	</summary>
		public override bool ProtectDocumentVesion
		{
			[return: MarshalAs(UnmanagedType.U1)]get { return false; }
		}

		///	<summary>
		///	Name of the Command.
		///	</summary>
		public override string Name
		{
			get { return "\"Clear Smart Content\""; }
		}

		///	<summary>
		///	Description of the Command.
		///	</summary>
		public override string Description
		{
			get { return "\"Clear Smart Content\""; }
		}

		#endregion IVFCommand Members
		#region INGCommand Members
		///	<summary>
		///	Used by the public interface. Associates the internal object with the public interface name.
		///	</summary>
		///	<returns>The underlying public interface type</returns>
		public override Type GetPublicType()
		{
			return typeof(ISmartClearContentCommand);
		}

		#endregion INGCommand Members

#region ISmartClearContentCommand Members
		///	<summary>
		///	Set/reset whether the settings applied to the SMART Collection should also be cleared.
		///	</summary>
		public virtual bool ResetSettings
		{
			[param: MarshalAs(UnmanagedType.U1)]set { _resetSettings = value; }
		}

		#endregion ISmartClearContentCommand Members
		#region BaseSmartCommand
		[return: MarshalAs(UnmanagedType.U1)]
		 unsafe public override bool OnCanDoEditSmart(MetricPair *iNGCollection)
		{
			// The check performs the real edit, so the tracks are removed during the check as
			// well.
			return this.OnDoEditSmart(iNGCollection);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		 unsafe public override bool OnDoEditSmart(MetricPair *iNGCollection)
		{
			// The tracks are removed before the settings are reset; if the reset fails, the tracks
			// are already gone.
			if (!iNGCollection->RemoveAllTracks())
				return false;

			if (_resetSettings)
				return this.ApplyGloblalParameters(iNGCollection);
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool OnIsInitialized()
		{
			// Needs no input of its own; the target collection still comes from the base state
			// through IsInitialized.
			return true;
		}

		#endregion
		#region Locals
		bool _resetSettings;
		#endregion
	}
