/*
 * Wraps a MaskAssetPreviewMediaPlayerSliderControl as a framework view. The constructor creates
 * the control, UIElement exposes it, and assigning Model also sets the data context of the
 * control's ViewModelContext. It builds no child views and finds no elements by name.
 */
using Braveren.AppFramework;
using System.ComponentModel;
using System.Windows;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    public class MaskAssetPreviewMediaPlayerSliderView : View, 
        IView, INotifyPropertyChanged, IPublicInterface
    {
        private MaskAssetPreviewMediaPlayerSliderControl _UserControl;
        private string _transportviewHint;

        public string Description
        {
            get { return "Preview Media Player Slider View"; }
        }

        public override string ViewName
        {
            get { return "MaskAssetPreviewMediaPlayerSlider"; }
        }

        public override IModel Model
        {
            set
            {
                base.Model = value;
                // Reads the Model getter after the base setter has run, so the control receives
                // whatever the base class stores.
                _UserControl.ViewModelContext.DataContext = Model;
            }
        }

        public override void Shutdown()
        {
            base.Shutdown();
        }

        public override FrameworkElement UIElement
        {
            get { return _UserControl; }
        }

        /// <param name="name"></param>
        /// <returns></returns>
        public override FrameworkElement GetElementByName(string name)
        {
            return null;
        }

        /// <param name="info"></param>
        public override void Initialize(MVCInfo info)
        {
            base.Initialize(info);
        }

        public override void CreateChildViews()
        {
        }

        public MaskAssetPreviewMediaPlayerSliderView()
        {
            _UserControl = new MaskAssetPreviewMediaPlayerSliderControl();
        }
    }
}
