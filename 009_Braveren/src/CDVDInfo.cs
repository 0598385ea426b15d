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
}
