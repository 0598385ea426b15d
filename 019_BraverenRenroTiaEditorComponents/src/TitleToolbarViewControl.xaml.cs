/*
 * Code-behind for the toolbar control that ties input to the titler's natural render position.
 * While the model reports playing, preview mouse-button and key-down events either switch natural
 * position off, when the input starts inside transportButtons, or switch it on and pause playback.
 * The two routed-event handlers at the end toggle natural position only while not playing, and
 * only when the titler's current state differs. Every path reaches the model by casting
 * DataContext to TitleToolbarModel and does nothing when that cast fails or there is no adapter.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    /// <summary>
    /// Interaction logic for TitleToolbarViewControl.xaml
    /// </summary>

    public partial class TitleToolbarViewControl : UserControl
    {
        public TitleToolbarViewControl( IModel model )
        {
			// DataContext is set before InitializeComponent so bindings created there find the
			// model at once.
			this.DataContext = model;
			InitializeComponent();

            // Preview events tunnel from the root, so this control sees clicks and keys aimed at
            // any child, transport buttons included, before the child handles them.
            PreviewMouseLeftButtonDown += new MouseButtonEventHandler( OnPreviewMouse  );
            PreviewMouseRightButtonDown += new MouseButtonEventHandler( OnPreviewMouse );
            PreviewKeyDown += new KeyEventHandler( OnPreviewKeyDown );
        }

        void OnPreviewKeyDown( object sender, KeyEventArgs e )
        {
            PauseIfPlaying( sender, e );
        }

        void OnPreviewMouse( object sender, MouseButtonEventArgs e )
        {
            PauseIfPlaying( sender, e );
        }

        /// <summary>
        /// Does nothing unless the model is playing, so input while stopped leaves natural position
        /// alone.
        /// </summary>
        void PauseIfPlaying( object sender, RoutedEventArgs e )
        {  
            var titleToolbarModel = DataContext as TitleToolbarModel;
            if ( titleToolbarModel != null && titleToolbarModel.Adapter != null && titleToolbarModel.IsPlaying )
            {
                // if pressing a transport button, leave natural mode - otherwise
                // forcefully pause and enter the natural mode

                if ( IsElementMyAncestor( e.OriginalSource as FrameworkElement, this.transportButtons ) )
                {
                    // A transport button will act on playback itself, so natural position is only
                    // switched off here.
                    titleToolbarModel.Adapter.Titler.SetRenderNaturalPosition( false, true );
                }
                else
                {
                    // Other input during playback turns natural position on and then pauses
                    // through the model.
                    titleToolbarModel.Adapter.Titler.SetRenderNaturalPosition( true, true );
                    titleToolbarModel.Pause();
                }
            }
        }

        /// <summary>
        /// Walks up the visual tree from the element until it meets the target or runs out of
        /// parents; a null start, including a source that is not a FrameworkElement, gives false.
        /// </summary>
        bool IsElementMyAncestor( DependencyObject CurrentElement, object ElementToFind )
        {
            if ( CurrentElement == null )
            {
                return false;
            }
            else if ( CurrentElement == ElementToFind )
            {
                return true;
            }
            else
            {
                return IsElementMyAncestor( VisualTreeHelper.GetParent( CurrentElement ), ElementToFind );
            }
        }

        void LeaveNaturalPosition( object sender, RoutedEventArgs e )
        {
            var titleToolbarModel = DataContext as TitleToolbarModel;

            // Acts only while stopped, so playback handling in PauseIfPlaying is not overridden.
            if ( titleToolbarModel != null && titleToolbarModel.Adapter != null && !titleToolbarModel.IsPlaying )
            {
                if ( titleToolbarModel.Adapter != null && titleToolbarModel.Adapter.Titler.GetRenderNaturalPosition() )
                    titleToolbarModel.Adapter.Titler.SetRenderNaturalPosition( false, true );
            }
        }

        /// <summary>
        /// Called when mouse moves to an element that needs to be protected
        /// (like the duration control's UpDown's main buttons).
        /// Puts the time calculation in to natural mode so the buttons never hide behind
        /// scrolling text animations.
        /// </summary>
        void SetNaturalPosition( object sender, RoutedEventArgs e )
        {
            var titleToolbarModel = DataContext as TitleToolbarModel;

            if ( titleToolbarModel != null && titleToolbarModel.Adapter != null && !titleToolbarModel.IsPlaying )
            {
                // Turns natural position on only when it is off, avoiding a redundant titler call.
                if ( titleToolbarModel.Adapter != null && !titleToolbarModel.Adapter.Titler.GetRenderNaturalPosition() )
                    titleToolbarModel.Adapter.Titler.SetRenderNaturalPosition( true, true );
            }
        }
    }
}
