/*
 * Copies record data between the managed DbRecord types and the native FcRecord shape. The
 * ConvertFromNativeRecord overloads build a file, effect or sub record from its kind-specific
 * fields. They share CopyFromNative for the common fields, which also splits stored tags into
 * plain and system tags. ToNativeRecord goes the other way and picks the native kind from the
 * record's runtime type. Times cross as seconds, with NaN standing for an unassigned MTime in both
 * directions.
 */
using System;
using System.Collections.Generic;

namespace Braveren.ElrenoServices.AssetDb
{
    internal partial class RecordConverter
    {
        public unsafe static DbRecord ConvertFromNativeRecord(CFileRecord* nativeRecord)
        {
            FcRecord native = nativeRecord->Record;
            // Type and path are constructor arguments; every other field is set afterwards.
            DbFileRecord record = new DbFileRecord(native.AssetType, native.Path);
            CopyFromNative(native, record);
            record.FileSize = native.FileSize;
            record.VideoCodec = native.VideoCodec;
            record.Album = native.Album;
            record.Artist = native.Artist;
            record.Genre = native.Genre;
            record.DateTaken = native.DateTaken;
            record.DateTakenYear = native.DateTakenYear;
            record.FilePixelX = native.PixelX;
            record.FilePixelY = native.PixelY;
            record.GroupPath = native.GroupPath;
            record.GroupID = native.GroupId;
            return record;
        }

        public unsafe static DbRecord ConvertFromNativeRecord(CFXRecord* nativeRecord)
        {
            FcRecord native = nativeRecord->Record;
            // The three ids and the display name go in through the constructor, and CopyFromNative
            // then sets DisplayName again from the same field.
            DbFxRecord record = new DbFxRecord(native.AssetType, native.EngineGuid, native.EffectGuid, native.UiGuid, native.DisplayName);
            CopyFromNative(native, record);
            // TypeFlags is stored as a uint natively and cast to the flags enum here.
            record.TypeFlags = (DbEffectTypeFlags)native.TypeFlags;
            record.DisplayOrder = native.DisplayOrder;
            return record;
        }

        public unsafe static DbRecord ConvertFromNativeRecord(CSubRecord* nativeRecord)
        {
            FcRecord native = nativeRecord->Record;
            // The super record's guid and the sub id path locate the sub record within its master.
            DbSubRecord record = new DbSubRecord(native.AssetType, native.SuperGuid, native.SubIdPath);
            CopyFromNative(native, record);
            return record;
        }

        /// <summary>
        /// The record's fields for the media database; its tags go there through SyncRecordTagsToDb.
        /// </summary>
        public static FcRecord ToNativeRecord(DbRecord record)
        {
            FcRecord native = new FcRecord();
            // Id is copied as it is; AddNativeRecord replaces it afterwards with the id the
            // database returns.
            native.Id = record.Id;
            native.AssetType = record.AssetType;
            native.Guid = record.Guid;
            native.DisplayName = record.DisplayName;
            native.GroupName = record.DisplayGroupName;
            native.Comment = record.Comment;
            native.Rating = record.Rating;
            native.CreationTime = record.CreationTime;
            native.ModificationTime = record.ModificationTime;
            // MTime values become seconds, and an unassigned time becomes NaN.
            native.Duration = ToSeconds(record.Duration);
            native.FrameLength = ToSeconds(record.FrameLength);
            native.ThumbnailTime = ToSeconds(record.ThumbnailTime);
            native.StatusFlags = (long)record.StatusFlags;
            native.Crc = record.Crc;
            native.IsFavorites = record.IsFavorites;
            native.IsPurchase = record.IsPurchase;
            native.PurchasedId = record.PurchasedID;
            native.ThumbnailUrl = record.ThumbnailURL;

            DbFileRecord file = record as DbFileRecord;
            DbFxRecord fx = record as DbFxRecord;
            DbSubRecord sub = record as DbSubRecord;
            // The casts are tried in the order file, effect, sub; a record of none of these types
            // leaves Kind at its default.
            if (file != null)
            {
                native.Kind = FcRecordKind.File;
                native.Path = file.FullPath;
                native.FileSize = file.FileSize;
                native.VideoCodec = file.VideoCodec;
                native.Album = file.Album;
                native.Artist = file.Artist;
                native.Genre = file.Genre;
                native.DateTaken = file.DateTaken;
                native.DateTakenYear = file.DateTakenYear;
                native.PixelX = file.FilePixelX;
                native.PixelY = file.FilePixelY;
                native.GroupPath = file.GroupPath;
                native.GroupId = file.GroupID;
            }
            else if (fx != null)
            {
                native.Kind = FcRecordKind.Fx;
                native.EngineGuid = fx.EngineGuid;
                native.EffectGuid = fx.EffectGuid;
                native.UiGuid = fx.UIGuid;
                native.TypeFlags = (uint)fx.TypeFlags;
                native.DisplayOrder = fx.DisplayOrder;
            }
            else if (sub != null)
            {
                native.Kind = FcRecordKind.Sub;
                native.SuperGuid = sub.SuperRecordId;
                native.SubIdPath = sub.SubIdPath;
                // ClipOut copies the seconds already stored in native.Duration, so it must stay
                // after that assignment; ClipIn is not set here.
                native.ClipOut = native.Duration;
            }
            return native;
        }

        /// <summary>
        /// Sets the record's tags in the media database, system tags in their wrapped form.
        /// </summary>
        private static void SyncTags(List<string> tagList, DbRecord srcRecord)
        {
            // The whole tag array is written under srcRecord.Id, so the id must already be the one
            // the database assigned.
            MayaFileCenterInterop.fc_api_set_record_tags(srcRecord.Id, tagList.ToArray());
        }

        private static void CopyFromNative(FcRecord native, DbRecord record)
        {
            // Sets only the common fields; the calling overload sets the kind-specific ones.
            record.Guid = native.Guid;
            record.DisplayName = native.DisplayName;
            record.DisplayGroupName = native.GroupName;
            record.Comment = native.Comment;
            record.Rating = native.Rating;
            record.CreationTime = native.CreationTime;
            record.ModificationTime = native.ModificationTime;
            record.Duration = ToMTime(native.Duration);
            record.FrameLength = ToMTime(native.FrameLength);
            record.ThumbnailTime = ToMTime(native.ThumbnailTime);
            // StatusFlags is a long natively and is cast to the flags enum; ToNativeRecord casts
            // it back.
            record.StatusFlags = (DbRecordStatusFlags)native.StatusFlags;
            record.Crc = native.Crc;
            record.IsFavorites = native.IsFavorites;
            record.IsPurchase = native.IsPurchase;
            record.PurchasedID = native.PurchasedId;
            record.ThumbnailURL = native.ThumbnailUrl;
            // Tags are appended: wrapped system tags go to the list of their class under the
            // unwrapped name, and any other tag goes to TagList.
            foreach (string tag in native.Tags)
            {
                string tagClass;
                string name;
                if (SystemTagUtil.UnwrapSystemTagName(tag, out tagClass, out name))
                {
                    record.GetSystemTagList(tagClass).Add(name);
                }
                else
                {
                    record.TagList.Add(tag);
                }
            }
        }

        /// <summary>
        /// An unassigned time is kept as NaN.
        /// </summary>
        public static double ToSeconds(MTime time)
        {
            return time.IsAssigned ? (double)time : double.NaN;
        }

        public static MTime ToMTime(double seconds)
        {
            // Inverse of ToSeconds: NaN gives Unassigned and 2.5 gives a 2.5-second MTime, so
            // assigned values round-trip unchanged.
            return double.IsNaN(seconds) ? MTime.Unassigned : (MTime)seconds;
        }
    }
}
