// Stand-in for the Portable Devices API's resource stream: a COM stream over an object's file, as
// the API hands out (a native object with IStream's table of methods, held through a COM wrapper),
// so that its callers read it and then release it with Marshal.ReleaseComObject. Read, the one
// method its callers use, reads the file; the file is closed when the last reference goes.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace PortableDeviceApiLib
{
	internal static class FileObjectStream
	{
		private const int S_OK = 0;
		private const int S_FALSE = 1;
		private const int E_NOINTERFACE = unchecked((int)0x80004002);
		// IUnknown, ISequentialStream, IStream.
		private static readonly Guid[] Interfaces =
		{
			new Guid("00000000-0000-0000-C000-000000000046"),
			new Guid("0C733A30-2A1C-11CE-ADE5-00AA0044773D"),
			new Guid("0000000C-0000-0000-C000-000000000046")
		};

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate int QueryInterfaceMethod(IntPtr self, ref Guid iid, out IntPtr result);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate uint CountMethod(IntPtr self);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate int ReadMethod(IntPtr self, IntPtr buffer, int count, IntPtr read);

		// Held here for as long as the table that points at them.
		private static readonly QueryInterfaceMethod _queryInterface = QueryInterface;
		private static readonly CountMethod _addRef = AddRef;
		private static readonly CountMethod _release = Release;
		private static readonly ReadMethod _read = Read;
		private static readonly IntPtr _table = MakeTable();

		private class State
		{
			public FileStream File;
			public int References = 1;
		}

		public static IStream Open(string path)
		{
			State state = new State();
			state.File = File.OpenRead(path);
			IntPtr self = Marshal.AllocHGlobal(2 * IntPtr.Size);
			Marshal.WriteIntPtr(self, _table);
			Marshal.WriteIntPtr(self, IntPtr.Size, GCHandle.ToIntPtr(GCHandle.Alloc(state)));
			object stream = Marshal.GetObjectForIUnknown(self);
			// From here the wrapper holds the only reference.
			Release(self);
			return (IStream)stream;
		}

		/// <summary>
		/// IUnknown's three methods, then IStream's eleven, of which only Read is filled.
		/// </summary>
		private static IntPtr MakeTable()
		{
			IntPtr table = Marshal.AllocHGlobal(14 * IntPtr.Size);
			for (int slot = 0; slot < 14; slot++)
				Marshal.WriteIntPtr(table, slot * IntPtr.Size, IntPtr.Zero);
			Marshal.WriteIntPtr(table, 0, Marshal.GetFunctionPointerForDelegate(_queryInterface));
			Marshal.WriteIntPtr(table, IntPtr.Size, Marshal.GetFunctionPointerForDelegate(_addRef));
			Marshal.WriteIntPtr(table, 2 * IntPtr.Size, Marshal.GetFunctionPointerForDelegate(_release));
			Marshal.WriteIntPtr(table, 3 * IntPtr.Size, Marshal.GetFunctionPointerForDelegate(_read));
			return table;
		}

		private static State StateOf(IntPtr self)
		{
			return (State)GCHandle.FromIntPtr(Marshal.ReadIntPtr(self, IntPtr.Size)).Target;
		}

		private static int QueryInterface(IntPtr self, ref Guid iid, out IntPtr result)
		{
			result = IntPtr.Zero;
			if (Array.IndexOf(Interfaces, iid) < 0)
				return E_NOINTERFACE;
			AddRef(self);
			result = self;
			return S_OK;
		}

		private static uint AddRef(IntPtr self)
		{
			State state = StateOf(self);
			lock (state)
				return (uint)++state.References;
		}

		private static uint Release(IntPtr self)
		{
			State state = StateOf(self);
			int references;
			lock (state)
				references = --state.References;
			if (references == 0)
			{
				state.File.Dispose();
				GCHandle.FromIntPtr(Marshal.ReadIntPtr(self, IntPtr.Size)).Free();
				Marshal.FreeHGlobal(self);
			}
			return (uint)references;
		}

		/// <summary>
		/// Up to count bytes of the file into the buffer; S_FALSE when fewer were left.
		/// </summary>
		private static int Read(IntPtr self, IntPtr buffer, int count, IntPtr read)
		{
			State state = StateOf(self);
			byte[] bytes = new byte[count];
			int done = state.File.Read(bytes, 0, count);
			Marshal.Copy(bytes, 0, buffer, done);
			if (read != IntPtr.Zero)
				Marshal.WriteInt32(read, done);
			return done < count ? S_FALSE : S_OK;
		}
	}
}
