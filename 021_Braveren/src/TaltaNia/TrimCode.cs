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
        TC_RFI_RFOTC
    }
}
