/*
 * Plain mutable data holder describing one added record; it has no logic or validation, so each
 * property keeps its default until a caller sets it.
 */
using System;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    public class LastAddedRecordInfo
    {
        public LastAddedRecordInfo()
        {
            // Nothing to initialize.
        }

        public UInt32 RecordId { get; set; }

        public string Name { get; set; }

        public string TreeModelName { get; set; }

        public string GroupPath { get; set; }

        /// <summary>
        /// Defaults to DateTime.MinValue until set.
        /// </summary>
        public DateTime DateAdded { get; set; }
    }
}
