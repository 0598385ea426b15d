/*
 * Hands out read-only or writable metadata objects for an image file and turns any exception from
 * their construction into a null result. The shown constructors only store the name and mode, so
 * the file is first opened on a later property access.
 */
using System;
using Braveren.AppFramework;

namespace Braveren.TaltaNia
{
    public class WicFileMetaDataAccess : IFileMetaDataAccess, IPublicInterface
    {
        public IReadOnlyFileMetaData GetReadOnlyMetaData(string fileName)
        {
            try
            {
                return new WicReadOnlyMetaData(fileName);
            }
            catch (Exception) 
            {
                return null;
            }
        }

        public IFileMetaData GetWritableMetaData(string fileName)
        {
            // By default the file's creation, write and access times are restored after each
            // write.
            return GetWritableMetaData(fileName, FileMetaDataWriteMode.preserveAllDates);
        }

        public IFileMetaData GetWritableMetaData(string fileName, FileMetaDataWriteMode mode)
        {
            try
            {
                return new WicWritableMetaData(fileName, mode);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public string Description
        {
            get { return "WicFileMetaDataAccess"; }
        }
    }
}
