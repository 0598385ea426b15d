using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.Smart.Controls
{
    /// <summary>
    /// Interaction logic for SmartTransportViewRuler.xaml
    /// </summary>
    public partial class SmartTransportControlRuler : UserControl
    {
        /// <summary>
        /// The default start of 0 means the ruler shows from the beginning until a binding sets a
        /// start.
        /// </summary>
        public static readonly DependencyProperty VisibleStartTimeProperty = 
            DependencyProperty.Register("VisibleStartTime", typeof(double), typeof(SmartTransportControlRuler), new FrameworkPropertyMetadata((double)0, FrameworkPropertyMetadataOptions.None));
        /// <summary>
        /// Defaults to 0, an empty span, until a binding supplies the visible length.
        /// </summary>
        public static readonly DependencyProperty VisibleTimespanProperty = 
            DependencyProperty.Register("VisibleTimespan", typeof(double), typeof(SmartTransportControlRuler), new FrameworkPropertyMetadata((double)0, FrameworkPropertyMetadataOptions.None));
        
        /// <summary>
        /// Gets or sets visible start time.
        /// </summary>
        public double VisibleStartTime
        {
            get { return (double)GetValue(VisibleStartTimeProperty); }
            set { SetValue(VisibleStartTimeProperty, value); }
        }

        /// <summary>
        /// Gets or sets visible time span.
        /// </summary>
        public double VisibleTimespan
        {
            get { return (double)GetValue(VisibleTimespanProperty); }
            set { SetValue(VisibleTimespanProperty, value); }
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="SmartTransportControlRuler"/> class.
        /// </summary>
        public SmartTransportControlRuler()
        {
            // Builds the inner TransportControlRuler; the properties above are then set through
            // bindings against the DataContext.
            InitializeComponent();
        }
    }
}
