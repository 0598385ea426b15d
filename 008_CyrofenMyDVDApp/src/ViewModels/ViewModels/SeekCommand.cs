
/*
 * Seek commands numbered from zero, with SEEKBEGIN to SEEKTIME as 1 to 5.
 */
namespace Cyrofen.MyDVDApp.ViewModels.ViewModels
{
    internal enum SeekCommand
    {
        //only works with DVD/VCD 
        SEEKPOS = 0,
        SEEKBEGIN,
        SEEKPREV,
        SEEKNEXT,
        SEEKEND,
        SEEKTIME
    };
}
