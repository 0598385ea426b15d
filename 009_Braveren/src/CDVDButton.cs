/*
 * A serializable data holder for one DVD menu button: reference id, button id, geometry and button
 * type. All are plain read-write properties with no checks.
 */
using System;

using Braveren.AppFramework;
using Braveren.TaltaNia;


[Serializable]
class CDVDButton : IDVDButton
{
    private int _refId;
    public int RefId
    {
        get { return _refId; }
        set { _refId = value; }
    }
    private int _buttonId;
    public int ButtonId
    {
        get { return _buttonId; }
        set { _buttonId = value; }
    }
    private IObjectGeometry _geometry;
    public IObjectGeometry Geometry
    {
        get { return _geometry; }
        set { _geometry = value; }
    }
    private DVDButtonType _buttontype; 
    public DVDButtonType ButtonType
    {
        get { return _buttontype; }
        set { _buttontype = value; }
    }

};
