/*
 * Gives typed read, write, backup and restore access to stored settings. Each method wraps its
 * string arguments in _UMGD objects, hands them to a matching Module1 routine, and returns that
 * routine's result unchanged. Shorter overloads fill in defaults and forward to a longer one: null
 * for moduleName, false for bAllUsers and 0 for uVer. Objects are stored as bytes made by
 * BinaryFormatter or as text made by XmlSerializer, written through WriteSettingBin or
 * WriteSettingString. Reading reverses this and falls back to the caller's default object when
 * nothing is stored or the data cannot be turned back into an object, with binary reads limited to
 * the types ExpectedTypeBinder accepts.
 */
using System;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;

internal partial class CSettings : ISettings, IDisposable
{
	/// <summary>
	/// This method is empty, so Dispose(true) releases nothing held by this class itself.
	/// </summary>
	private void ReleaseResources()
	{
	}

	/// <summary>
	/// Each string is wrapped in a _UMGD that lives only for the call. The using blocks dispose the
	/// wrappers in reverse order of creation, tagPath2 first, after Module1.ix returns. The bool
	/// result is marshalled as a one-byte value (U1), as on every bool method here.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool BackupSetting(string tagPath, string tagName, string backupPath, string moduleName)
	{
		bool result;
		using (_UMGD moduleName2 = new _UMGD(moduleName))
		using (_UMGD backupPath2 = new _UMGD(backupPath))
		using (_UMGD tagName2 = new _UMGD(tagName))
		using (_UMGD tagPath2 = new _UMGD(tagPath))
		{
			result = Module1.ix(tagPath2, tagName2, backupPath2, moduleName2);
		}
		// GC.KeepAlive keeps this instance reachable until the native call has returned, so it
		// cannot be collected or finalized while the call is running. Every wrapper method below
		// ends the same way.
		GC.KeepAlive(this);
		return result;
	}

	/// <summary>
	/// Same as the four-argument form, except 0L fills the tag-name position, so Module1.ix
	/// receives no tag-name wrapper.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool BackupSetting(string tagPath, string backupPath, string moduleName)
	{
		bool result;
		using (_UMGD moduleName2 = new _UMGD(moduleName))
		using (_UMGD backupPath2 = new _UMGD(backupPath))
		using (_UMGD tagPath2 = new _UMGD(tagPath))
		{
			result = Module1.ix(tagPath2, 0L, backupPath2, moduleName2);
		}
		GC.KeepAlive(this);
		return result;
	}

	/// <summary>
	/// Wraps its arguments and orders them like BackupSetting, but hands them to Module1.iw.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool RestoreSetting(string tagPath, string tagName, string restoreFilePath, string moduleName)
	{
		bool result;
		using (_UMGD moduleName2 = new _UMGD(moduleName))
		using (_UMGD restoreFilePath2 = new _UMGD(restoreFilePath))
		using (_UMGD tagName2 = new _UMGD(tagName))
		using (_UMGD tagPath2 = new _UMGD(tagPath))
		{
			result = Module1.iw(tagPath2, tagName2, restoreFilePath2, moduleName2);
		}
		GC.KeepAlive(this);
		return result;
	}

	/// <summary>
	/// As in the three-argument BackupSetting, 0L fills the tag-name position passed to Module1.iw.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool RestoreSetting(string tagPath, string restoreFilePath, string moduleName)
	{
		bool result;
		using (_UMGD moduleName2 = new _UMGD(moduleName))
		using (_UMGD restoreFilePath2 = new _UMGD(restoreFilePath))
		using (_UMGD tagPath2 = new _UMGD(tagPath))
		{
			result = Module1.iw(tagPath2, 0L, restoreFilePath2, moduleName2);
		}
		GC.KeepAlive(this);
		return result;
	}

	/// <summary>
	/// This is the full form that the shorter overloads reach, with moduleName null and bAllUsers
	/// false. The value string is wrapped like the names, and bAllUsers crosses as a one-byte bool.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool WriteSettingString(string tagPath, string tagName, string value, [MarshalAs(UnmanagedType.U1)] bool bAllUsers, string moduleName)
	{
		bool result;
		using (_UMGD moduleName2 = new _UMGD(moduleName))
		using (_UMGD value2 = new _UMGD(value))
		using (_UMGD tagName2 = new _UMGD(tagName))
		using (_UMGD tagPath2 = new _UMGD(tagPath))
		{
			result = Module1.iv(tagPath2, tagName2, value2, bAllUsers, moduleName2);
		}
		GC.KeepAlive(this);
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool WriteSettingString(string tagPath, string tagName, string value, [MarshalAs(UnmanagedType.U1)] bool bAllUsers)
	{
		return WriteSettingString(tagPath, tagName, value, bAllUsers, null);
	}

	/// <summary>
	/// Takes two hops to reach Module1.iv: this overload supplies bAllUsers false, and the next one
	/// supplies a null moduleName.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool WriteSettingString(string tagPath, string tagName, string value)
	{
		return WriteSettingString(tagPath, tagName, value, false);
	}

	/// <summary>
	/// Only strings need _UMGD wrappers; the double is passed to Module1.iu as it is.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool WriteSettingDouble(string tagPath, string tagName, double value, [MarshalAs(UnmanagedType.U1)] bool bAllUsers, string moduleName)
	{
		bool result;
		using (_UMGD moduleName2 = new _UMGD(moduleName))
		using (_UMGD tagName2 = new _UMGD(tagName))
		using (_UMGD tagPath2 = new _UMGD(tagPath))
		{
			result = Module1.iu(tagPath2, tagName2, value, bAllUsers, moduleName2);
		}
		GC.KeepAlive(this);
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool WriteSettingDouble(string tagPath, string tagName, double value, [MarshalAs(UnmanagedType.U1)] bool bAllUsers)
	{
		return WriteSettingDouble(tagPath, tagName, value, bAllUsers, null);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool WriteSettingDouble(string tagPath, string tagName, double value)
	{
		return WriteSettingDouble(tagPath, tagName, value, false);
	}

	/// <summary>
	/// Follows the same pattern as WriteSettingDouble, calling Module1.it with both bools
	/// marshalled as single bytes.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool WriteSettingBool(string tagPath, string tagName, [MarshalAs(UnmanagedType.U1)] bool value, [MarshalAs(UnmanagedType.U1)] bool bAllUsers, string moduleName)
	{
		bool result;
		using (_UMGD moduleName2 = new _UMGD(moduleName))
		using (_UMGD tagName2 = new _UMGD(tagName))
		using (_UMGD tagPath2 = new _UMGD(tagPath))
		{
			result = Module1.it(tagPath2, tagName2, value, bAllUsers, moduleName2);
		}
		GC.KeepAlive(this);
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool WriteSettingBool(string tagPath, string tagName, [MarshalAs(UnmanagedType.U1)] bool value, [MarshalAs(UnmanagedType.U1)] bool bAllUsers)
	{
		return WriteSettingBool(tagPath, tagName, value, bAllUsers, null);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool WriteSettingBool(string tagPath, string tagName, [MarshalAs(UnmanagedType.U1)] bool value)
	{
		return WriteSettingBool(tagPath, tagName, value, false);
	}

	/// <summary>
	/// Follows the same pattern for a signed int, calling Module1.ir.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool WriteSettingInt(string tagPath, string tagName, int value, [MarshalAs(UnmanagedType.U1)] bool bAllUsers, string moduleName)
	{
		bool result;
		using (_UMGD moduleName2 = new _UMGD(moduleName))
		using (_UMGD tagName2 = new _UMGD(tagName))
		using (_UMGD tagPath2 = new _UMGD(tagPath))
		{
			result = Module1.ir(tagPath2, tagName2, value, bAllUsers, moduleName2);
		}
		GC.KeepAlive(this);
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool WriteSettingInt(string tagPath, string tagName, int value, [MarshalAs(UnmanagedType.U1)] bool bAllUsers)
	{
		return WriteSettingInt(tagPath, tagName, value, bAllUsers, null);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool WriteSettingInt(string tagPath, string tagName, int value)
	{
		return WriteSettingInt(tagPath, tagName, value, false);
	}

	/// <summary>
	/// Follows the same pattern for an unsigned int, calling Module1.iq.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool WriteSettingUInt(string tagPath, string tagName, uint value, [MarshalAs(UnmanagedType.U1)] bool bAllUsers, string moduleName)
	{
		bool result;
		using (_UMGD moduleName2 = new _UMGD(moduleName))
		using (_UMGD tagName2 = new _UMGD(tagName))
		using (_UMGD tagPath2 = new _UMGD(tagPath))
		{
			result = Module1.iq(tagPath2, tagName2, value, bAllUsers, moduleName2);
		}
		GC.KeepAlive(this);
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool WriteSettingUInt(string tagPath, string tagName, uint value, [MarshalAs(UnmanagedType.U1)] bool bAllUsers)
	{
		return WriteSettingUInt(tagPath, tagName, value, bAllUsers, null);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool WriteSettingUInt(string tagPath, string tagName, uint value)
	{
		return WriteSettingUInt(tagPath, tagName, value, false);
	}

	/// <summary>
	/// Forwards to the five-argument WriteSettingBin further down, which passes the array to
	/// Module1.WriteBin without wrapping it.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool WriteSettingBin(string tagPath, string tagName, byte[] data, [MarshalAs(UnmanagedType.U1)] bool bAllUsers)
	{
		return WriteSettingBin(tagPath, tagName, data, bAllUsers, null);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool WriteSettingBin(string tagPath, string tagName, byte[] data)
	{
		return WriteSettingBin(tagPath, tagName, data, false);
	}

	/// <summary>
	/// Short forms that reach the five-argument WriteObjectXml with moduleName null and, in the
	/// shortest form, bAllUsers false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool WriteObjectXml(string tagPath, string tagName, object obj, [MarshalAs(UnmanagedType.U1)] bool bAllUsers)
	{
		return WriteObjectXml(tagPath, tagName, obj, bAllUsers, null);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool WriteObjectXml(string tagPath, string tagName, object obj)
	{
		return WriteObjectXml(tagPath, tagName, obj, false);
	}

	/// <summary>
	/// Serializes the whole object graph into memory, then stores the bytes through
	/// WriteSettingBin. Exceptions thrown by Serialize are not caught here.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool WriteObjectBin(string tagPath, string tagName, object obj, [MarshalAs(UnmanagedType.U1)] bool bAllUsers, string moduleName)
	{
		IFormatter formatter = new BinaryFormatter();
		MemoryStream stream = new MemoryStream();
		formatter.Serialize(stream, obj);
		// ToArray copies only the bytes written, not the stream's spare buffer, so the stored
		// length equals the serialized length.
		byte[] data = stream.ToArray();
		stream.Close();
		return WriteSettingBin(tagPath, tagName, data, bAllUsers, moduleName);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool WriteObjectBin(string tagPath, string tagName, object obj, [MarshalAs(UnmanagedType.U1)] bool bAllUsers)
	{
		return WriteObjectBin(tagPath, tagName, obj, bAllUsers, null);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool WriteObjectBin(string tagPath, string tagName, object obj)
	{
		return WriteObjectBin(tagPath, tagName, obj, false);
	}

	/// <summary>
	/// Both short ReadSettingString forms end at the five-argument overload; the four-argument form
	/// with moduleName passes uVer 0u.
	/// </summary>
	public virtual string ReadSettingString(string tagPath, string tagName, string defaultValue, uint uVer)
	{
		return ReadSettingString(tagPath, tagName, defaultValue, null, uVer);
	}

	public virtual string ReadSettingString(string tagPath, string tagName, string defaultValue)
	{
		return ReadSettingString(tagPath, tagName, defaultValue, null);
	}

	/// <summary>
	/// defaultValue goes straight to Module1.ik, and whatever ik returns is returned here.
	/// </summary>
	public virtual double ReadSettingDouble(string tagPath, string tagName, double defaultValue, string moduleName, uint uVer)
	{
		double result;
		using (_UMGD moduleName2 = new _UMGD(moduleName))
		using (_UMGD tagName2 = new _UMGD(tagName))
		using (_UMGD tagPath2 = new _UMGD(tagPath))
		{
			result = Module1.ik(tagPath2, tagName2, defaultValue, moduleName2, uVer);
		}
		GC.KeepAlive(this);
		return result;
	}

	public virtual double ReadSettingDouble(string tagPath, string tagName, double defaultValue, uint uVer)
	{
		return ReadSettingDouble(tagPath, tagName, defaultValue, null, uVer);
	}

	/// <summary>
	/// Calls Module1.ik directly instead of forwarding, passing 0u for uVer. This is the same call
	/// the five-argument overload makes when uVer is 0.
	/// </summary>
	public virtual double ReadSettingDouble(string tagPath, string tagName, double defaultValue, string moduleName)
	{
		double result;
		using (_UMGD moduleName2 = new _UMGD(moduleName))
		using (_UMGD tagName2 = new _UMGD(tagName))
		using (_UMGD tagPath2 = new _UMGD(tagPath))
		{
			result = Module1.ik(tagPath2, tagName2, defaultValue, moduleName2, 0u);
		}
		GC.KeepAlive(this);
		return result;
	}

	public virtual double ReadSettingDouble(string tagPath, string tagName, double defaultValue)
	{
		return ReadSettingDouble(tagPath, tagName, defaultValue, null);
	}

	/// <summary>
	/// Uses the same layout as ReadSettingDouble, with Module1.ij; the four-argument form below
	/// passes 0u for uVer.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool ReadSettingBool(string tagPath, string tagName, [MarshalAs(UnmanagedType.U1)] bool defaultValue, string moduleName, uint uVer)
	{
		bool result;
		using (_UMGD moduleName2 = new _UMGD(moduleName))
		using (_UMGD tagName2 = new _UMGD(tagName))
		using (_UMGD tagPath2 = new _UMGD(tagPath))
		{
			result = Module1.ij(tagPath2, tagName2, defaultValue, moduleName2, uVer);
		}
		GC.KeepAlive(this);
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool ReadSettingBool(string tagPath, string tagName, [MarshalAs(UnmanagedType.U1)] bool defaultValue, uint uVer)
	{
		return ReadSettingBool(tagPath, tagName, defaultValue, null, uVer);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool ReadSettingBool(string tagPath, string tagName, [MarshalAs(UnmanagedType.U1)] bool defaultValue, string moduleName)
	{
		bool result;
		using (_UMGD moduleName2 = new _UMGD(moduleName))
		using (_UMGD tagName2 = new _UMGD(tagName))
		using (_UMGD tagPath2 = new _UMGD(tagPath))
		{
			result = Module1.ij(tagPath2, tagName2, defaultValue, moduleName2, 0u);
		}
		GC.KeepAlive(this);
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool ReadSettingBool(string tagPath, string tagName, [MarshalAs(UnmanagedType.U1)] bool defaultValue)
	{
		return ReadSettingBool(tagPath, tagName, defaultValue, null);
	}

	/// <summary>
	/// Uses the same layout for int, with Module1.ii; the overload taking moduleName passes 0u for
	/// uVer.
	/// </summary>
	public virtual int ReadSettingInt(string tagPath, string tagName, int defaultValue, string moduleName, uint uVer)
	{
		int result;
		using (_UMGD moduleName2 = new _UMGD(moduleName))
		using (_UMGD tagName2 = new _UMGD(tagName))
		using (_UMGD tagPath2 = new _UMGD(tagPath))
		{
			result = Module1.ii(tagPath2, tagName2, defaultValue, moduleName2, uVer);
		}
		GC.KeepAlive(this);
		return result;
	}

	public virtual int ReadSettingInt(string tagPath, string tagName, int defaultValue, uint uVer)
	{
		return ReadSettingInt(tagPath, tagName, defaultValue, null, uVer);
	}

	public virtual int ReadSettingInt(string tagPath, string tagName, int defaultValue, string moduleName)
	{
		int result;
		using (_UMGD moduleName2 = new _UMGD(moduleName))
		using (_UMGD tagName2 = new _UMGD(tagName))
		using (_UMGD tagPath2 = new _UMGD(tagPath))
		{
			result = Module1.ii(tagPath2, tagName2, defaultValue, moduleName2, 0u);
		}
		GC.KeepAlive(this);
		return result;
	}

	public virtual int ReadSettingInt(string tagPath, string tagName, int defaultValue)
	{
		return ReadSettingInt(tagPath, tagName, defaultValue, null);
	}

	/// <summary>
	/// Uses the same layout for uint, with Module1.ih; the overload taking moduleName passes 0u for
	/// uVer.
	/// </summary>
	public virtual uint ReadSettingUInt(string tagPath, string tagName, uint defaultValue, string moduleName, uint uVer)
	{
		uint result;
		using (_UMGD moduleName2 = new _UMGD(moduleName))
		using (_UMGD tagName2 = new _UMGD(tagName))
		using (_UMGD tagPath2 = new _UMGD(tagPath))
		{
			result = Module1.ih(tagPath2, tagName2, defaultValue, moduleName2, uVer);
		}
		GC.KeepAlive(this);
		return result;
	}

	public virtual uint ReadSettingUInt(string tagPath, string tagName, uint defaultValue, uint uVer)
	{
		return ReadSettingUInt(tagPath, tagName, defaultValue, null, uVer);
	}

	public virtual uint ReadSettingUInt(string tagPath, string tagName, uint defaultValue, string moduleName)
	{
		uint result;
		using (_UMGD moduleName2 = new _UMGD(moduleName))
		using (_UMGD tagName2 = new _UMGD(tagName))
		using (_UMGD tagPath2 = new _UMGD(tagPath))
		{
			result = Module1.ih(tagPath2, tagName2, defaultValue, moduleName2, 0u);
		}
		GC.KeepAlive(this);
		return result;
	}

	public virtual uint ReadSettingUInt(string tagPath, string tagName, uint defaultValue)
	{
		return ReadSettingUInt(tagPath, tagName, defaultValue, null);
	}

	/// <summary>
	/// Short forms that reach the five-argument ReadSettingBin, with moduleName null and, without
	/// uVer, uVer 0u.
	/// </summary>
	public virtual byte[] ReadSettingBin(string tagPath, string tagName, byte[] defaultData, uint uVer)
	{
		return ReadSettingBin(tagPath, tagName, defaultData, null, uVer);
	}

	public virtual byte[] ReadSettingBin(string tagPath, string tagName, byte[] defaultData)
	{
		return ReadSettingBin(tagPath, tagName, defaultData, null);
	}

	/// <summary>
	/// Reads raw bytes and deserializes them with the type binder. It returns defaultObj rather
	/// than throwing when there is no data or the bytes are rejected as unreadable.
	/// </summary>
	public virtual TSerializedObject ReadObjectBin<TSerializedObject>(string tagPath, string tagName, TSerializedObject defaultObj, string moduleName, uint uVer) where TSerializedObject : class
	{
		// An empty array is passed as the default so that a zero-length result can be treated as
		// nothing stored. In that case defaultObj is returned without creating a formatter.
		byte[] array = ReadSettingBin(tagPath, tagName, new byte[0], moduleName, uVer);
		if (array.Length == 0)
		{
			return defaultObj;
		}
		IFormatter formatter = new BinaryFormatter();
		// The binder must be set before Deserialize. Every type named in the stream goes through
		// it, and any refusal surfaces as a SerializationException that is caught below.
		formatter.Binder = new ExpectedTypeBinder(typeof(TSerializedObject));
		MemoryStream memoryStream = new MemoryStream(array);
		try
		{
			return (TSerializedObject)formatter.Deserialize(memoryStream);
		}
		catch (SerializationException)
		{
			// Catches binder refusals as well as corrupt or truncated bytes, so the caller gets
			// defaultObj in place of the exception.
			return defaultObj;
		}
		catch (ArgumentException)
		{
			return defaultObj;
		}
		finally
		{
			// Runs on every path, including the returns inside try and catch.
			memoryStream.Close();
		}
	}

	public virtual TSerializedObject ReadObjectBin<TSerializedObject>(string tagPath, string tagName, TSerializedObject defaultObj, uint uVer) where TSerializedObject : class
	{
		return ReadObjectBin(tagPath, tagName, defaultObj, null, uVer);
	}

	/// <summary>
	/// Matches the five-argument ReadObjectBin, except the bytes come from the four-argument
	/// ReadSettingBin, which uses uVer 0u.
	/// </summary>
	public virtual TSerializedObject ReadObjectBin<TSerializedObject>(string tagPath, string tagName, TSerializedObject defaultObj, string moduleName) where TSerializedObject : class
	{
		byte[] array = ReadSettingBin(tagPath, tagName, new byte[0], moduleName);
		if (array.Length == 0)
		{
			return defaultObj;
		}
		IFormatter formatter = new BinaryFormatter();
		formatter.Binder = new ExpectedTypeBinder(typeof(TSerializedObject));
		MemoryStream memoryStream = new MemoryStream(array);
		try
		{
			return (TSerializedObject)formatter.Deserialize(memoryStream);
		}
		catch (SerializationException)
		{
			return defaultObj;
		}
		catch (ArgumentException)
		{
			return defaultObj;
		}
		finally
		{
			memoryStream.Close();
		}
	}

	public virtual TSerializedObject ReadObjectBin<TSerializedObject>(string tagPath, string tagName, TSerializedObject defaultObj) where TSerializedObject : class
	{
		return ReadObjectBin(tagPath, tagName, defaultObj, null);
	}

	/// <summary>
	/// Short forms that reach the five-argument ReadObjectXml, with moduleName null and, without
	/// uVer, uVer 0u.
	/// </summary>
	public virtual TSerializedObject ReadObjectXml<TSerializedObject>(string tagPath, string tagName, TSerializedObject defaultObj, uint uVer) where TSerializedObject : class
	{
		return ReadObjectXml(tagPath, tagName, defaultObj, null, uVer);
	}

	public virtual TSerializedObject ReadObjectXml<TSerializedObject>(string tagPath, string tagName, TSerializedObject defaultObj) where TSerializedObject : class
	{
		return ReadObjectXml(tagPath, tagName, defaultObj, null);
	}

	/// <summary>
	/// Only the names are wrapped; defaultValue is passed to Module1.ReadString as a plain string.
	/// </summary>
	public virtual string ReadSettingString(string tagPath, string tagName, string defaultValue, string moduleName, uint uVer)
	{
		string result;
		using (_UMGD moduleName2 = new _UMGD(moduleName))
		using (_UMGD tagName2 = new _UMGD(tagName))
		using (_UMGD tagPath2 = new _UMGD(tagPath))
		{
			result = Module1.ReadString(tagPath2, tagName2, defaultValue, moduleName2, uVer);
		}
		GC.KeepAlive(this);
		return result;
	}

	public virtual string ReadSettingString(string tagPath, string tagName, string defaultValue, string moduleName)
	{
		return ReadSettingString(tagPath, tagName, defaultValue, moduleName, 0u);
	}

	/// <summary>
	/// The byte array goes to Module1.WriteBin as is, while the names are wrapped.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool WriteSettingBin(string tagPath, string tagName, byte[] data, [MarshalAs(UnmanagedType.U1)] bool bAllUsers, string moduleName)
	{
		bool result;
		using (_UMGD moduleName2 = new _UMGD(moduleName))
		using (_UMGD tagName2 = new _UMGD(tagName))
		using (_UMGD tagPath2 = new _UMGD(tagPath))
		{
			result = Module1.WriteBin(tagPath2, tagName2, data, bAllUsers, moduleName2);
		}
		GC.KeepAlive(this);
		return result;
	}

	/// <summary>
	/// defaultData is passed to Module1.ReadBin as is. ReadObjectBin relies on this overload by
	/// passing an empty array here.
	/// </summary>
	public virtual byte[] ReadSettingBin(string tagPath, string tagName, byte[] defaultData, string moduleName, uint uVer)
	{
		byte[] result;
		using (_UMGD moduleName2 = new _UMGD(moduleName))
		using (_UMGD tagName2 = new _UMGD(tagName))
		using (_UMGD tagPath2 = new _UMGD(tagPath))
		{
			result = Module1.ReadBin(tagPath2, tagName2, defaultData, moduleName2, uVer);
		}
		GC.KeepAlive(this);
		return result;
	}

	public virtual byte[] ReadSettingBin(string tagPath, string tagName, byte[] defaultData, string moduleName)
	{
		return ReadSettingBin(tagPath, tagName, defaultData, moduleName, 0u);
	}

	/// <summary>
	/// The serializer is built from obj.GetType(), so a derived instance is written as its own
	/// runtime type. A null obj throws NullReferenceException before anything is stored.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool WriteObjectXml(string tagPath, string tagName, object obj, [MarshalAs(UnmanagedType.U1)] bool bAllUsers, string moduleName)
	{
		XmlSerializer serializer = new XmlSerializer(obj.GetType());
		StringWriter writer = new StringWriter();
		serializer.Serialize(writer, obj);
		writer.Close();
		// Closing a StringWriter keeps its text, so ToString after Close still returns the whole
		// XML document.
		return WriteSettingString(tagPath, tagName, writer.ToString(), bAllUsers, moduleName);
	}

	/// <summary>
	/// Deserializes with typeof(TSerializedObject), while WriteObjectXml serializes with the
	/// runtime type. A round trip therefore reads back reliably when the two types are the same.
	/// </summary>
	public virtual TSerializedObject ReadObjectXml<TSerializedObject>(string tagPath, string tagName, TSerializedObject defaultObj, string moduleName, uint uVer) where TSerializedObject : class
	{
		// An empty default string lets a zero-length result stand for nothing stored, and that
		// case returns defaultObj.
		string text = ReadSettingString(tagPath, tagName, string.Empty, moduleName, uVer);
		if (text.Length == 0)
		{
			return defaultObj;
		}
		XmlSerializer serializer = new XmlSerializer(typeof(TSerializedObject));
		StringReader reader = new StringReader(text);
		try
		{
			return (TSerializedObject)serializer.Deserialize(reader);
		}
		catch (InvalidOperationException)
		{
			// XmlSerializer reports malformed or mismatched XML as InvalidOperationException, so
			// such text yields defaultObj. Other exception types still propagate.
			return defaultObj;
		}
		finally
		{
			reader.Close();
		}
	}

	public virtual TSerializedObject ReadObjectXml<TSerializedObject>(string tagPath, string tagName, TSerializedObject defaultObj, string moduleName) where TSerializedObject : class
	{
		return ReadObjectXml(tagPath, tagName, defaultObj, moduleName, 0u);
	}

	/// <summary>
	/// Wraps the path like the other names and returns Module1.ExpandSymbolicPath's string
	/// unchanged.
	/// </summary>
	public virtual string ExpandSymbolicPath(string path)
	{
		string result;
		using (_UMGD path2 = new _UMGD(path))
		{
			result = Module1.ExpandSymbolicPath(path2);
		}
		GC.KeepAlive(this);
		return result;
	}

	/// <summary>
	/// Used only by ReadObjectBin. It limits the types that BinaryFormatter may create to the
	/// expected type, the program's own non-delegate types, and a fixed set of framework types.
	/// </summary>
	private sealed class ExpectedTypeBinder : SerializationBinder
	{
		private readonly Type _expected;

		public ExpectedTypeBinder(Type expected)
		{
			_expected = expected;
		}

		public override Type BindToType(string assemblyName, string typeName)
		{
			// throwOnError is false, so a name that cannot be resolved gives null and falls into
			// the same refusal as a disallowed type.
			Type type = Type.GetType(typeName + ", " + assemblyName, false);
			if (type == null || !IsAllowed(type))
			{
				throw new SerializationException("Type not permitted: " + typeName);
			}
			return type;
		}

		/// <summary>
		/// Checks a type recursively. Arrays are judged by their element type, and generic types by
		/// every type argument and then by their open definition.
		/// </summary>
		private bool IsAllowed(Type type)
		{
			if (type.IsArray)
			{
				// For example, int[][] is reduced to int[] and then to int, which passes as a
				// primitive.
				return IsAllowed(type.GetElementType());
			}
			// Delegates are refused before any other test, so a delegate type is refused even when
			// it equals _expected or comes from the program's own assembly.
			if (typeof(Delegate).IsAssignableFrom(type))
			{
				return false;
			}
			// Tested before the generic reduction, so an expected closed type such as List<Foo>
			// matches itself directly.
			if (type == _expected)
			{
				return true;
			}
			// Every type argument must pass on its own. After that, only the open definition is
			// judged, for example List<> rather than List<int>.
			if (type.IsGenericType)
			{
				foreach (Type arg in type.GetGenericArguments())
				{
					if (!IsAllowed(arg))
					{
						return false;
					}
				}
				type = type.GetGenericTypeDefinition();
			}
			// Core is the assembly that defines object. Its types are judged only by the list at
			// the end.
			Assembly core = typeof(object).Assembly;
			// The program's own types, e.g. a stored dictionary's values; not the framework's.
			if (!type.Assembly.GlobalAssemblyCache && type.Assembly != core)
			{
				return true;
			}
			// Worked trace for List<int>: the argument int passes as primitive, the type reduces
			// to List<>, and that is in the core assembly under System.Collections.Generic, so it
			// is allowed. Nullable<Guid> passes the same way through typeof(Nullable<>).
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
				|| type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid) || type == typeof(Nullable<>)
				|| (type.Assembly == core && type.Namespace == "System.Collections.Generic");
		}
	}

	public virtual string Description => "Settings";

	/// <summary>
	/// The disposing flag gates ReleaseResources; a false value does nothing.
	/// </summary>
	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			ReleaseResources();
		}
	}

	/// <summary>
	/// SuppressFinalize follows the explicit dispose, so no finalizer runs for an instance that has
	/// already been disposed.
	/// </summary>
	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}
}
