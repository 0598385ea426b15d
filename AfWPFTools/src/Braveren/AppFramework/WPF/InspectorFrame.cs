using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// The frame of an inspector: shows the properties of its bag.
    /// </summary>
    public class InspectorFrame : ContentControl
    {
        private ValuePropertyBag _bag;

        public ValuePropertyBag Bag
        {
            get { return _bag; }
            set
            {
                _bag = value;
                DataContext = value;
            }
        }
    }
}
