/*
 * Declares typed access to settings: string, double, bool, int, uint, raw bytes, and objects
 * stored as XML or binary. It also declares backing up and restoring settings with files and
 * expanding symbolic paths. Each kind of value has a chain of overloads, and the shorter ones
 * leave out the module name, the all-users choice or the version. Every write and every backup or
 * restore returns a bool. Every read takes a default of the same type as its result.
 */
namespace Braveren.AppFramework
{
    /// <summary>
    /// The program's settings: values stored by a tag path and name, for the current user or for
    /// all users, with defaults where none is stored; uVer is the settings version the caller
    /// expects.
    /// </summary>
    public interface ISettings : IPublicInterface
    {
        /// <summary>
        /// Two forms: one names a single tag under tagPath, the other takes tagPath with no tag
        /// name. Both take a backup path and a module name.
        /// </summary>
        bool BackupSetting(string tagPath, string tagName, string backupPath, string moduleName);

        bool BackupSetting(string tagPath, string backupPath, string moduleName);

        /// <summary>
        /// Mirrors BackupSetting: the file at restoreFilePath is read back for one tag or for the
        /// whole tag path.
        /// </summary>
        bool RestoreSetting(string tagPath, string tagName, string restoreFilePath, string moduleName);

        bool RestoreSetting(string tagPath, string restoreFilePath, string moduleName);

        /// <summary>
        /// bAllUsers picks storage for all users instead of the current user. The overloads without
        /// it take no such choice from the caller.
        /// </summary>
        bool WriteSettingString(string tagPath, string tagName, string value, bool bAllUsers, string moduleName);

        bool WriteSettingString(string tagPath, string tagName, string value, bool bAllUsers);

        bool WriteSettingString(string tagPath, string tagName, string value);

        bool WriteSettingDouble(string tagPath, string tagName, double value, bool bAllUsers, string moduleName);

        bool WriteSettingDouble(string tagPath, string tagName, double value, bool bAllUsers);

        bool WriteSettingDouble(string tagPath, string tagName, double value);

        bool WriteSettingBool(string tagPath, string tagName, bool value, bool bAllUsers, string moduleName);

        bool WriteSettingBool(string tagPath, string tagName, bool value, bool bAllUsers);

        bool WriteSettingBool(string tagPath, string tagName, bool value);

        bool WriteSettingInt(string tagPath, string tagName, int value, bool bAllUsers, string moduleName);

        bool WriteSettingInt(string tagPath, string tagName, int value, bool bAllUsers);

        bool WriteSettingInt(string tagPath, string tagName, int value);

        bool WriteSettingUInt(string tagPath, string tagName, uint value, bool bAllUsers, string moduleName);

        bool WriteSettingUInt(string tagPath, string tagName, uint value, bool bAllUsers);

        bool WriteSettingUInt(string tagPath, string tagName, uint value);

        /// <summary>
        /// The binary write that also takes a module name is declared further down, with the other
        /// module name overloads.
        /// </summary>
        bool WriteSettingBin(string tagPath, string tagName, byte[] data, bool bAllUsers);

        bool WriteSettingBin(string tagPath, string tagName, byte[] data);

        /// <summary>
        /// These take the object itself and return only whether the write succeeded. Reading it
        /// back needs the type parameter of ReadObjectXml.
        /// </summary>
        bool WriteObjectXml(string tagPath, string tagName, object obj, bool bAllUsers);

        bool WriteObjectXml(string tagPath, string tagName, object obj);

        bool WriteObjectBin(string tagPath, string tagName, object obj, bool bAllUsers, string moduleName);

        bool WriteObjectBin(string tagPath, string tagName, object obj, bool bAllUsers);

        bool WriteObjectBin(string tagPath, string tagName, object obj);

        /// <summary>
        /// Reads have no all-users parameter. They take a module name and a version, uVer, in any
        /// combination, and most types offer all four forms.
        /// </summary>
        string ReadSettingString(string tagPath, string tagName, string defaultValue, uint uVer);

        string ReadSettingString(string tagPath, string tagName, string defaultValue);

        double ReadSettingDouble(string tagPath, string tagName, double defaultValue, string moduleName, uint uVer);

        double ReadSettingDouble(string tagPath, string tagName, double defaultValue, uint uVer);

        double ReadSettingDouble(string tagPath, string tagName, double defaultValue, string moduleName);

        double ReadSettingDouble(string tagPath, string tagName, double defaultValue);

        bool ReadSettingBool(string tagPath, string tagName, bool defaultValue, string moduleName, uint uVer);

        bool ReadSettingBool(string tagPath, string tagName, bool defaultValue, uint uVer);

        bool ReadSettingBool(string tagPath, string tagName, bool defaultValue, string moduleName);

        bool ReadSettingBool(string tagPath, string tagName, bool defaultValue);

        int ReadSettingInt(string tagPath, string tagName, int defaultValue, string moduleName, uint uVer);

        int ReadSettingInt(string tagPath, string tagName, int defaultValue, uint uVer);

        int ReadSettingInt(string tagPath, string tagName, int defaultValue, string moduleName);

        int ReadSettingInt(string tagPath, string tagName, int defaultValue);

        uint ReadSettingUInt(string tagPath, string tagName, uint defaultValue, string moduleName, uint uVer);

        uint ReadSettingUInt(string tagPath, string tagName, uint defaultValue, uint uVer);

        uint ReadSettingUInt(string tagPath, string tagName, uint defaultValue, string moduleName);

        uint ReadSettingUInt(string tagPath, string tagName, uint defaultValue);

        /// <summary>
        /// The default is a byte array, which a caller may pass as null when no stored data is
        /// expected.
        /// </summary>
        byte[] ReadSettingBin(string tagPath, string tagName, byte[] defaultData, uint uVer);

        byte[] ReadSettingBin(string tagPath, string tagName, byte[] defaultData);

        /// <summary>
        /// The class constraint lets callers pass null as the default object and test the result
        /// for null.
        /// </summary>
        TSerializedObject ReadObjectBin<TSerializedObject>(string tagPath, string tagName, TSerializedObject defaultObj, string moduleName, uint uVer) where TSerializedObject : class;

        TSerializedObject ReadObjectBin<TSerializedObject>(string tagPath, string tagName, TSerializedObject defaultObj, uint uVer) where TSerializedObject : class;

        TSerializedObject ReadObjectBin<TSerializedObject>(string tagPath, string tagName, TSerializedObject defaultObj, string moduleName) where TSerializedObject : class;

        TSerializedObject ReadObjectBin<TSerializedObject>(string tagPath, string tagName, TSerializedObject defaultObj) where TSerializedObject : class;

        TSerializedObject ReadObjectXml<TSerializedObject>(string tagPath, string tagName, TSerializedObject defaultObj, uint uVer) where TSerializedObject : class;

        TSerializedObject ReadObjectXml<TSerializedObject>(string tagPath, string tagName, TSerializedObject defaultObj) where TSerializedObject : class;

        /// <summary>
        /// These string reads with a module name complete the chain begun with the string reads
        /// above.
        /// </summary>
        string ReadSettingString(string tagPath, string tagName, string defaultValue, string moduleName, uint uVer);

        string ReadSettingString(string tagPath, string tagName, string defaultValue, string moduleName);

        bool WriteSettingBin(string tagPath, string tagName, byte[] data, bool bAllUsers, string moduleName);

        byte[] ReadSettingBin(string tagPath, string tagName, byte[] defaultData, string moduleName, uint uVer);

        byte[] ReadSettingBin(string tagPath, string tagName, byte[] defaultData, string moduleName);

        /// <summary>
        /// The XML object write with a module name is declared here, apart from the shorter forms
        /// above.
        /// </summary>
        bool WriteObjectXml(string tagPath, string tagName, object obj, bool bAllUsers, string moduleName);

        TSerializedObject ReadObjectXml<TSerializedObject>(string tagPath, string tagName, TSerializedObject defaultObj, string moduleName, uint uVer) where TSerializedObject : class;

        TSerializedObject ReadObjectXml<TSerializedObject>(string tagPath, string tagName, TSerializedObject defaultObj, string moduleName) where TSerializedObject : class;

        /// <summary>
        /// Takes a path that may hold symbolic parts and returns it as a string.
        /// </summary>
        string ExpandSymbolicPath(string path);
    }
}
