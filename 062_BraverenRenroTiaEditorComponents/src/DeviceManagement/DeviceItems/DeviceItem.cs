/*
 * Base for the items a device exposes. Two items are equal only when their runtime types match
 * exactly and their identifiers are equal by ordinal comparison. The hash comes from the
 * identifier alone, so equal items hash alike.
 */
using System;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.DeviceItems
{
    /// <summary>
    /// Node of a device's item tree, known by the identifier the device gives it.
    /// </summary>
    public abstract class DeviceItem
    {
        #region Members

        protected String _identifier;
        protected String _name;

        #endregion

        #region Constructors

        /// <summary>
        /// Leaves the identifier and name null. Such items are equal to any other null-identifier
        /// item of the same type, hash to 0, and ToString returns null.
        /// </summary>
        public DeviceItem()
        {
        }

        public DeviceItem(String identifier, String name)
        {
            _identifier = identifier;
            _name = name;
        }

        #endregion

        #region Properties

        public String Identifier
        {
            get { return _identifier; }
        }

        public String Name
        {
            get { return _name; }
        }

        public abstract Api.Import.DeviceManagement.DeviceType DeviceType { get; }

        #endregion

        #region Override methods

        public override Boolean Equals(Object obj)
        {
            DeviceItem item = obj as DeviceItem;
            // Items of different subclasses never compare equal, even when they share an
            // identifier.
            return item != null && item.GetType() == GetType() && String.Equals(item._identifier, _identifier);
        }

        public override int GetHashCode()
        {
            return _identifier == null ? 0 : _identifier.GetHashCode();
        }

        public override string ToString()
        {
            return _name;
        }

        #endregion
    }
}
