using System.ComponentModel;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	public class ImgCropPreviewView : View
	{
		private ImgCropPreviewControl _control = null;
        private IView _imgPresenterView = null;

		/// <summary>
		/// External name of the view
		/// </summary>
		public override string ViewName
		{
			get
			{
				return "ImgCropPreviewView";
			}
		}
		
		/// <summary>
		/// Reference to the UI element corresponding to this view.
		/// </summary>
		public override FrameworkElement UIElement
		{
			get
			{
				return _control;
			}
		}

		#region Constructor(s)
		public ImgCropPreviewView()
		{
            _control = new ImgCropPreviewControl();
			_control.DataContext = this;
            _control.Loaded += _control_Loaded;
            _control.SizeChanged += _control_SizeChanged;
        }
		#endregion Constructor(s)
		
		/// <summary>
		/// Initializes the View instance with the data passed into this function. 
		/// In derived classes that override Initialize(), it is imperative that the
		/// base class's implementation of this method be called.
		/// </summary>
		/// <param name="info">The information for the creation of this view</param>
		public override void Initialize(MVCInfo info)
		{
			base.Initialize(info);

            _imgPresenterView = FindView("ImagePresenterView", false);
            if (_imgPresenterView != null)
            {
                ImagePresenter Presenter = _imgPresenterView.UIElement as ImagePresenter;
                if (Presenter != null)
                {
                    Grid.SetColumn(Presenter, 2);
                    Grid.SetRow(Presenter, 2);
                    Presenter.Visibility = System.Windows.Visibility.Visible;
                    _control.ImagePresenterSplitGrid.Opacity = 1;
                    _control.ImagePresenterSplitGrid.Children.Add(Presenter);
                    Presenter.PropertyChanged += OnEmbeddedViewPropertyChanged;
                }
            }

        }

        // Need to sync size between preview control and canvas to update the canvas size at runtime
        // no mvc calling to refresh
        void _control_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            RefreshCanvas();
        }

        void _control_Loaded(object sender, RoutedEventArgs e)
        {
            RefreshCanvas();
        }

        private void RefreshCanvas()
        {
            (Model as ImgCropPreviewModel).IPM.PnZ.CanvasSize = new Size(_control.ActualWidth, _control.ActualHeight);
        }

		public override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
            base.OnModelPropertyChanged(sender, e);
            switch(e.PropertyName)
            {
                case "ShowFrameGrid":
                    ImagePresenter imgPresenter = _imgPresenterView.UIElement as ImagePresenter;
                    if (imgPresenter != null && imgPresenter != null && imgPresenter.MyModel != null && imgPresenter.MyModel.CurrentUserOperations != null && imgPresenter.MyModel.CurrentUserOperations.Count > 0)
                     {
                        ImageStraighten strightenOperation = imgPresenter.MyModel.CurrentUserOperations[0] as ImageStraighten;
                        if (strightenOperation == null)
                            return;
                        StraightenFrame sf = imgPresenter.overlays[strightenOperation] as StraightenFrame;
                        sf.GridMode = (Model as ImgCropPreviewModel).ShowFrameGrid ? StraightenFrameGridMode.Grid : StraightenFrameGridMode.Ruler;
                    }
                    break;
            }
		}

        void OnEmbeddedViewPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ImagePresenter imgPresenter = sender as ImagePresenter;

        }

        void SplitPnZChanged(object sender, PropertyChangedEventArgs e)
        {
            ImgCropPreviewModel m = Model as ImgCropPreviewModel;
            ImagePresenter view = _imgPresenterView.UIElement as ImagePresenter;
        }

        private ImagePresenterModel ipm { get { return (Model as ImgCropPreviewModel).IPM; } }
    }
}
