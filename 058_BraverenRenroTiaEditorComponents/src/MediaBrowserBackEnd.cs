using Braveren.AppFramework;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// The library's link to the asset database: maps the browser's sort and group keys onto the
    /// database's keys and turns a scene into a clip of the library.
    /// </summary>
    public class MediaBrowserBackEnd
    {
        /// <summary>
        /// The database key that sorts or groups by the given browser key; Unsorted for a key the
        /// database has no field for.
        /// </summary>
        public static DbRecordSortKey ToDbSortKey(BrowserSortKey key)
        {
            switch (key)
            {
                case BrowserSortKey.Name:
                case BrowserSortKey.AssetName:
                case BrowserSortKey.ByName:
                case BrowserSortKey.ByFilename:
                    return DbRecordSortKey.DisplayName;
                case BrowserSortKey.Directory:
                    return DbRecordSortKey.DisplayGroup;
                case BrowserSortKey.Folder:
                    return DbRecordSortKey.FileGroup;
                case BrowserSortKey.Rating:
                case BrowserSortKey.ByRating:
                    return DbRecordSortKey.Rating;
                case BrowserSortKey.Created:
                case BrowserSortKey.Date:
                    return DbRecordSortKey.CreationDate;
                case BrowserSortKey.Modified:
                    return DbRecordSortKey.ModifiedDate;
                case BrowserSortKey.FileSize:
                case BrowserSortKey.ByFileSize:
                    return DbRecordSortKey.FileSize;
                case BrowserSortKey.Tags:
                case BrowserSortKey.Keywords:
                    return DbRecordSortKey.Tags;
                case BrowserSortKey.Type:
                case BrowserSortKey.FileType:
                    return DbRecordSortKey.AssetType;
                case BrowserSortKey.FileExtension:
                case BrowserSortKey.ByExtension:
                    return DbRecordSortKey.FileExtension;
                case BrowserSortKey.Duration:
                case BrowserSortKey.ByDuration:
                    return DbRecordSortKey.Duration;
                case BrowserSortKey.ByMissingMedia:
                    return DbRecordSortKey.MissingMedia;
                case BrowserSortKey.VideoCodec:
                case BrowserSortKey.Codec:
                case BrowserSortKey.MediaCodec:
                    return DbRecordSortKey.VideoCodec;
                case BrowserSortKey.Album:
                case BrowserSortKey.MusicAlbum:
                    return DbRecordSortKey.Album;
                case BrowserSortKey.Artist:
                case BrowserSortKey.MusicArtist:
                    return DbRecordSortKey.Artist;
                case BrowserSortKey.Genre:
                case BrowserSortKey.MusicGenre:
                    return DbRecordSortKey.Genre;
                case BrowserSortKey.DateTaken:
                    return DbRecordSortKey.DateTaken;
                case BrowserSortKey.Dimensions:
                    return DbRecordSortKey.Dimensions;
                case BrowserSortKey.FrameRate:
                    return DbRecordSortKey.FramesPerSecond;
                default:
                    return DbRecordSortKey.Unsorted;
            }
        }

        /// <summary>
        /// Stores the scene (a sub-record of its master file) as a record of its own in the library.
        /// Returns the new record's id, or DbRecord.InvalidId when the item is no scene or the
        /// database refuses it.
        /// </summary>
        public static uint CreateLibraryClip(IDbObject dbObject)
        {
            DbSubRecord scene = dbObject == null ? null : dbObject.Record as DbSubRecord;
            if (scene == null)
            {
                return DbRecord.InvalidId;
            }
            DbSubRecord clip = new DbSubRecord(scene.AssetType, scene.SuperRecordId, scene.SubIdPath);
            clip.DisplayName = scene.DisplayName;
            clip.DisplayGroupName = scene.DisplayGroupName;
            return PublicInterface.Get<IAssetDb>().AddRecord(clip) ? clip.Id : DbRecord.InvalidId;
        }
    }
}
