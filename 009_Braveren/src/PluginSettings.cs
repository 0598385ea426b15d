/*
 * Keeps process-wide plugin settings in static fields: a list of operator directories, a state
 * value, a version and several paths. Save writes the version, the state and each listed directory
 * to the settings service under numbered keys. The two content paths are read lazily from the
 * machine registry and cached. AddToTheList adds a directory only when no entry already has the
 * same path, type and level.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Braveren.AppFramework;

public class XMLOperatorDirectory
{
    public string path;

    public Guid type;

    public uint level;

    /// <summary>
    /// Starts false for a new entry and is not part of the duplicate check.
    /// </summary>
    public bool initialized;

    public XMLOperatorDirectory(string Path, Guid Type, uint Level)
    {
        path = Path;
        type = Type;
        level = Level;
        initialized = false;
    }
}

public class PluginSettings
{
    /// <summary>
    /// Shared by all callers; Save writes the entries in list order.
    /// </summary>
    public static List<XMLOperatorDirectory> TheList = new List<XMLOperatorDirectory>();

    public static ulong RTState;

    private static string _V1PluginPath;

    private static string _V2PluginPath;

    private static string _SystemAudioPath;

    private static string _VSTPath;

    private static string _SmartPath;

    private static string _ContentPath;

    private static string _SoundStagePath;

    private static string _SharedContentPath;

    private static double Version;

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool Save()
    {
        ISettings settings = PublicInterface.Get<ISettings>();
        // Returns false without writing anything when no settings service is available.
        if (settings == null)
        {
            return false;
        }

        settings.WriteSettingDouble("PluginManager", "Version", Version);
        // The state is written as a signed number because the ulong is cast to long first. In an
        // unchecked context a value above long.MaxValue is therefore written as negative, for
        // example ulong.MaxValue as -1.
        settings.WriteSettingString("PluginManager", "LastSavedState", ((long)RTState).ToString());
        // Keys are numbered from 1 in list order. For example, three entries give Directory1 to
        // Directory3, each with matching Type and EnumerationPriority keys.
        int keyNumber = 1;
        foreach (XMLOperatorDirectory item in TheList)
        {
            settings.WriteSettingString("PluginManager", "Directory" + keyNumber, item.path);
            settings.WriteSettingString("PluginManager", "Type" + keyNumber, item.type.ToString());
            settings.WriteSettingUInt("PluginManager", "EnumerationPriority" + keyNumber, item.level);
            keyNumber++;
        }

        return true;
    }

    public static string V1PluginPath
    {
        get { return _V1PluginPath; }
    }

    public static string V2PluginPath
    {
        get { return _V2PluginPath; }
    }

    public static string SystemAudioPath
    {
        get { return _SystemAudioPath; }
    }

    public static string VSTPath
    {
        get { return _VSTPath; }
    }

    public static string SmartPath
    {
        get { return _SmartPath; }
    }

    public static string ContentPath
    {
        get
        {
            // Only a string value is cached. If the key is missing or the value has another type,
            // the field stays null and the registry is read again on the next call. If the key
            // exists without the value, the call's default of a single space is returned and
            // cached.
            if (_ContentPath == null)
            {
                object value = Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Braveren\\Studio Content 25", "Main Path", " ");
                if (value != null && value.GetType() == typeof(string))
                {
                    // Backslashes become forward slashes, for example C:\Content\ becomes
                    // C:/Content/.
                    _ContentPath = ((string)value).Replace('\\', '/');
                }
            }

            return _ContentPath;
        }
    }

    public static string SharedContentPath
    {
        get
        {
            // Uses the same lazy read and caching as ContentPath, but from a different registry
            // key.
            if (_SharedContentPath == null)
            {
                object value = Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Cyrofen\\Pinnacle\\Content", "Main Path", " ");
                if (value != null && value.GetType() == typeof(string))
                {
                    _SharedContentPath = ((string)value).Replace('\\', '/');
                }
            }

            return _SharedContentPath;
        }
    }

    private static void AddToTheList(XMLOperatorDirectory Item)
    {
        int index = 0;
        // Linear scan: an entry that differs in any of path, type or level is added, and the
        // initialized flag is not compared.
        while (index < TheList.Count)
        {
            if (TheList[index].path == Item.path && TheList[index].type == Item.type && TheList[index].level == Item.level)
            {
                return;
            }

            index++;
        }

        TheList.Add(Item);
    }
}
