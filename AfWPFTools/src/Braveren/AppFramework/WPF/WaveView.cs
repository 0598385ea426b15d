using System.Windows;
using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Shows audio wave data.
    /// </summary>
    public class WaveView : Control
    {
        private bool _disableLayout;

        /// <summary>
        /// While true the view is not laid out again on each change; setting it false lays it out once.
        /// </summary>
        public bool DisableLayout
        {
            get { return _disableLayout; }
            set
            {
                _disableLayout = value;
                if (!value)
                {
                    InvalidateMeasure();
                    InvalidateVisual();
                }
            }
        }
    }
}
