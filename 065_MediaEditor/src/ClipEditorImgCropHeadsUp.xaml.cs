/*
 * Backs the crop tool's heads-up panel. It shows the crop effect's parameters in the Inspector and
 * switches a preview mode on and off, in which the crop frame shows its preview. SetImagePresenter
 * binds the parameters, the frame and the image clicks, and it must be called first. Preview
 * starts and stops with the preview button, and a click on the image or Escape ends it. On each
 * change, SetPreviewState walks up the logical parents to the MediaEditorViewControl to add or
 * remove an info message and an Escape handler, and to the MediaEditorHeadsUp to hide it during
 * preview.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace MediaEditor
{
    /// <summary>
    /// Interaction logic for ClipEditorImgCropHeadsUp.xaml
    /// </summary>
    public partial class ClipEditorImgCropHeadsUp : UserControl
    {
        #region private members
        CropFrame _CropAdorner = null;
        Border     _InfoBorder = null;
        #endregion

        #region public functions
        public ClipEditorImgCropHeadsUp()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The old binding is cleared first, so a call that fails leaves no parameters shown and no
        /// crop frame; a null argument returns false.
        /// </summary>
        public bool       SetImagePresenter(UIElement ui_elem, CropFrame crop_overlay, ImageCrop crop_effect)
        {
            _CropAdorner = null;
            Inspector.ItemsSource = null;

            if( null == ui_elem || null == crop_overlay || null == crop_effect )
            {
                return false;
            }

            ImageCrop editorModel = crop_effect as ImageCrop;
            if (editorModel == null)
                return false;

            Inspector.ItemsSource = editorModel.Parameters;

            
            _CropAdorner = crop_overlay;

            ui_elem.MouseLeftButtonDown += OnImagePresenterClick;

            return true;
        }
        #endregion

        #region event handling

        void PreviewClick(object sender, RoutedEventArgs e)
        {
            // A State of 0 means preview is off, so each click flips the mode.
            SetPreviewState( (ImageEditorbnCropPreview.State == 0) ? true : false );
        }
        void OnImagePresenterClick(object sender, MouseButtonEventArgs e)
        {
            // Any left click on the image ends the preview.
            SetPreviewState(false);
        }
        /// <summary>
        /// This handler is attached to the view control only while preview is on; marking the event
        /// handled keeps Escape from other handlers.
        /// </summary>
        void OnParentPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                SetPreviewState(false);
                e.Handled = true;
            }
        }
        #endregion

        #region private methods

        void SetPreviewState(bool bPreview )
        {
            ImageEditorbnCropPreview.State = bPreview ? 1 : 0;

            if (null != _CropAdorner)
            {
                _CropAdorner.ShowPreview = ((ImageEditorbnCropPreview.State == 1) ? true : false);
            }

            // The crop parameters cannot be edited while the preview is showing.
            Inspector.IsEnabled = !bPreview;

            DependencyObject parent = this.Parent;
            // Climbs the Parent links while each one is a FrameworkElement; if no view control is
            // found, the method returns here, so the heads-up visibility is left unchanged.
            while (parent != null && !(parent is MediaEditorViewControl) && parent is FrameworkElement)
            {
                parent = (parent as FrameworkElement).Parent;
            }

            if (null == parent || !(parent is MediaEditorViewControl))
                return;

            // Follows the requested state, whether or not a crop frame is set.
            if (bPreview)
            {
                // The info border holds a message from the image command resource dictionary and
                // is laid over the media content.
                _InfoBorder = new Border() { Style = Application.Current.Resources["Skin02_InfoBorder_Style"] as Style};

                ResourceDictionary res = new ResourceDictionary() { Source = new System.Uri("pack://application:,,,/X_MediaEditor;component/SubEditors/Image/ClipEditorImgCommands.xaml", UriKind.Absolute) };

                TextBox _text = new TextBox()
                {
                    Style = Application.Current.Resources["Skin02_CenterdInfoTextBox_Style"] as Style,
                    Text = (string)res["ImageEditorCropESCMessage"]
                };
                _InfoBorder.Child = _text;


                (parent as MediaEditorViewControl).MediaContentGrid.Children.Add(_InfoBorder);

                (parent as MediaEditorViewControl).PreviewKeyDown += OnParentPreviewKeyDown;

                // Focus is placed inside the view control so that its PreviewKeyDown, which
                // tunnels toward the focused element, receives the Escape key.
                System.Windows.Input.FocusManager.SetFocusedElement(parent, _text);
            }
            else
            {
                (parent as MediaEditorViewControl).MediaContentGrid.Children.Remove(_InfoBorder);
                _InfoBorder = null;
                (parent as MediaEditorViewControl).PreviewKeyDown -= OnParentPreviewKeyDown;
            }

            // A second walk from this control finds the enclosing MediaEditorHeadsUp, which is
            // collapsed during preview and shown again afterwards.
            DependencyObject hu = this.Parent;
            while (hu != null && !(hu is MediaEditorHeadsUp) && hu is FrameworkElement)
            {
                hu = (hu as FrameworkElement).Parent;
            }

            if (null == hu || !(hu is MediaEditorHeadsUp))
                return;

            (hu as MediaEditorHeadsUp).Visibility = bPreview ? Visibility.Collapsed : Visibility.Visible;
        }
        #endregion
    }
}
