/*
 * Adds file size, extension and creation time to a device item. Equality still comes only from the
 * base class's type and identifier check.
 */
using System;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.DeviceItems
{
    /// <summary>
    /// Leaf of a device's item tree: a file with its size, extension (with the dot) and date.
    /// </summary>
    public abstract class FileDeviceItem : DeviceItem
    {
        #region Members

        protected Int64 _itemSize;
        protected String _extension;
        /// <summary>
        /// Neither constructor sets this field, so it stays at default(DateTime) unless a subclass
        /// assigns the protected field.
        /// </summary>
        protected DateTime _creationDateTime;

        #endregion

        #region Constructors

        public FileDeviceItem()
        {
        }

        public FileDeviceItem(String identifier, String name, Int64 itemSize, String extension)
            : base(identifier, name)
        {
            _itemSize = itemSize;
            _extension = extension;
        }

        #endregion

        #region Properties

        public Int64 ItemSize
        {
            get { return _itemSize; }
        }

        public String Extension
        {
            get { return _extension; }
        }

        public DateTime CreationDateTime
        {
            get { return _creationDateTime; }
        }

        #endregion
    }
}
