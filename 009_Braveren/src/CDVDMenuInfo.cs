/*
 * A serializable holder for a DVD menu's button list. The setter stores the list reference as
 * given, without copying.
 */
using System;
using System.Collections.Generic;

using Braveren.AppFramework;
using Braveren.TaltaNia;

[Serializable]
class CDVDMenuInfo : IDVDMenuInfo
{
    private IList<IDVDButton> _buttons;
    public IList<IDVDButton> Buttons 
    {
        get { return _buttons; }
        set { _buttons = value; }
    }        
};
