using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents.MatchColorEditor
{
    /// <summary>
    /// The match-color editor's view: the reference and target previews with the convert and
    /// reset buttons (MatchColorEditorControl), and a thumbnail per clip in the bottom bar.
    /// </summary>
    internal class MatchColorEditorView : View
    {
        private readonly MatchColorEditorControl _userControl = new MatchColorEditorControl();

        public override string ViewName
        {
            get { return "MatchColorEditorView"; }
        }

        public override FrameworkElement UIElement
        {
            get { return _userControl; }
        }

        /// <summary>
        /// The previews' inlays and transports are made before the control loads, as their
        /// control expects.
        /// </summary>
        public override void CreateChildViews()
        {
            base.CreateChildViews();

            MatchColorEditorModel model = Model as MatchColorEditorModel;
            if (model == null)
                return;

            _userControl.View = this;
            _userControl.DataContext = model;
            foreach (MatchColorPreviewModel preview in new[] { model.ReferencePreview, model.TargetPreview })
            {
                preview.CreateInlayView();
                preview.CreateTransportButtonsView();
            }
            _userControl.ReferencePreview.DataContext = model.ReferencePreview;
            _userControl.TargetPreview.DataContext = model.TargetPreview;

            StackPanel thumbnails = new StackPanel();
            thumbnails.Orientation = Orientation.Horizontal;
            foreach (InputValueProperty input in model.Inputs)
            {
                MatchColorThumbnail thumbnail = new MatchColorThumbnail();
                thumbnail.DataContext = input;
                thumbnails.Children.Add(thumbnail);
            }
            _userControl.EditorBottomBar.Child = thumbnails;
        }
    }
}
