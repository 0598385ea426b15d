/*
 * Defines the sort keys a library browser column can use, a class pairing one of them with a
 * database sort key and direction, and the column model contract. A column has a name, label,
 * width, visibility and sort state. It reads cell content from a DbRecord and keeps a dirty state
 * alongside MarkClean.
 */
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia.AssetDb;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Members without explicit values are numbered from None = 0 in order, so inserting one in the
    /// middle shifts every later value.
    /// </summary>
    public enum BrowserSortKey
    {
        None,
        Keywords,
        Modified,
        Created,
        Tags,

        // Sort and group keys of the library columns and the grouping combo.
        Account,
        Album,
        Artist,
        AssetName,
        Bin,
        ByDuration,
        ByExtension,
        ByFileSize,
        ByFilename,
        ByMissingMedia,
        ByName,
        ByRating,
        Codec,
        Collection,
        Comment,
        Content,
        Creator,
        Custom,
        Date,
        DateTaken,
        DbKey,
        Dimensions,
        Directory,
        Duration,
        ENStart,
        Effects,
        FileExtension,
        FileLocation,
        FileSize,
        FileType,
        Folder,
        FrameRate,
        Genre,
        Location,
        LogMonth,
        LogYear,
        MediaCodec,
        MusicAlbum,
        MusicArtist,
        MusicGenre,
        Name,
        PhysicalSource,
        PurchaseOptions,
        QueryFavorites,
        Rating,
        Time,
        Type,
        VideoCodec,
        // Effects grouped by their category, and items by their index (no database field).
        Category,
        Index,

        // Names the library uses for the values above.
        NoSort = None,
        NoSortKeySpecified = None,
        ByTags = Tags,
        ByCreationTime = Created,
        CreationDate = Created,
        CreationTime = Created,
        ByModificationTime = Modified,
        ModificationDate = Modified,
        LastChange = Modified,
    }

    /// <summary>
    /// Holds a browser sort key, the matching database sort key and a Forward flag; the constructor
    /// sets all three, and the setters stay public.
    /// </summary>
    public class SortKeyMapping
    {
        public BrowserSortKey SortKey { get; set; }

        public DbRecordSortKey Key { get; set; }

        public bool Forward { get; set; }

        public SortKeyMapping(BrowserSortKey sortKey, DbRecordSortKey key, bool forward)
        {
            SortKey = sortKey;
            Key = key;
            Forward = forward;
        }
    }

    public interface IBrowserColumnModel : IModel, INotifyPropertyChanged
    {
        String ColumnName { get; }

        String ColumnLabel { get; }

        Boolean IsOptional { get; }

        Boolean IsVisible { get; set; }

        Double ColumnWidth { get; set; }

        Double DefaultColumnWidth { get; }

        BrowserSortKey SortKey { get; }

        ListSortDirection SortOrder { get; set; }

        Boolean IsSorting { get; set; }

        object GetFieldContent(DbRecord record);

        bool IsDirty { get; }

        void MarkClean();
    }

}
