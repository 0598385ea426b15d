using System.Windows;
using System.Windows.Controls;
using System.Windows.Annotations;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Interaction logic for ImgCropPreviewControl.xaml
    /// </summary>
    public partial class ImgCropPreviewControl : UserControl
    {
        public ImgCropPreviewControl()
        {
            InitializeComponent();
                        
        }
    }

}
