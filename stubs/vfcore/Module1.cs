// Stand-in for Module1 of the engine's C++/CLI glue: the native settings functions of the settings library, and the glue's operator new/delete.
using System;
using System.Globalization;
using Braveren.TaltaNia;
using Braveren.TaltaNia.__Native;

/// <summary>
/// Reads try the settings file opened with bAllUsers false, then the one opened with true. Writes
/// go to the file bAllUsers picks and return its Save result; a null tag path or name writes
/// nothing. Numbers, booleans ("1"/"0") and binary data (Base64) are kept as invariant-culture
/// text, and text that does not parse gives the caller's default. uVer is ignored, one lock guards
/// every file access, and HeapAllocate zeroes its block by hand.
/// </summary>
public static class Module1
{
	private static readonly object _lock = new object();

	private static string Read(_UMGD tagPath, _UMGD tagName, _UMGD moduleName)
	{
		lock (_lock)
		{
			string value = SettingsFile.Open(moduleName.Value, false).Read(tagPath.Value, tagName.Value);
			return value ?? SettingsFile.Open(moduleName.Value, true).Read(tagPath.Value, tagName.Value);
		}
	}

	private static bool Write(_UMGD tagPath, _UMGD tagName, string value, bool bAllUsers, _UMGD moduleName)
	{
		if (tagPath.Value == null || tagName.Value == null)
			return false;
		lock (_lock)
		{
			SettingsFile file = SettingsFile.Open(moduleName.Value, bAllUsers);
			file.Write(tagPath.Value, tagName.Value, value);
			return file.Save();
		}
	}

	private static bool Backup(_UMGD tagPath, string tagName, _UMGD backupPath, _UMGD fileName)
	{
		lock (_lock)
		{
			SettingsFile backup = new SettingsFile(SymbolicPath.Expand(backupPath.Value) + fileName.Value);
			return SettingsFile.Open(null, false).CopyTo(backup, tagPath.Value, tagName);
		}
	}

	private static bool Restore(_UMGD tagPath, string tagName, _UMGD restorePath, _UMGD fileName)
	{
		lock (_lock)
		{
			SettingsFile restore = new SettingsFile(SymbolicPath.Expand(restorePath.Value) + fileName.Value);
			return restore.CopyTo(SettingsFile.Open(null, false), tagPath.Value, tagName);
		}
	}

	// Backup of a tag or of one setting.
	public static bool ix(_UMGD tagPath, _UMGD tagName, _UMGD backupPath, _UMGD moduleName) { return Backup(tagPath, tagName.Value, backupPath, moduleName); }
	public static bool ix(_UMGD tagPath, long noTagName, _UMGD backupPath, _UMGD moduleName) { return Backup(tagPath, null, backupPath, moduleName); }

	// Restore of a tag or of one setting.
	public static bool iw(_UMGD tagPath, _UMGD tagName, _UMGD restorePath, _UMGD moduleName) { return Restore(tagPath, tagName.Value, restorePath, moduleName); }
	public static bool iw(_UMGD tagPath, long noTagName, _UMGD restorePath, _UMGD moduleName) { return Restore(tagPath, null, restorePath, moduleName); }

	// Writes.
	public static bool iv(_UMGD tagPath, _UMGD tagName, _UMGD value, bool bAllUsers, _UMGD moduleName) { return Write(tagPath, tagName, value.Value, bAllUsers, moduleName); }
	public static bool iu(_UMGD tagPath, _UMGD tagName, double value, bool bAllUsers, _UMGD moduleName) { return Write(tagPath, tagName, value.ToString("R", CultureInfo.InvariantCulture), bAllUsers, moduleName); }
	public static bool it(_UMGD tagPath, _UMGD tagName, bool value, bool bAllUsers, _UMGD moduleName) { return Write(tagPath, tagName, value ? "1" : "0", bAllUsers, moduleName); }
	public static bool ir(_UMGD tagPath, _UMGD tagName, int value, bool bAllUsers, _UMGD moduleName) { return Write(tagPath, tagName, value.ToString(CultureInfo.InvariantCulture), bAllUsers, moduleName); }
	public static bool iq(_UMGD tagPath, _UMGD tagName, uint value, bool bAllUsers, _UMGD moduleName) { return Write(tagPath, tagName, value.ToString(CultureInfo.InvariantCulture), bAllUsers, moduleName); }
	public static bool WriteBin(_UMGD tagPath, _UMGD tagName, byte[] value, bool bAllUsers, _UMGD moduleName) { return Write(tagPath, tagName, Convert.ToBase64String(value ?? new byte[0]), bAllUsers, moduleName); }

	// Reads: a missing or unreadable value gives the default.
	public static string ReadString(_UMGD tagPath, _UMGD tagName, string defaultValue, _UMGD moduleName, uint uVer)
	{
		return Read(tagPath, tagName, moduleName) ?? defaultValue;
	}

	public static double ik(_UMGD tagPath, _UMGD tagName, double defaultValue, _UMGD moduleName, uint uVer)
	{
		double value;
		return double.TryParse(Read(tagPath, tagName, moduleName), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
	}

	public static bool ij(_UMGD tagPath, _UMGD tagName, bool defaultValue, _UMGD moduleName, uint uVer)
	{
		string value = Read(tagPath, tagName, moduleName);
		return value == null ? defaultValue : value == "1";
	}

	public static int ii(_UMGD tagPath, _UMGD tagName, int defaultValue, _UMGD moduleName, uint uVer)
	{
		int value;
		return int.TryParse(Read(tagPath, tagName, moduleName), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
	}

	public static uint ih(_UMGD tagPath, _UMGD tagName, uint defaultValue, _UMGD moduleName, uint uVer)
	{
		uint value;
		return uint.TryParse(Read(tagPath, tagName, moduleName), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
	}

	public static byte[] ReadBin(_UMGD tagPath, _UMGD tagName, byte[] defaultData, _UMGD moduleName, uint uVer)
	{
		string value = Read(tagPath, tagName, moduleName);
		if (value == null)
			return defaultData;
		try { return Convert.FromBase64String(value); }
		catch (FormatException) { return defaultData; }
	}

	public static string ExpandSymbolicPath(_UMGD path)
	{
		return SymbolicPath.Expand(path.Value);
	}

	/// <summary>
	/// The glue's operator new: a zeroed block of native memory.
	/// </summary>
	public static unsafe void* HeapAllocate(ulong size)
	{
		IntPtr block = System.Runtime.InteropServices.Marshal.AllocHGlobal((IntPtr)(long)size);
		byte* p = (byte*)block;
		for (ulong i = 0; i < size; i++)
			p[i] = 0;
		return (void*)block;
	}

	/// <summary>
	/// The glue's operator delete for a block HeapAllocate gave.
	/// </summary>
	public static unsafe void delete(void* p, ulong size)
	{
		if (p != null)
			System.Runtime.InteropServices.Marshal.FreeHGlobal((IntPtr)p);
	}
}
