using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Braveren.TaltaNia.AssetDb
{
	/// <summary>
	/// Native sink of the media database's change notifications: holds the asset database it was set
	/// up for and hands each notification to it as an AssetDbChanged event.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	internal struct AssetDbNotificationWrapper
	{
		private IntPtr _owner;
		private IntPtr _reserved;

		/// <summary>
		/// The callback given to the media database; static so that it outlives every session.
		/// </summary>
		internal static readonly FcNotifyProc NotifyProc = OnNotification;

		public void Setup(FileCenterAssetDb owner)
		{
			_owner = GCHandle.ToIntPtr(GCHandle.Alloc(owner));
			_reserved = IntPtr.Zero;
		}

		public void TearDown()
		{
			if (_owner != IntPtr.Zero)
			{
				GCHandle.FromIntPtr(_owner).Free();
				_owner = IntPtr.Zero;
			}
		}

		private static unsafe void OnNotification(IntPtr context, uint reason, IntPtr param)
		{
			((AssetDbNotificationWrapper*)context)->Notify(reason, (void*)param);
		}

		/// <summary>
		/// param is the GCHandle of the library's FcNotification; system tags are reported with their
		/// class id and plain name.
		/// </summary>
		public unsafe void Notify(uint reason, void* param)
		{
			if (_owner == IntPtr.Zero)
			{
				return;
			}
			FileCenterAssetDb owner = (FileCenterAssetDb)GCHandle.FromIntPtr(_owner).Target;
			FcNotification note = (FcNotification)GCHandle.FromIntPtr((IntPtr)param).Target;

			AssetDbChangedAction action;
			switch ((FcNotificationReason)reason)
			{
				case FcNotificationReason.StartUpCompleted: action = AssetDbChangedAction.StartUpCompleted; break;
				case FcNotificationReason.StartUpFailed: action = AssetDbChangedAction.StartUpFailed; break;
				case FcNotificationReason.ShutDownCompleted: action = AssetDbChangedAction.EndSessionCompleted; break;
				case FcNotificationReason.RecordAdded: action = AssetDbChangedAction.RecordAdded; break;
				case FcNotificationReason.RecordChanged: action = AssetDbChangedAction.RecordChanged; break;
				case FcNotificationReason.RecordDeleted: action = AssetDbChangedAction.RecordDeleted; break;
				case FcNotificationReason.TagAdded: action = AssetDbChangedAction.TagAdded; break;
				case FcNotificationReason.TagDeleted: action = AssetDbChangedAction.TagDeleted; break;
				case FcNotificationReason.TagRenamed: action = AssetDbChangedAction.TagRenamed; break;
				default: return;
			}

			string tagClass = null, tag = note.TagName, oldTagClass = null, oldTag = note.OldTagName;
			if (tag != null && SystemTagUtil.IsSystemTag(tag))
			{
				SystemTagUtil.UnwrapSystemTagName(note.TagName, out tagClass, out tag);
			}
			if (oldTag != null && SystemTagUtil.IsSystemTag(oldTag))
			{
				SystemTagUtil.UnwrapSystemTagName(note.OldTagName, out oldTagClass, out oldTag);
			}
			owner.RaiseEvent(new FileCenterAssetDbChangedEventArgs(action, new List<uint>(note.RecordIds), tag, tagClass, oldTag, oldTagClass));
		}
	}
}
