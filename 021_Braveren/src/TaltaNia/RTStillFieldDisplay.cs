/*
 * Which field a still shows: default 0, upper 1, lower 2, and both 3, which equals 1 | 2.
 */
namespace Braveren.TaltaNia
{
    public enum RTStillFieldDisplay : int
    {
        SFD_Default = 0,
        SFD_Upper = 1,
        SFD_Lower = 2,
        SFD_Both = 3
    }
}
