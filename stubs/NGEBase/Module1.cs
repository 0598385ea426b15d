// Stand-in for the native functions of the S_iaf_NGEBase mixed assembly (its Module1 entry points), compiled into 009's project.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal partial class Module1
{
	// An object path is a list of element ids; the native CObjPath holds the key of its list.
	private static readonly Dictionary<long, List<uint>> _paths = new Dictionary<long, List<uint>>();
	private static long _nextPath;

	private static unsafe List<uint> Path(CObjPath* path)
	{
		lock (_paths)
		{
			return _paths[*(long*)path];
		}
	}

	internal static unsafe CObjPath* kdc()
	{
		CObjPath* path = (CObjPath*)Marshal.AllocHGlobal(sizeof(CObjPath));
		lock (_paths)
		{
			*(long*)path = ++_nextPath;
			_paths[_nextPath] = new List<uint>();
		}
		return path;
	}

	internal static unsafe void mgp(CObjPath* path)
	{
		lock (_paths)
		{
			_paths.Remove(*(long*)path);
		}
		Marshal.FreeHGlobal((IntPtr)path);
	}

	// Appends a zero-terminated path.
	internal static unsafe void mrp(CObjPath* path, uint* plzObjPath)
	{
		List<uint> elements = Path(path);
		for (uint* p = plzObjPath; *p != 0; p++)
		{
			elements.Add(*p);
		}
	}

	internal static unsafe void mrp(CObjPath* path, CObjPath* childPath)
	{
		Path(path).AddRange(Path(childPath));
	}

	internal static unsafe void mrp(CObjPath* path, CObjID* childUID)
	{
		Path(path).Add(childUID->Value);
	}

	internal static unsafe void mwu(CObjPath* dst, CObjPath* src)
	{
		List<uint> elements = Path(dst);
		elements.Clear();
		elements.AddRange(Path(src));
	}

	internal static unsafe int mrn(CObjPath* path)
	{
		return Path(path).Count;
	}

	internal static unsafe void AppendObjPath(CObjPath* path, uint* elements, int count)
	{
		List<uint> list = Path(path);
		for (int i = 0; i < count; i++)
		{
			list.Add(elements[i]);
		}
	}

	internal static unsafe uint[] GetObjPath(CObjPath* path)
	{
		return Path(path).ToArray();
	}

	// The object of a document at an object path, from the engine's document store.
	internal static unsafe CPNGObject* GetDocumentObject(uint docId, CObjPath* path)
	{
		return vfcore.NativeDocumentStore.Find(docId, GetObjPath(path));
	}

	// Folds a value into a command's checksum.
	internal static uint CalculateCrc(uint value, uint crc)
	{
		return DebugUtilFx.Core.CRC32.CalcCRC32((int)value, crc);
	}
}
