using Braveren.AppFramework.WPF;
using System.Windows;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    /// <summary>
    /// Interaction logic for EffectSettingsPanel.xaml
    /// </summary>
    public partial class EffectSettingsPanel : UserControl
    {
        public EffectSettingsPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The default is looked up once, when this type is first used, so the application and its
        /// resource must exist by then; every panel without its own value shares that one list.
        /// </summary>
        public static DependencyProperty RegisterContainersProperty = DependencyProperty.Register(
            "RegisterContainers", typeof(InspectorRegisterContainerList), typeof(EffectSettingsPanel), new PropertyMetadata(Application.Current.TryFindResource("InspectorRegisterContainerList")));

        public InspectorRegisterContainerList RegisterContainers
        {
            get => (InspectorRegisterContainerList)GetValue(RegisterContainersProperty);
            set => SetValue(RegisterContainersProperty, value);
        }
    }
}
