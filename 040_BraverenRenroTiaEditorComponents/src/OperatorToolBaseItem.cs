using System.Windows;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.Util
{
    public class OperatorToolBaseItem : ContentControl
    {
        #region attribute

        /// <summary>
        /// A dependency property which flags this object as custom tool item. 
        /// </summary>
        public static readonly DependencyProperty ToolProperty = DependencyProperty.Register("Tool", typeof(OperatorToolBase), typeof(OperatorToolBaseItem), new UIPropertyMetadata(null, new PropertyChangedCallback(OnToolChanged)));
        #endregion

        #region properties
        /// <summary>
        /// This holds reference to the data behind this interactive element.
        /// </summary>
        private OperatorToolBase _tool;
        #endregion

        #region constructors
        /// <summary>
        /// Initializes the control.
        /// </summary>
        public OperatorToolBaseItem()
        {
            // The item starts hidden and stretched to fill its container. Something else must set
            // Visibility before it shows.
            Visibility = Visibility.Hidden;
            HorizontalAlignment = HorizontalAlignment.Stretch;
            VerticalAlignment = VerticalAlignment.Stretch;
        }
        #endregion

        #region methods

        /// <summary>
        /// This callback runs on every change of ToolProperty and keeps the plain field in step
        /// with the dependency property.
        /// </summary>
        private static void OnToolChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            OperatorToolBaseItem UI = d as OperatorToolBaseItem;
            // A new value that is not an OperatorToolBase is stored as null because of the "as"
            // cast.
            UI.Tool = e.NewValue as OperatorToolBase;
        }
        #endregion


        public OperatorToolBase Tool
        {
            get
            {
                return _tool;
            }
            // The setter is private, so only the ToolProperty callback can change it. Set
            // ToolProperty instead of this property.
            private set
            {
                _tool = value;
            }
        }

    }
}
