/*
 * Collects shared constants, small enums, a string pair struct and narrow interfaces used across
 * the media browser. They cover the settings category, the view refresh priority and batch size,
 * and the tag history size and pattern strings. They also cover tag flags and validation results,
 * expression operators, and callbacks for missing media, adding tags and closing a view.
 */
using System;
using System.Collections.Generic;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    internal static class MediaLibraryConstants
    {
        public const string MainLibrarySettingsCategory = "MediaLibrary2";

        // The dispatcher priority to use when updating the view.
        public const System.Windows.Threading.DispatcherPriority UpdateViewPriority = System.Windows.Threading.DispatcherPriority.ApplicationIdle;
        // The initial number of items to add to the view when switching locations, etc
        public const int UpdateViewItemBatchSize = 50000;

        /// <summary>
        /// Upper bound on the number of remembered tag collection entries.
        /// </summary>
        public const int TagCollectionHistoryMaxSize = 5;
        public const string TagPatternGroupName = "tags:";
        public const string NotTaggedPattern = "not tag:*";

        public const int GroupHeaderHeight = 1;
    }

    /// <summary>
    /// Flags enum, so values can be combined bitwise, and None is the empty set.
    /// </summary>
    [System.Flags]
    public enum TagState { None = 0, Highlighted = 0x1 };
    [System.Flags]
    public enum TagRenameOptions { None = 0, CheckExisting = 0x1 };

    /// <summary>
    /// Valid is an alias with the same value as Ok, so the two compare equal.
    /// </summary>
    public enum TagValidationResult { Ok = 0, EmptyName, InvalidName, NameAlreadyExists, TooLongName, Valid = Ok }

    public struct StringPair
    {
        public string Source;
        public string Dest;
    }

    public enum ExpressionOp { None = 0, Or = 1, And = 2, Not = 3 }

    public enum TagMatchClass { None = 0, Some = 1, All = 2 }

    interface IMissingMediaProcessor
    {
        IDictionary<Braveren.TaltaNia.AssetDb.DbRecord, string> Execute(IEnumerable<Braveren.TaltaNia.AssetDb.IDbObject> objects);
    }

    internal enum DetectionEndedReason { None = 0, Canceled, FileSucceeded, AllSucceeded, Failed }

    interface IAddNewTag
    {
        void AddNewTag();
    }

    interface ICloseUserControlView
    {
        event Action CloseUserControlView;
    }

}
