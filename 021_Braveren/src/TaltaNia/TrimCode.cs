namespace Braveren.TaltaNia
{
    public enum TrimCode
    {
        /// <summary>
        /// Zero is Unknown; every other code is built from an in part and an out part, and the same
        /// tags appear in both.
        /// </summary>
        Unknown,
        TC_RI__TC,
        TC_FI__TC,
        TC_GI__TC,
        TC___ROTC,
        TC___FOTC,
        TC___GOTC,
        TC_RI_ROTC,
        TC_RI_FOTC,
        TC_RI_GOTC,
        TC_FI_ROTC,
        TC_GI_ROTC,
        TC_FI_FOTC,
        TC_GI_FOTC,
        TC_FI_GOTC,
        TC_GI_GOTC,
        TC___RFOTC,
        TC_RFI__TC,
        TC_RI_RFOTC,
        TC_FI_RFOTC,
        TC_GI_RFOTC,
        TC_RFI_ROTC,
        TC_RFI_FOTC,
        TC_RFI_GOTC,
        /// <summary>
        /// The final member combines the RF tag on both sides.
        /// </summary>
        TC_RFI_RFOTC,

        // The engine's trim bits of a track (ISequence.GetTrimCode): no trim, the in edge alone
        // (left trim) and the out edge alone (right trim) are the codes above; the others follow.
        NULL_CODE = Unknown,
        EDIT_IN = TC_RI__TC,
        EDIT_OUT = TC___ROTC,
        CENTER = TC_RFI_RFOTC + 1,
        IN_CENTER,
        CENTER_OUT,
        SWAPPED,
        ASYM_VOL,
        ASYM_TRANS,
        ITEMS,
        SWAPPED_ASYM_VOL,
        SWAPPED_ALL_ASYM,
        EDIT_OUT_ASYM_VOL,
        EDIT_OUT_ASYM_TRANS,
        EDIT_OUT_ALL_ASYM,
        EDIT_IN_ASYM_VOL,
        EDIT_IN_ASYM_TRANS,
        EDIT_IN_ALL_ASYM
    }
}
