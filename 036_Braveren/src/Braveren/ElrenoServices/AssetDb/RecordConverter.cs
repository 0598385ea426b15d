/*
 * Converts native database records into managed DbRecord objects and supports the native tag and
 * path calls. ToDbRecord tries the native record as a file record, then an FX record, then a
 * sub-record, converts the first that matches and stamps the given id. SyncRecordTagsToDb flattens
 * plain and system tags into one list for SyncTags. CliArrayFromNativePath copies a native ID path
 * into an int array that ends with 0.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Collections.Generic;

using Braveren.AppFramework;
using Braveren.ElrenoServices;
using InteropUtil;


namespace Braveren.ElrenoServices.AssetDb
{
    internal partial class RecordConverter
    {
        public unsafe static DbRecord ToDbRecord(CPMainRecord* nativeRecord, uint recordId)
        {
            DbRecord retVal = null;


            CFileRecord* nativeFileRecord = nativeRecord->CastToFileRecord();
            if (nativeFileRecord != null)
            {
                retVal = ConvertFromNativeRecord(nativeFileRecord);
                DbFileRecord dbRecord = (DbFileRecord)retVal;


                // In 105349  ISR-4 :Added Condition for retrieving DateTakenYear as Metadata doesn't have
                // this information right now
                if (dbRecord.DateTaken != "" && dbRecord.DateTaken != "No Date Taken" && dbRecord.DateTakenYear == "" && dbRecord.AssetType == 3)
                {
                    // The year is taken from the modification time, for example 2019 gives "2019",
                    // and is also written back to the native record. The using block disposes the
                    // native string right after the call.
                    dbRecord.DateTakenYear = dbRecord.ModificationTime.Year.ToString();
                    ManagedFileHandle nativeString = new ManagedFileHandle(dbRecord.DateTakenYear);
                    using (nativeString)
                    {
                        nativeFileRecord->SetDateTakenYear(nativeString);
                    }
                }

                DebugLog.Traceln(6, 11, "RecordConverter::ToDbRecord({0}): retrieved record", recordId);
            }
            else
            {
                CFXRecord* nativeFXRecord = nativeRecord->CastToFXRecord();
                if (nativeFXRecord != null)
                {
                    retVal = ConvertFromNativeRecord(nativeFXRecord);

                    DebugLog.Traceln(6, 11, "RecordConverter::ToDbRecord({0}): retrieved FxRecord", recordId);
                }
                else
                {
                    CSubRecord* nativeSubRecord = nativeRecord->CastToSubRecord();
                    if (nativeSubRecord != null)
                    {
                        retVal = ConvertFromNativeRecord(nativeSubRecord);

                        DebugLog.Traceln(6, 11, "RecordConverter::ToDbRecord({0}): retrieved SubRecord", recordId);
                    }
                }
            }

            // The id always comes from the caller's recordId argument, not from the converted
            // data.
            retVal.Id = recordId;

            return retVal;
        }

        public static void SyncRecordTagsToDb(DbRecord srcRecord)
        {
////////////////////////////////////////////////
//  Process normal tags plus all system tags  //
////////////////////////////////////////////////
            List<string> tagList = new List<string>();
            // Plain tags come first; each system tag is then wrapped together with its class id by
            // SystemTagUtil.WrapSystemTagName, so the single list passed to SyncTags carries both
            // kinds.
            tagList.AddRange(srcRecord.Tags);
            // For each of the system tags (Outlook, Search, Bookmarks, etc),
            // get all the tags and append them to the return list
            foreach (string systemTagClass in srcRecord.SystemTagClassIds)
            {
                foreach(string sysTag in srcRecord.GetSystemTags(systemTagClass))
                {
                  String tagName = SystemTagUtil.WrapSystemTagName(systemTagClass, sysTag);
                  tagList.Add(tagName);
                }
            }

            // ...then do the sync midl call
            SyncTags(tagList, srcRecord);
        }

        public unsafe static int[] CliArrayFromNativePath(CObjPath* path)
        {
            // One extra slot holds a terminating 0: a path of IDs {5,7} gives [5,7,0], and an
            // empty path gives [0] without reading the native IDs.
            uint length = path->GetLength() + 1;
            int[] idArray = new int[length];
            if (length > 1)
            {
                IntPtr intPtr = new IntPtr(path->GetIDs().Pointer);
                Marshal.Copy(intPtr, idArray, 0, (int)length - 1);
            }
            idArray[length - 1] = 0;

            return idArray;
        }


    } // end of class RecordConverter



} // end of namespace Braveren.ElrenoServices.AssetDb 
