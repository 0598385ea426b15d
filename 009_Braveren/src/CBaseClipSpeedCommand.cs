/*
 * Base for clip speed commands, holding the track and clip indices that the derived commands set
 * and routing the "can do" check through the actual edit.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.ElrenoServices;

	[Serializable]
	abstract class CBaseClipSpeedCommand : BaseSequenceCommand, IClipSpeedCommand
	{
		/// <summary>
		/// Nullable fields, so an index that was never set can be told apart from index 0.
		/// </summary>
		protected uint? _trackIndex; 
		protected uint? _clipIndex;

		#region ISequenceCommand Members

		[return: MarshalAs(UnmanagedType.U1)]
		unsafe public override bool OnCanDoEditSequence(SequenceHandle *iSequence)
		{
			// The check performs the same work as the edit itself.
			return this.OnDoEditSequence(iSequence);
		}

		#endregion ISequenceCommand Members

		public virtual uint ClipIndex
		{
			set { _clipIndex = value; }
		}

		public virtual uint TrackIndex
		{
			set { _trackIndex = value; }
		}
	}
