/*
 * Code-behind for a settings panel whose RegisterContainers dependency property defaults to the
 * application resource named MaskEditorInspectorRegisterContainerList.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Interaction logic for MaskEffectSettingsPanel.xaml
    /// </summary>
    public partial class MaskEffectSettingsPanel : UserControl
    {
        /// <summary>
        /// The default is looked up once, when the static field is initialized, so
        /// Application.Current and that resource must exist before the panel type is first used;
        /// FindResource throws if the key is missing.
        /// </summary>
        public static DependencyProperty RegisterContainersProperty =
        DependencyProperty.Register("RegisterContainers", typeof(InspectorRegisterContainerList), typeof(MaskEffectSettingsPanel),
            new PropertyMetadata(Application.Current.FindResource("MaskEditorInspectorRegisterContainerList")));
        public InspectorRegisterContainerList RegisterContainers
        {
            get { return (InspectorRegisterContainerList)GetValue(RegisterContainersProperty); }
            set { SetValue(RegisterContainersProperty, value); }
        }
        public MaskEffectSettingsPanel()
        {
            InitializeComponent();
        }
    }
}
