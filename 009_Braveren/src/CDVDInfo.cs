using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;

public class CDVDInfo : IDVDInfo
{
    private static CDVDInfo _instance;
    public string Description { get {return "IDVDMenuInfo";} }

    /// <summary>
    /// Double-checked lock on the type object. The inner check stops two threads from both creating
    /// an instance.
    /// </summary>
    public static CDVDInfo Instance()
    {
        if (null == _instance)
        {
            lock (typeof(CDVDInfo))
            {
                if (null == _instance)
                {
                    _instance = new CDVDInfo();
                }
            }
        }
        return _instance;
    }

    internal CDVDInfo()
    {
    }

    /// <summary>
    /// The buttons of the menu as the title renderer lays them out in the video format given (their
    /// ids, links and places); null without a project or menu.
    /// </summary>
    public virtual IDVDMenuInfo GetMenuInfo(IDVDProject dvdProject, IDVDMenu menu, VideoFormat videoFormat)
    {
        if (dvdProject == null || menu == null)
            return null;

        CDVDMenuInfo info = new CDVDMenuInfo();
        info.Buttons = NativeMenuRenderer.GetButtons(dvdProject, menu, videoFormat);
        return info;
    }
}
