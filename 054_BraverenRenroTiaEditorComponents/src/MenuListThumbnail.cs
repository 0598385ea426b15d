using System;
using System.ComponentModel;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows.Threading;

using Braveren.RenroTia.EditorComponents.Util;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;


namespace Braveren.RenroTia.EditorComponents.DVDEditorComponents
{
    /// <summary>
    /// Thumbnail that takes its image index from the IMenuListItem in its data context
    /// </summary>
    public class MenuListThumbnail : DelayLoadedMrThumbnail
    {
        IMenuListItem _myModel;
        public MenuListThumbnail()
        {
            ContentChanged += MenuListThumbnail_ContentChanged;
            DataContextChanged += MenuListThumbnail_DataContextChanged;


            // FindResource throws if a key is missing, so these skin images must exist in
            // resources the control can reach.
            LoadProgressImageSource = (ImageSource)FindResource("Skin02_LibThumbMenus_Image");
            LoadFailedImageSource = (ImageSource)FindResource("Skin02_LibThumbDownloadFail_Image");
            // Frozen images can be shared across threads. This matters because the thumbnails load
            // in the background.
            if (LoadFailedImageSource != null && LoadFailedImageSource.CanFreeze)
            {
                LoadFailedImageSource.Freeze();
            }
            if (LoadProgressImageSource != null && LoadProgressImageSource.CanFreeze)
            {
                LoadProgressImageSource.Freeze();
            }
        }

        /// <summary>
        /// Monitors the data context for changes in order to get a local variable for the
        /// menu list item.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuListThumbnail_DataContextChanged( object sender, DependencyPropertyChangedEventArgs e )
        {
            if ( e.NewValue is IMenuListItem )
            {
                _myModel = e.NewValue as IMenuListItem;
            }
            else
            {
                _myModel = null;
            }
        }



        #region Dependency Properties

        #region ContentWidth Property (Bindable)

        /// <summary>
        /// This dependency property is the width of the content the mr will be showing.  This is
        /// used to determine if the imageData needs to be fetched again.  If we reload the thumbnail 
        /// without changing this property, we can pull the image data from the cache.
        /// </summary>
        public static readonly DependencyProperty ContentWidthProperty = DependencyProperty.Register(
            "ContentWidth", typeof( double ), typeof( MenuListThumbnail ), new FrameworkPropertyMetadata( 0.0 ) );


        /// <summary>
        /// CLR getter and setter for the ContentWidthProperty dependency property.
        /// </summary>
        /// <value></value>
        public double ContentWidth
        {
            get
            {
                return (double)GetValue( ContentWidthProperty );
            }
            set
            {
                SetValue( ContentWidthProperty, value );
            }
        }
        #endregion


        #region ContentHeight Property (Bindable)
        /// <summary>
        /// This dependency property is the height of the content the mr will be showing.  This is
        /// used to determine if the imageData needs to be fetched again.  If we reload the thumbnail 
        /// without changing this property, we can pull the image data from the cache.
        /// </summary>
        public static readonly DependencyProperty ContentHeightProperty = DependencyProperty.Register(
            "ContentHeight", typeof( double ), typeof( MenuListThumbnail ), new FrameworkPropertyMetadata( 0.0 ) );

        /// <summary>
        /// CLR getter and setter for the ContentHeightProperty dependency property.
        /// </summary>
        /// <value></value>
        public double ContentHeight
        {
            get
            {
                return (double)GetValue( ContentHeightProperty );
            }
            set
            {
                SetValue( ContentHeightProperty, value );
            }

        }

        #endregion


        void MenuListThumbnail_ContentChanged( object sender, EventArgs e )
        {
            // A reload happens only when the real size differs from the recorded size. A change of
            // content alone with the same size does not cause a reload.
            if ( ContentWidth != ActualContentWidth ||
                    ContentHeight != ActualContentHeight )
            {

                // it may look redundant to set these here,
                // this is important because the background thread who is currently
                // fetching the rendition needs to know if it should try to get it from the cache.
                ContentWidth = ActualContentWidth;
                ContentHeight = ActualContentHeight;

                Reload();
            }
        }

        #region IsReloading Property
        public static readonly DependencyProperty IsReloadingProperty =
            DependencyProperty.Register( "IsReloading",
                                         typeof( Boolean ), // property value's datatype
                                         typeof( MenuListThumbnail ), // property owner's datatype
                                         new FrameworkPropertyMetadata( false, OnIsReloadingChanged ) );


        public Boolean IsReloading
        {
            get
            {
                return (Boolean)GetValue( IsReloadingProperty );
            }
            set
            {
                SetValue( IsReloadingProperty, value ); // datatype of value must match
            }
        }


        private static void OnIsReloadingChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            ( (MenuListThumbnail)d ).OnIsReloadingChanged( e );
        }

        protected virtual void OnIsReloadingChanged( DependencyPropertyChangedEventArgs e )
        {
            // Only the change to true starts a reload. The load callbacks set it back to false on
            // the item.
            if ( IsReloading )
            {

                Reload();
            }
        }
        #endregion
        #endregion


        protected override void OnThumbnailLoadFailed()
        {
            base.OnThumbnailLoadFailed();
            // When loading fails, the flags are cleared on the item so the list does not stay
            // stuck in a loading state.
            if ( _myModel != null )
            {
                _myModel.IsLoading = false;
                _myModel.IsReloading = false;
            }
        }

        protected override void OnThumbnailLoaded( BitmapSource bitmapSource )
        {
            base.OnThumbnailLoaded( bitmapSource );
            if ( Application.Current.Dispatcher == null )
            {
                return;
            }
            // The load may finish on a worker thread, so the item's flags are changed on the UI
            // dispatcher.
            Application.Current.Dispatcher.BeginInvoke( DispatcherPriority.Normal, new Action( delegate()
            {
                if ( _myModel != null )
                {
                    _myModel.IsLoading = false;
                    _myModel.IsReloading = false;
                }
            } ) );
        }
          

        protected override void SetImageParametersOverride( ref ImageParameters imgParam, ref ThumbnailRequestOptions requestOptions )
        {
            if ( _myModel != null )
            {
                // The thumbnail to show comes from the item's Index. With no item, index 0 is
                // used.
                imgParam.ThumbnailIndex = _myModel.Index;
            }
            else
            {
                imgParam.ThumbnailIndex = 0;
            }
            // The index is set before the base call so the base method sees it when it builds the
            // request.
            base.SetImageParametersOverride( ref imgParam, ref requestOptions );
        }

    }
}
