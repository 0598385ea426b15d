/*
 * Wraps a native cloud connector behind a lazily created, lock-guarded singleton whose members
 * forward through a pointer to native wrapper memory allocated in the private constructor.
 * Provider lists are built from a static map of list type to category and capability filter. File
 * transfer jobs accept only ULProvider instances and wrap the native job they get back. Shutdown
 * disposes the singleton, which destroys and frees the native wrapper and shuts down the native
 * connector, then clears it so the next Instance() builds a fresh one.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

using UnifiedLibrary;

namespace Braveren.ULServices {
	/// <summary>
	/// Holds the filter pair that CreateProviderList passes to native code as two uints.
	/// </summary>
	public class ProviderListSettings {

		public ProviderCategory	Category		= 0;
		public ProviderCapability	Capabilities	= 0;

		public ProviderListSettings(ProviderCategory cat, ProviderCapability cap) {
			Category = cat;
			Capabilities = cap;
		}
	};

	public partial class ULCloudConnectorService : IULSCloudConnector, IDisposable {

		/// <summary>
		/// Guarded by the lock on the type object in both Instance and Shutdown.
		/// </summary>
		private static IULSCloudConnector _instance = null;

		public virtual string Description {
			get { return "IULSCloudConnector"; }
		}

		public virtual unsafe int AppId {
			get { return _cloudConnectorWrp->AppId; }
			set { _cloudConnectorWrp->AppId = value; }
		}

		public virtual unsafe BraverenWebServiceServer ConnectionServer {
			get { return _cloudConnectorWrp->ConnectionServer; }
			set { _cloudConnectorWrp->ConnectionServer = value; }
		}

		public virtual unsafe bool InternetOnline {
			[return: MarshalAs(UnmanagedType.U1)]
			get { return _cloudConnectorWrp->InternetOnline; }
		}

		public virtual unsafe bool CloudManagerActive {
			[return: MarshalAs(UnmanagedType.U1)]
			get { return _cloudConnectorWrp->CloudManagerActive; }
		}

		public virtual unsafe IULSFileTransferJobQueue FileTransferJobQueue {
			// Each read builds a new managed wrapper around the native queue.
			get { return new ULFileTransferJobQueue(_cloudConnectorWrp->FileTransferJobQueue); }
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual unsafe bool InitCloudManager() {
			return _cloudConnectorWrp->InitCloudManager();
		}

		public virtual unsafe void ReleaseCloudManager() {
			_cloudConnectorWrp->ReleaseCloudManager();
		}

		public static IULSCloudConnector Instance() {
			// Locking on the type means concurrent first calls create only one instance.
			lock (typeof(ULCloudConnectorService)) {
				if (_instance == null) {
					_instance = new ULCloudConnectorService();
				}

				return _instance;
			}
		}

		public static void Shutdown() {
			lock (typeof(ULCloudConnectorService)) {
				if (_instance != null) {
					var disposable = _instance as IDisposable;
					if (disposable != null)
						disposable.Dispose();
        
					_instance = null;
				}
			}
		}


		/// <summary>
		/// Fixed at 100 and not read from the native side.
		/// </summary>
		public virtual int MaxTransferItemCount {
			get { return 100; }
		}

		/// <summary>
		/// Only websessions has an entry, so it is the only type for which CreateProviderList
		/// returns a list: video providers that support upload.
		/// </summary>
		public static readonly Dictionary<ProviderListTypes, ProviderListSettings> ProviderListSettingsMap = new Dictionary<ProviderListTypes,
			ProviderListSettings>() {
			{ ProviderListTypes.websessions, new ProviderListSettings(ProviderCategory.video, ProviderCapability.upload) }
		};

		private unsafe CULCloudConnectorWrapper* _cloudConnectorWrp = null;

		private unsafe ULCloudConnectorService() {
			// The 8-byte block is built in place, like the other wrappers, and freed if that throws.
			CULCloudConnectorWrapper* wrapper = (CULCloudConnectorWrapper*)global::Module1.@new(8UL);
			try {
				_cloudConnectorWrp = wrapper != null ? global::Module1.ConstructCloudConnectorWrapper(wrapper) : null;
			}
			catch {
				global::Module1.delete(wrapper, 8UL);
				throw;
			}
		}

		public virtual unsafe string AppVersion {
			get { return _cloudConnectorWrp->AppVersion; }
		}

		public virtual unsafe string Culture {
			get { return _cloudConnectorWrp->Culture; }
		}

		/// <summary>
		/// A new list with the filter of the list type, filled from the web service; null for a
		/// type that has no settings.
		/// </summary>
		public virtual unsafe IULSProviderList CreateProviderList(ProviderListTypes listType) {
			ProviderListSettings settings;
			if (!ProviderListSettingsMap.TryGetValue(listType, out settings))
				return null;
			// The enum values are cast to uint and handed to the native filter unchanged.
			return new ULProviderList(_cloudConnectorWrp->CreateProviderList((uint)settings.Category, (uint)settings.Capabilities));
		}

		public virtual unsafe IULSFileTransferJob CreateFileTransferJob(IULSProvider provider, FileTransferDirection direction) {
			// Only ULProvider carries the native interface, so any other IULSProvider
			// implementation yields null.
			ULProvider ulProvider = provider as ULProvider;
			if (ulProvider == null)
				return null;
			UnifiedLibrary.IULFileTransferJob* job = _cloudConnectorWrp->CreateFileTransferJob(ulProvider.GetUnmanagedInterface(), (UnifiedLibrary.FileTransferDirection)direction);
			return job != null ? new ULFileTransferJob(job) : null;
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			Deactivate();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private unsafe void Deactivate()
		{
			// The field is cleared before destruction, so a repeated Deactivate skips the destroy
			// and free. ShutdownCloudConnectorWrapper still runs on every call.
			CULCloudConnectorWrapper* ptr = _cloudConnectorWrp;
			_cloudConnectorWrp = null;
			if (ptr != null)
			{
				global::Module1.DestroyCloudConnectorWrapper(ptr);
				global::Module1.delete(ptr, 8UL);
			}
			global::Module1.ShutdownCloudConnectorWrapper();
			// KeepAlive keeps this object reachable until the native calls above have finished.
			GC.KeepAlive(this);
		}
	}
}
