/*
 * Result of IDVDInfo.GetMenuInfo: the list of buttons on one DVD menu.
 */
using System.Collections.Generic;

namespace Braveren.TaltaNia
{
    public interface IDVDMenuInfo
    {
        IList<IDVDButton> Buttons { get; }
    }
}
