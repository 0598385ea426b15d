/*
 * Flag bits for an import check result; both bits together give 3.
 */
using System;

namespace Braveren.RenroTia.Api
{
    [Flags]
    public enum FileImportCheckResult
    {
        NotImported = 0,
        FileExists = 1,
        DuplicateExists = 2,

        /// <summary>
        /// Aliases reuse the values above and compare equal to them.
        /// </summary>
        NONE = NotImported,
        FileNotImported = NotImported,
        ALREADY_IMPORTED = FileExists,
        POSSIBLE_DUPLICATE = DuplicateExists,
    }
}
