// Stand-in for the WPF Toolkit's Accordion: a stack of items of which one at a time is open.
namespace System.Windows.Controls
{
    public class Accordion : ItemsControl
    {
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is AccordionItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new AccordionItem();
        }

        /// <summary>
        /// An item that opens closes the one that was open.
        /// </summary>
        internal void OnItemSelected(AccordionItem selected)
        {
            foreach (object item in Items)
            {
                AccordionItem other = ItemContainerGenerator.ContainerFromItem(item) as AccordionItem ?? item as AccordionItem;
                if (other != null && other != selected)
                {
                    other.IsSelected = false;
                }
            }
        }
    }
}
