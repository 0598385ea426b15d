/*
 * Defines the columns of a media browser list. A shared base holds each column's view state:
 * visibility, width, sort direction and whether it is sorting. Each subclass supplies a fixed
 * column key, a translated header label, a sort key and a way to turn a database record into a
 * cell value. Every state setter sets a dirty flag and raises a property notification, and the
 * flag stays set until MarkClean is called. Cell values are produced per column: some read the
 * record directly, while others look through a sub-record to its parent file record or fall back
 * to a placeholder.
 */
using System.ComponentModel;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    public class BaseColumnModel : Model
    {
        public bool IsVisible 
        { 
            get { return _isVisible; }
            // Marks dirty and notifies even when the new value equals the old one, so any write at
            // all counts as a change.
            set 
            { 
                _isVisible = value;
                MarkDirty(); 
                OnPropertyChanged("IsVisible"); 
            }
        }

        /// <summary>
        /// Width of 100 reported by columns that do not declare their own value.
        /// </summary>
        public double DefaultColumnWidth
        {
            get { return 100; }
        }

        public double ColumnWidth
        {
            // The backing field starts at 0 until something assigns it; DefaultColumnWidth is not
            // copied into it here.
            get { return _width; }
            set 
            { 
                _width = value;
                MarkDirty(); 
                OnPropertyChanged("ColumnWidth"); 
            }
        }

        public ListSortDirection SortOrder
        {
            get { return _sortOrder; }
            // Starts as Ascending, the zero value of ListSortDirection, until first assigned.
            set
            {
                _sortOrder = value;
                MarkDirty();
                OnPropertyChanged("SortOrder");
            }
        }

        public bool IsSorting
        {
            get { return _isSorting; }
            set
            {
                _isSorting = value;
                MarkDirty();
                OnPropertyChanged("IsSorting");
            }
        }

        /// <summary>
        /// True once any of the four setters has run since construction or since the last
        /// MarkClean.
        /// </summary>
        public bool IsDirty
        {
            get { return _isDirty; }
        }

        /// <summary>
        /// Only resets the flag; no property notification is raised, so nothing bound to IsDirty is
        /// told about the reset.
        /// </summary>
        public void MarkClean()
        {
            _isDirty = false;
        }

        void MarkDirty()
        {
            _isDirty = true;
        }

        /// <summary>
        /// Base columns report true; NameColumnModel reports false instead.
        /// </summary>
        public bool IsOptional
        {
            get { return true; }
        }

        bool _isSorting;
        double _width;
        ListSortDirection _sortOrder;
        bool _isDirty;
        /// <summary>
        /// Columns start visible; the other fields start at their type defaults: not sorting, width
        /// 0, Ascending and not dirty.
        /// </summary>
        bool _isVisible = true;
    }
     
    /// <summary>
    /// ColumnModel for the File Name Column
    /// </summary>
    public class NameColumnModel : BaseColumnModel, IBrowserColumnModel
    {
        public string ColumnName
        {
            get { return "FileName"; }
        }

        public string ColumnLabel
        {
            // The label is fetched through StringTranslator on every read; nothing is cached in
            // the model.
            get { return StringTranslator.GetString("columnLabelNameString"); }
        }

        public BrowserSortKey SortKey
        {
            get { return BrowserSortKey.ByName; }
        }

        /// <summary>
        /// Reports 250 instead of the base 100 when read through this type.
        /// </summary>
        public double DefaultColumnWidth
        {
            get { return 250; }
        }

        public bool IsOptional
        {
            get { return false; }
        }

        /// <summary>
        /// Uses the record's display name, so it works for any record kind, whether or not it is
        /// backed by a file.
        /// </summary>
        public object GetFieldContent(DbRecord record)
        {
            return record.DisplayName;
        }

    }

    /// <summary>
    /// ColumnModel for the Extension Column
    /// </summary>
    public class FileExtensionColumnModel : BaseColumnModel, IBrowserColumnModel
    {
        public string ColumnName
        {
            get { return "FileExtension"; }
        }

        public string ColumnLabel
        {
            get { return StringTranslator.GetString("columnLabelFileExtensionString"); }
        }

        public BrowserSortKey SortKey
        {
            get { return BrowserSortKey.ByExtension; }
        }

        /// <summary>
        /// Resolves the owning file record: a file record is used directly, and a sub-record uses
        /// its SuperRecord if that is a file record. Any other record, or a sub-record whose parent
        /// is not a file, yields an empty string.
        /// </summary>
        public object GetFieldContent(DbRecord record)
        {
            DbFileRecord fileRecord = record as DbFileRecord;
            if (fileRecord == null)
            {
                DbSubRecord subRecord = record as DbSubRecord;
                if (subRecord != null)
                {
                    fileRecord = subRecord.SuperRecord as DbFileRecord;
                }
            }

            if (fileRecord == null)
            {
                return "";
            }

            return fileRecord.FileExtension;
        }
    }

    /// <summary>
    /// ColumnModel for the FileSize Column
    /// </summary>
    public class FileSizeColumnModel : BaseColumnModel, IBrowserColumnModel
    {
        public string ColumnName
        {
            get { return "FileSize"; }
        }

        public string ColumnLabel
        {
            get { return StringTranslator.GetString("columnLabelFileSizeString"); }
        }

        public BrowserSortKey SortKey
        {
            get { return BrowserSortKey.ByFileSize; }
        }

        /// <summary>
        /// Same file-record lookup as the extension column, but a record with no file behind it
        /// shows "-" instead of an empty cell.
        /// </summary>
        public object GetFieldContent(DbRecord record)
        {
            DbFileRecord fileRecord = record as DbFileRecord;
            if (fileRecord == null)
            {
                DbSubRecord subRecord = record as DbSubRecord;
                if (subRecord != null)
                {
                    fileRecord = subRecord.SuperRecord as DbFileRecord;
                }
            }

            if (fileRecord == null)
            {
                return "-";
            }

            // The size is returned as text from ToString, not as a number.
            return fileRecord.FileSize.ToString();
        }
    }

    /// <summary>
    /// ColumnModel for the ModificationTime column
    /// </summary>
    public class ModificationTimeColumnModel : BaseColumnModel, IBrowserColumnModel
    {
        public string ColumnName
        {
            get { return "ModificationTime"; }
        }

        public string ColumnLabel
        {
            get { return StringTranslator.GetString("columnLabelLastChangeString"); }
        }

        public BrowserSortKey SortKey
        {
            get { return BrowserSortKey.ByModificationTime; }
        }

        /// <summary>
        /// Only the date part is shown, through ToShortDateString; the time of day is dropped.
        /// </summary>
        public object GetFieldContent(DbRecord record)
        {
            return record.ModificationTime.ToShortDateString();
        }

    }

    /// <summary>
    /// ColumnModel for the Creation Time Column
    /// </summary>
    public class CreationTimeColumnModel : BaseColumnModel, IBrowserColumnModel
    {
        public string ColumnName
        {
            get { return "CreationTime"; }
        }

        public string ColumnLabel
        {
            get { return StringTranslator.GetString("columnLabelCreationTimeString"); }
        }

        public BrowserSortKey SortKey
        {
            get { return BrowserSortKey.ByCreationTime; }
        }

        public object GetFieldContent(DbRecord record)
        {
            return record.CreationTime.ToShortDateString();
        }
    }

    /// <summary>
    /// ColumnModel for the Tags Column
    /// </summary>
    public class TagColumnModel : BaseColumnModel, IBrowserColumnModel
    {
        public string ColumnName
        {
            get { return "Tags"; }
        }

        public string ColumnLabel
        {
            get { return StringTranslator.GetString("columnLabelTagsString"); }
        }

        public BrowserSortKey SortKey
        {
            get { return BrowserSortKey.ByTags; }
        }

        /// <summary>
        /// Joins tags with ";" and no trailing separator; for example, tags "a" and "b" give "a;b",
        /// and a record with no tags gives "".
        /// </summary>
        public object GetFieldContent(DbRecord record)
        {
            bool firstTag = true;
            string tags = "";
            foreach (string tag in record.Tags)
            {
                if (!firstTag)
                {
                    tags += ";";
                }
                tags += tag;
                firstTag = false;
            }

            return tags;
        }
    }

    /// <summary>
    /// ColumnModel for the Rating Column
    /// </summary>
    public class RatingColumnModel : BaseColumnModel, IBrowserColumnModel
    {
        public string ColumnName
        {
            get { return "Rating"; }
        }

        public string ColumnLabel
        {
            get { return StringTranslator.GetString("columnLabelRatingString"); }
        }

        public BrowserSortKey SortKey
        {
            get { return BrowserSortKey.ByRating; }
        }

        public object GetFieldContent(DbRecord record)
        {
            return record.Rating;
        }
    }
    

     /// <summary>
    /// ColumnModel for the Media Duration Column
    /// </summary>
    public class DurationColumnModel : BaseColumnModel, IBrowserColumnModel
    {
        public string ColumnName
        {
            get { return "Duration"; }
        }

        public string ColumnLabel
        {
            get { return StringTranslator.GetString("columnLabelDurationString"); }
        }

        public BrowserSortKey SortKey
        {
            get { return BrowserSortKey.ByDuration; }
        }

        /// <summary>
        /// A duration is shown only when it is assigned and finite, otherwise the cell is empty.
        /// When the frame length is also usable, the frame rate is derived as its reciprocal and
        /// frames are included. For example, 90 seconds with a 0.04 second frame length calls
        /// SecondsToTimeStringWithFrames(90, 25).
        /// </summary>
        public object GetFieldContent(DbRecord record)
        {
			MTime dur = record.Duration;
			if (dur.IsAssigned && !dur.IsInfinity)
			{
				MTime videoFrameDur = record.FrameLength;
				if (videoFrameDur.IsAssigned && !videoFrameDur.IsInfinity)
				{
					return TimeStringFormatter.SecondsToTimeStringWithFrames((double)dur, (double)((MTime)1.0 / videoFrameDur));
				}

				return TimeStringFormatter.SecondsToTimeString((double)dur);
			}

			return ""; 
        }
    }

    /// <summary>
    /// ColumnModel for the Missing Media Column
    /// </summary>
    public class MissingMediaColumnModel : BaseColumnModel, IBrowserColumnModel
    {
        public string ColumnName
        {
            get { return "MissingMedia"; }
        }

        public string ColumnLabel
        {
            get { return StringTranslator.GetString("columnLabelMissingMediaString"); }
        }

        public BrowserSortKey SortKey
        {
            get { return BrowserSortKey.ByMissingMedia; }
        }

        /// <summary>
        /// Always yields an empty string, whatever the record.
        /// </summary>
        public object GetFieldContent(DbRecord record)
        {
            return string.Empty;
        }
    }
}
