/*
 * Asks a view to refresh for the listed object changes. The change flags say what changed, and the
 * bool can force the refresh.
 */
namespace Braveren.RenroTia.Api
{
    using System.Collections.Generic;
    using Braveren.TaltaNia;


    public delegate void ViewRefreshEventHandler(IList< ObjectChangedInfo > changeInfos, ViewChangeStates viewChangeState, bool bForceRefresh);
}
