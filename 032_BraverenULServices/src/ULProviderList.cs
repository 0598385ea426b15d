using System;
using System.Runtime.InteropServices;

namespace Braveren.ULServices {
	/// <summary>
	/// Holds one native provider list, made by the connector; released on Dispose or finalization.
	/// </summary>
	public class ULProviderList : IULSProviderList, IDisposable {

		~ULProviderList() {
			Dispose(false);
		}

		public virtual unsafe uint Categories {
			get { return global::Module1.ULProviderList__GetCategories(_providerList); }
		}

		public virtual unsafe void UpdateProviders() {
			global::Module1.ULProviderList__UpdateProviders(_providerList);
		}

		/// <summary>
		/// Null when the list holds no provider of that name.
		/// </summary>
		public virtual unsafe IULSProvider GetProvider(string name) {
			UnifiedLibrary.IULProvider* provider = global::Module1.ULProviderList__GetProvider(_providerList, name);
			return provider != null ? new ULProvider(provider) : null;
		}

		internal unsafe ULProviderList(UnifiedLibrary.IULProviderList* providerList) {
			if (providerList == null) {
				throw new Exception("Attempted to create ULProviderList with NULL interface");
			}
			_providerList = providerList;
		}

		protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
			UnifiedLibrary.IULProviderList* list = _providerList;
			if (list != null) {
				_providerList = null;
				global::Module1.ULProviderList__Release(list);
			}
		}

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private unsafe UnifiedLibrary.IULProviderList* _providerList = null;
	}
}
