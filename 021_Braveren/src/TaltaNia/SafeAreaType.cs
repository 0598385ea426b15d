namespace Braveren.TaltaNia
{
    public enum SafeAreaType
    {
        /// <summary>
        /// All = 0x1 + 0x10 = 0x11, the same as OR because the bits do not overlap.
        /// </summary>
        HDTV = 0x1,
        MobileDevice = 0x10,
        All = (HDTV) + (MobileDevice),
        // No safe area shown.
        eSafeAreaOff = 0,
    }
}
