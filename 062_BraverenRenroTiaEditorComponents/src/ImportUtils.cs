/*
 * Import-side helpers: a tooltip converter that looks up localized text per value, debug-log user
 * ids, a two-key dictionary built on nested dictionaries, and FileNameUtils, which derives unused
 * file and folder names by reading numeric indexes out of existing names with regular expressions.
 * The name generators query the file system at call time, so their results depend on what exists
 * in the destination then.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Braveren.AppFramework;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices;
using Braveren.RenroTia.ElromexTools;
using Braveren.LocalizationTools;



namespace Braveren.RenroTia.EditorComponents.Import
{
    class SwitcherLocalizedToolTipConverter : TypeConverter
    {
        /// <summary>
        /// Returns tooltip text for a value converted to string; other conversions go to the base
        /// converter.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value != null && destinationType == typeof(string))
                return GetValueText(value);
            else
                return base.ConvertTo(context, culture, value, destinationType);
        }

        private string GetValueText(object value)
        {
            // Same key scheme as SwitcherConverter with a "-toolTip" suffix, e.g.
            // "CyriRel.Switcher/ON-toolTip".
            string sourceString = string.Format("{0}/{1}-toolTip", value.GetType().FullName, value.ToString());
            // Without a translation the raw key is shown, as in SwitcherConverter.
            if (!LocalizationHelper.ContainsString(sourceString))
            {
                return sourceString;
            }

            return LocalizationHelper.GetString(sourceString);
        }
    }

    public class DebugLog : CyriRel.DebugLog
    {
        /// <summary>
        /// Ids are offsets from 910 (CaptureManagerUser 911 up to FileSystemUser 917, PerformImport
        /// 921); static fields initialize in order, so the later ids take BaseUser's value at type
        /// load and do not follow a later change to it.
        /// </summary>
        public static uint BaseUser = 910;
        public static uint CaptureManagerUser = BaseUser + 1;
        public static uint UIUser = BaseUser + 2;
        public static uint WpdUser = BaseUser + 3;
        public static uint GalrozaDeviceUser = BaseUser + 4;
        public static uint TraceUser = BaseUser + 5;
        public static uint TreeShellUser = BaseUser + 6;
        public static uint FileSystemUser = BaseUser + 7;
        /// <summary>
        /// Derived from the base class's level, not from BaseUser.
        /// </summary>
        public static uint VideoPerformanceLevel = CyriRel.DebugLog.BasicLavel + 10;
        public static uint PerformImport = BaseUser + 11;

        public static void Trace(uint user, uint level, string message)
        {
            // Forwards every call to the framework logger unchanged.
            Braveren.AppFramework.DebugLog.Trace(user, level, message);
        }
    }

    /// <summary>
    /// Dictionary with a pair of keys.
    /// </summary>
    public class Dictionary2<TKey1, TKey2, TValue> : Dictionary<TKey1, Dictionary<TKey2, TValue>>
    {
        /// <summary>
        /// A pair that already exists is silently ignored, unlike Dictionary.Add which throws; the
        /// inner dictionary is created on first use of key1.
        /// </summary>
        public void Add(TKey1 key1, TKey2 key2, TValue value)
        {
            if (!Contains(key1, key2))
            {
                if (!base.ContainsKey(key1))
                {
                    base.Add(key1, new Dictionary<TKey2, TValue>());
                }
                base[key1].Add(key2, value);
            }
        }

        public bool Contains(TKey1 key1, TKey2 key2)
        {
            return base.ContainsKey(key1) && base[key1].ContainsKey(key2);
        }

        /// <summary>
        /// Only the inner entry is removed; an emptied inner dictionary stays under key1, so
        /// ContainsKey(key1) remains true.
        /// </summary>
        public void Remove(TKey1 key1, TKey2 key2)
        {
            if (Contains(key1, key2))
            {
                base[key1].Remove(key2);
            }
        }

        public TValue this[TKey1 key1, TKey2 key2]
        {
            get
            {
                if (Contains(key1, key2))
                {
                    return base[key1][key2];
                }
                // Checked first, so a missing key1 alone also gives KeyNotFoundException.
                throw new KeyNotFoundException();
            }

            // Assigning a missing pair adds it, creating the inner dictionary if needed.
            set
            {
                if (Contains(key1, key2))
                {
                    base[key1][key2] = value;
                }
                else
                {
                    Add(key1, key2, value);
                }
            }
        }
    }

    public static class FileNameUtils
    {
        /// <summary>
        /// Removed by Normalize; the list includes '.', so extensions are stripped too.
        /// </summary>
        private static char[] _hiddenCharacters = new char[] { '\\', '/', ':', '*', '.', '?', '"', '<', '>', '|' };
        /// <summary>
        /// Matches "(n)" followed by a dot and the rest of the name, e.g. "(2).avi" in
        /// "clip(2).avi"; folderIndexPattern only needs "(" and digits anywhere.
        /// </summary>
        private static string fileIndexPattern = "\\x28(?<digits>\\d+)\\x29\\x2E.+$";
        private static string folderIndexPattern = "\\x28(?<digits>\\d+)";
        private static string fileIndexSnapshotPattern = "(?<digits>\\d{3}d*)\\x2E.+$";
        private static string stringEndNumberPattern = "(?<digits>\\d+)+$";

        /// <summary>
        /// Returns the number at the end of the string, or -1 if there is none.
        /// </summary>
        public static int GetNumberFromStringEnd(string indexedString)
        {
            // "Take12" returns 12, "Take" returns -1, and a run of digits too large for int fails
            // TryParse and also returns -1.
            Match match = Regex.Match(indexedString, stringEndNumberPattern);
            if (!match.Success)
            {
                return -1;
            }

            int number = 0;
            return int.TryParse(match.Groups["digits"].Value, out number) ? number : -1;
        }

        /// <summary>
        /// Returns the file name with the next index in brackets.
        /// </summary>
        public static string GenerateNextFileName(string fileName)
        {
            string result;
            // Example: "clip(2).avi" gives index 3 and "(2).avi" is replaced with "(3).avi";
            // without a match, "C:\v\clip.avi" becomes "C:\v\clip(1).avi".
            Match match = Regex.Match(fileName, fileIndexPattern);
            if (match.Success)
            {
                int index = 0;
                int parsed = 0;
                // Zero or unparsable digits leave index 0, so "(0)" becomes "(1)".
                if (int.TryParse(match.Groups["digits"].Value, out parsed) && parsed > index)
                {
                    index = parsed;
                }
                index++;

                // Only the last extension is kept, so in "a(1).b.avi" the whole "(1).b.avi"
                // becomes "(2).avi".
                string replacement = "(" + index.ToString() + ")" + Path.GetExtension(fileName);
                result = Regex.Replace(fileName, fileIndexPattern, replacement);
            }
            else
            {
                result = Path.Combine(Path.GetDirectoryName(fileName),
                    Path.GetFileNameWithoutExtension(fileName) + "(1)" + Path.GetExtension(fileName));
            }
            return result;
        }

        /// <summary>
        /// Returns a folder name with the prefix that is not yet used in the destination folder.
        /// </summary>
        public static string GenerateNextFolderName(string destenationFolder, string folderNamePrefix)
        {
            string result = string.Empty;
            string[] folders = null;
            if (Directory.Exists(destenationFolder))
            {
                // Listed by prefix only, top level; a missing folder leaves folders null and the
                // bare prefix is returned.
                folders = Directory.GetDirectories(destenationFolder, string.Format("{0}*", folderNamePrefix), SearchOption.TopDirectoryOnly);
            }

            if (folders != null && folders.Length != 0)
            {
                // Starts at 1 so the bare prefix counts as index 1: with only "Import" present the
                // result is "Import (2)", with "Import (4)" present it is "Import (5)"; digits not
                // after "(" are ignored.
                int maxIndex = 1;
                foreach (string folder in folders)
                {
                    Match match = Regex.Match(Path.GetFileName(folder), folderIndexPattern);
                    if (match.Success)
                    {
                        int index = 0;
                        if (int.TryParse(match.Groups["digits"].Value, out index) && index > maxIndex)
                        {
                            maxIndex = index;
                        }
                    }
                }
                maxIndex++;
                result = string.Format("{0} ({1})", folderNamePrefix, maxIndex);
            }
            else
            {
                result = folderNamePrefix;
            }
            return result;
        }

        /// <summary>
        /// Returns a file name with the prefix and a three digit index that is not yet used in the destination folder.
        /// </summary>
        public static string GenerateNextFileName(string destenationFolder, string fileNamePrefix, string fileExtension)
        {
            string result = string.Format("{0}{1}", fileNamePrefix, fileExtension);
            string[] files = null;
            if (Directory.Exists(destenationFolder))
            {
                // Every file starting with the prefix is listed, whatever its extension.
                files = Directory.GetFiles(destenationFolder, fileNamePrefix + "*.*", SearchOption.TopDirectoryOnly);
            }

            if (files != null && files.Length != 0)
            {
                int maxIndex = 0;
                foreach (string file in files)
                {
                    string pattern = Regex.Escape(fileNamePrefix) + string.Format("_{0}", fileIndexSnapshotPattern);
                    // Matched against the full path; the prefix is escaped, so special
                    // characters in it match literally.
                    Match match = Regex.Match(file, pattern);
                    if (match.Success)
                    {
                        int index = 0;
                        // Example with prefix "Snap" and ".png": "Snap_004.png" gives 4, so the
                        // result is "Snap_005.png".
                        if (int.TryParse(match.Groups["digits"].Value, out index) && index > maxIndex)
                        {
                            maxIndex = index;
                        }
                    }
                }
                maxIndex++;

                // With no indexed file maxIndex is 1: the plain name is kept unless "Snap.png"
                // itself exists, in which case "Snap_001.png" is used; indexes are zero-padded to
                // three digits.
                if (maxIndex > 1 || (maxIndex == 1 && File.Exists(Path.Combine(destenationFolder, result))))
                {
                    result = string.Format("{0}_{1}{2}", fileNamePrefix, maxIndex.ToString("D3"), fileExtension);
                }
            }
            return result;
        }

        /// <summary>
        /// Removes characters that are not allowed in file names.
        /// </summary>
        public static string Normalize(string text)
        {
            string result = text;
            foreach (char character in _hiddenCharacters)
            {
                // Each listed character is removed, e.g. "a:b.c" becomes "abc".
                result = result.Replace(character.ToString(), string.Empty);
            }
            return result;
        }

        public static bool IsFDD(string diskName)
        {
            // "A:\", "a:/" and "B:" all count; any other drive or path gives false.
            diskName = diskName.Replace('/', '\\').TrimEnd('\\').ToLower();
            return diskName == "a:" || diskName == "b:";
        }

        public static bool CompareDir(string path1, string path2)
        {
            // Case, separator style and a trailing separator are ignored, so "C:/Data/" equals
            // "c:\data"; paths are not resolved, so relative and absolute forms differ.
            return path1.Replace('/', '\\').TrimEnd('\\').ToLower() == path2.Replace('/', '\\').TrimEnd('\\').ToLower();
        }
    }
}
