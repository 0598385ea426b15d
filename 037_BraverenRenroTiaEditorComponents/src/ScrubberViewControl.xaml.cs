/*
 * Code-behind holding the ScrubberType dependency property, which defaults to Wbubble. It sets the
 * model as DataContext before the markup loads, so the markup's elements inherit it.
 */
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Interaction logic for ScrubberView.xaml
    /// </summary>
    public partial class ScrubberViewControl : UserControl
    {
        /// <summary>
        /// DependencyProperty for ScrubberView property
        /// </summary>
        public static readonly DependencyProperty ScrubberTypeProperty =
            DependencyProperty.Register("ScrubberType", typeof(Braveren.AppFramework.WPF.ScrubberView), typeof(ScrubberViewControl), new PropertyMetadata(Braveren.AppFramework.WPF.ScrubberView.Wbubble));

        /// <summary>
        /// The ScrubberView to Display
        /// </summary>
        public Braveren.AppFramework.WPF.ScrubberView ScrubberType
        {
            // Backed by ScrubberTypeProperty, so markup can bind or style it;
            // ScrubberView.ScrubberType reads and writes through here.
            get { return (Braveren.AppFramework.WPF.ScrubberView)GetValue(ScrubberTypeProperty); }
            set { SetValue(ScrubberTypeProperty, value); }
        }

        public ScrubberViewControl(IModel model)
        {
            // Set before InitializeComponent so elements created from the markup see the model at
            // once.
            this.DataContext = model;
            InitializeComponent();
        }
	}
}
