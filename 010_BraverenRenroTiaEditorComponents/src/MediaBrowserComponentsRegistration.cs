using System.Collections.Generic;
using System.Windows;

using Braveren.AppFramework;
using Braveren.RenroTia.Api;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MediaPlayer
{
    /// <summary>
    /// Registers the media player factory, its player mapping, the fullscreen view factory and the
    /// slideshow settings with the application framework.
    /// </summary>
    public class MediaBrowserComponentsRegistration : ExtenderRegistration
    {
        #region ExtenderRegistration implementation

        public override Error GetDependencies( out string[] depending, out string[] publishing )
        {
            // We depend on the following service(s)
            depending = dependon;

            // We publish the following service(s)
            publishing = publish;

            return Error.OK;
        }

        /// <summary>
        /// Publishing happens here, so the factory singleton must exist before any model asks for
        /// IMediaPlayerFactory.
        /// </summary>
        public override Error Init()
        {
            // Publish ourselves to the public interfaces registry
            PublicInterface.Publish<IMediaPlayerFactory>( MediaPlayerFactory.Instance );

            // Register media player types to content types (source types)
            MediaPlayerFactory.Instance.RegisterMediaPlayerTypeForSourceType(
                typeof( IList<string> ), typeof(MediaPlayerWPF) );

            // Register view factory
            ModelViewManager.RegisterView( new MediaPlayerViewFactory() );

            // Publish library using instance implementation classes
            PublicInterface.Publish<IMediaPlayerSlideShowSettings>( MediaPlayerWPFSettingsModel.Instance );

            return Error.OK;
        }

        // Specifies interfaces we depend on
        private static string[] dependon = new string[0];
        /// <summary>
        /// Service name other extenders can list among their dependencies.
        /// </summary>
        private static string[] publish = new [] {"MediaPlayerComponents"};
        #endregion
    }
}
