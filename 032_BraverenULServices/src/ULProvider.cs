/*
 * Manages a native provider wrapper allocated in either constructor, from an existing wrapper or
 * from a raw provider interface. Properties forward to that wrapper, GetUnmanagedInterface exposes
 * its inner interface to CreateFileTransferJob, and Dispose destroys and frees it once.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

using UnifiedLibrary;

namespace Braveren.ULServices {
	public class ULProvider : IULSProvider, IDisposable {

		public virtual unsafe int ID {
			get { return _providerWrp->ID; }
		}

		public virtual unsafe string Name {
			get { return _providerWrp->Name; }
		}

		public virtual unsafe UInt32 Capabilities {
			get { return _providerWrp->Capabilities; }
		}

		public virtual unsafe int AppId {
			get { return _providerWrp->AppId; }
		}

		internal unsafe ULProvider(CULProviderWrapper* providerWrp) {

			// A null input is rejected before allocating, so there is nothing to free.
			if (providerWrp == null) {
				throw new Exception("Attempted to create ULProvider with NULL wrapper");
			}

			// If construction throws, the block is freed and the exception rethrown, so no
			// allocation is left behind.
			CULProviderWrapper* wrapper = (CULProviderWrapper*)global::Module1.@new(16UL);
			try {
				_providerWrp = wrapper != null ? global::Module1.ConstructProviderWrapper(wrapper, providerWrp) : null;
			}
			catch {
				global::Module1.delete(wrapper, 16UL);
				throw;
			}
		}

		internal unsafe ULProvider(UnifiedLibrary.IULProvider* provider) {

			if (provider == null) {
				throw new Exception("Attempted to create ULProvider with NULL interface");
			}

			CULProviderWrapper* wrapper = (CULProviderWrapper*)global::Module1.@new(16UL);
			try {
				_providerWrp = wrapper != null ? global::Module1.ConstructProviderWrapper(wrapper, provider) : null;
			}
			catch {
				global::Module1.delete(wrapper, 16UL);
				throw;
			}
		}

		internal unsafe UnifiedLibrary.IULProvider* GetUnmanagedInterface() {
			// Returns the wrapper's inner interface pointer, which stays valid only until this
			// object is disposed.
			return (UnifiedLibrary.IULProvider*)_providerWrp->_provider;
		}

		private unsafe CULProviderWrapper* _providerWrp = null;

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
			// The field is cleared first, so a second Dispose does nothing.
			var ptr = _providerWrp;
			_providerWrp = null;
			if (ptr != null)
			{
				CULProviderWrapper* ptr2 = ptr;
				global::Module1.DestroyProviderWrapper(ptr2);
				global::Module1.delete(ptr2, 16UL);
			}
		}
	}
}
