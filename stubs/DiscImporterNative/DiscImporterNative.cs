// Stand-in for the native disc importer's exported functions (CDiscImporter methods): they open a
// disc layout from a folder (DiscLayout) and give its titles; nothing is decrypted or demuxed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

public static unsafe class DiscImporterNative
{
	private static readonly Dictionary<int, DiscLayout> _discs = new Dictionary<int, DiscLayout>();
	private static readonly Dictionary<int, List<IntPtr>> _strings = new Dictionary<int, List<IntPtr>>();
	private static int _next = 1;

	public static CDiscImporter* CDiscImporter___ctor(CDiscImporter* self)
	{
		lock (_discs)
		{
			self->Handle = _next++;
			_discs[self->Handle] = null;
			_strings[self->Handle] = new List<IntPtr>();
		}
		return self;
	}

	public static void CDiscImporter___dtor(CDiscImporter* self)
	{
		lock (_discs)
		{
			foreach (IntPtr s in _strings[self->Handle])
				Marshal.FreeHGlobal(s);
			_strings.Remove(self->Handle);
			_discs.Remove(self->Handle);
		}
	}

	public static bool CDiscImporter_IsValid(CDiscImporter* self)
	{
		lock (_discs) return self != null && _discs.ContainsKey(self->Handle);
	}

	public static bool CDiscImporter_isDiscOpened(CDiscImporter* self)
	{
		return Disc(self) != null;
	}

	public static int CDiscImporter_CheckPath(CDiscImporter* self, ushort* path)
	{
		return DiscLayout.Check(path == null ? null : new string((char*)path));
	}

	public static bool CDiscImporter_OpenDisc(CDiscImporter* self, ushort* path)
	{
		DiscLayout layout = DiscLayout.Read(path == null ? null : new string((char*)path));
		lock (_discs) _discs[self->Handle] = layout;
		return layout != null;
	}

	public static int CDiscImporter_GetTitlesCount(CDiscImporter* self)
	{
		DiscLayout disc = Disc(self);
		return disc == null ? 0 : disc.Titles.Count;
	}

	/// <summary>The duration in frames is not known without the disc's navigation data; 0.</summary>
	public static double CDiscImporter_GetTitleDuration(CDiscImporter* self, int title)
	{
		return 0;
	}

	public static ushort* CDiscImporter_GetTitleVirtualFilename(CDiscImporter* self, int title)
	{
		string[] files = Title(self, title);
		if (files == null)
			return null;
		IntPtr s = Marshal.StringToHGlobalUni(files[0]);
		lock (_discs) _strings[self->Handle].Add(s);
		return (ushort*)s;
	}

	public static long CDiscImporter_GetTitleSize(CDiscImporter* self, int title)
	{
		string[] files = Title(self, title);
		return files == null ? 0 : files.Sum(f => new FileInfo(f).Length);
	}

	public static object CDiscImporter_GetTitleStream(CDiscImporter* self, int title)
	{
		string[] files = Title(self, title);
		return files == null ? null : new TitleStream(files);
	}

	private static DiscLayout Disc(CDiscImporter* self)
	{
		DiscLayout disc;
		lock (_discs) return self != null && _discs.TryGetValue(self->Handle, out disc) ? disc : null;
	}

	private static string[] Title(CDiscImporter* self, int title)
	{
		DiscLayout disc = Disc(self);
		return disc == null || title < 0 || title >= disc.Titles.Count ? null : disc.Titles[title];
	}
}
