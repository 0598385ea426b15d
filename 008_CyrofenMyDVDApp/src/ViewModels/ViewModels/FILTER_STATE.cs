/*
 * Filter graph states numbered from 1, so zero names no state.
 */
using DSBurner;
using GraphBuilderLib;

namespace Cyrofen.MyDVDApp.ViewModels.ViewModels
{
    internal enum FILTER_STATE
    {
        State_Running = 1,
        State_Stopped = 2,
        State_Paused  = 3
    }
}
