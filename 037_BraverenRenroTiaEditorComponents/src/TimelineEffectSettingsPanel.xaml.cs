/*
 * Code-behind for a settings panel whose XAML binds to four dependency properties: the inspector
 * register containers and the widths of a head, space and content column. By default the head
 * column takes all the space (1*) while the other two are zero pixels wide. RefreshItems lets
 * callers force the Inspector element to rebuild its item views.
 */
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Interaction logic for TimelineEffectSettingsPanel.xaml
    /// </summary>
    public partial class TimelineEffectSettingsPanel : UserControl
    {
        /// <summary>
        /// The default is looked up in the application resources when the static fields are
        /// initialized, so that resource must already be loaded when the type is first used, or
        /// FindResource throws; the single object found serves as the default for every panel.
        /// </summary>
        public static DependencyProperty RegisterContainersProperty = DependencyProperty.Register(
        "RegisterContainers", typeof(InspectorRegisterContainerList), typeof(TimelineEffectSettingsPanel),
        new PropertyMetadata(Application.Current.FindResource("TimelineMediaEditorInspectorRegisterContainerList")));
        
        public static DependencyProperty HeadColumnWidthProperty = DependencyProperty.Register("HeadColumnWidth",
        typeof(GridLength), typeof(TimelineEffectSettingsPanel), new PropertyMetadata(new GridLength(1, GridUnitType.Star)));

        public static DependencyProperty SpaceColumnWidthProperty = DependencyProperty.Register("SpaceColumnWidth",
        typeof(GridLength), typeof(TimelineEffectSettingsPanel), new PropertyMetadata(new GridLength(0)));
              
        public static DependencyProperty ContentColumnWidthProperty = DependencyProperty.Register("ContentColumnWidth",
        typeof(GridLength), typeof(TimelineEffectSettingsPanel), new PropertyMetadata(new GridLength(0)));

        public TimelineEffectSettingsPanel()
        {
            InitializeComponent();
        }

        public InspectorRegisterContainerList RegisterContainers
        {
            get
            {
                return (InspectorRegisterContainerList)GetValue(RegisterContainersProperty);
            }
            set
            {
                SetValue(RegisterContainersProperty, value);
            }
        }

        public GridLength HeadColumnWidth
        {
            get
            {
                return (GridLength)GetValue(HeadColumnWidthProperty);
            }
            set
            {
                SetValue(HeadColumnWidthProperty, value);
            }
        }

        public GridLength SpaceColumnWidth
        {
            get
            {
                return (GridLength)GetValue(SpaceColumnWidthProperty);
            }
            set
            {
                SetValue(SpaceColumnWidthProperty, value);
            }
        }

        public GridLength ContentColumnWidth
        {
            get
            {
                return (GridLength)GetValue(ContentColumnWidthProperty);
            }
            set
            {
                SetValue(ContentColumnWidthProperty, value);
            }
        }

        /// <summary>
        /// Refresh re-reads the item source, for changes that raised no collection notification.
        /// </summary>
        public void RefreshItems()
        {
            Inspector.Items.Refresh();
        }
    }
}
