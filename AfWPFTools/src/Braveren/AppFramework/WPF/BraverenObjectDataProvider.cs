using System.Windows;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// The program's object data provider.
    /// </summary>
    public class BraverenObjectDataProvider : System.Windows.Data.ObjectDataProvider
    {

    }
}
