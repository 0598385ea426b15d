using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using Braveren.AppFramework;
using Braveren.ElrenoServices;

	/// <summary>
	/// Removes storyboards and SMART Collections from the specified SMART Collection.
	/// </summary>

	[Serializable]
	class SmartDeleteCommand : BaseSmartCommand, ISmartDeleteCommand
	{
		public SmartDeleteCommand()
		{
		}

        #region IVFCommand Members
		/// <summary>
		/// False - does not provide progress.
		/// </summary>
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

		/// <summary>
		/// Can this command be used when protecting the version.
		/// </summary>
		public override bool ProtectDocumentVesion
		{
			[return: MarshalAs(UnmanagedType.U1)]get { return false; }
		}

		///	<summary>
		///	Name of the Command.
		///	</summary>
		public override string Name
		{
			get { return "\"Delete objects\""; }
		}

		///	<summary>
		///	Description of the Command.
		///	</summary>
		public override string Description
		{
			get { return "\"Delete objects from SmartCollection\""; }
		}
		#endregion

		#region INGCommand Members
		///	<summary>
		///	Used by the public interface. Associates the internal object with the public interface name.
		///	</summary>
		///	<returns>The underlying public interface type</returns>
		public override Type GetPublicType()
		{
			return typeof(ISmartDeleteCommand);
		}

		#endregion
  #region ISmartDeleteCommand Members
  /// <summary>
  /// Indices build up across ObjectIndices assignments, and duplicates are kept.
  /// </summary>
  protected readonly List<uint> _removeList = new List<uint>();
  
		///	<summary>
		///	Set the linear indices of the SMARTCollection child track to delete.
		///	</summary>
		public virtual uint[] ObjectIndices
		{
			set
			{
				// Assigning null throws on Length, and every assignment adds to the list rather
				// than replacing it.
				for (int i = 0; i < value.Length; i++) 
					_removeList.Add(value[i]);
				// Kept in ascending order so RemoveTracksByIndices always receives the indices
				// sorted.
				_removeList.Sort();
			}
		}

		#endregion ISmartDeleteCommand Members

		#region BaseSmartCommand
		[return: MarshalAs(UnmanagedType.U1)]
		 unsafe public override bool OnCanDoEditSmart(MetricPair *iNGCollection)
		{
			// The check performs the real deletion, so tracks are removed during the check as
			// well.
			return this.OnDoEditSmart(iNGCollection);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		 unsafe public override bool OnDoEditSmart(MetricPair *iNGCollection)
		{
			return iNGCollection->RemoveTracksByIndices(_removeList);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool OnIsInitialized()
		{
			// At least one index must be given.
			return _removeList.Count > 0 ? true : false;
		}
		#endregion
  }
