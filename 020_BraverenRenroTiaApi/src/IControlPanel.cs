using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.Api
{
    //description from PinnacleServices
    //More versatile way to list registered config panels. Standard Hosting application retrieves INotifyList object and binds
    //IConfigurablePanelInfo.CategoryName to the TreeView.ItemsSource, IConfigurablePanelInfo.Category to the HierarchicalDataTemplate.ItemsSource binding, and 
    //IConfigurablePanelInfo.Name/IConfigurablePanelInfo.Header to a common DataTemplate
    public interface IControlPanel : IPublicInterface
    {
        //To be compatible with old implementation, "prio" is a self sorted value, and "prioWithinSubcategory" is sorted within subcategory.
        //CategoryName is the Editor name that the model in.
        //Category is listed on the left panel.
        //Subcategory is listed in the right panel when left row selected.
        bool Register(int priority, string category, string subCategory, int prioWithinSubcategory, IModel model, string header, ILinkedToolTip linkedTooltipholder = null);

        /// <summary>
        /// Arguments must match those given to Register so that the same entry is removed.
        /// </summary>
        bool Unregister(int priority, string category, string subCategory, int prioWithinSubcategory, IModel model);
    }
}
