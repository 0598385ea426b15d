/*
 * Singleton settings model for the slide-show player, backed by a property bag that the inspector
 * control panel base class works with. The constructor reads display labels from a component
 * resource dictionary. It then fills the bag with an integer photo display duration, three boolean
 * flags and a music folder string that defaults to the user's My Music folder. Each typed property
 * reads and writes its bag entry by key, casting to the expected value-property type, and raises a
 * change only when the value actually differs.
 */
using System;
using System.Windows;
using System.ComponentModel;

using Braveren.AppFramework;
using Braveren.RenroTia.EditorComponents.ControlPanelComponents;

namespace Braveren.RenroTia.EditorComponents.MediaPlayer
{
    public class MediaPlayerWPFSettingsModel : InspectorControlPanelModel, IMediaPlayerSlideShowSettings
    {
        // Identifier for settings model implementation
        private static Guid s_Id = new Guid("1074457D-7484-40e3-8FFD-B9F865831601");

        /// <summary>
        /// The typed properties below look up bag entries by these keys, so each key must match the
        /// one used when the entry is added in the constructor.
        /// </summary>
        private const string c_IdDisplayDuration   = "DisplayDuration";
        private const string c_IsLooping           = "IsLooping";
        private const string c_IsPlayingMusic      = "IsPlayingMusic";
        private const string c_MusicFolder         = "MusicFolder";
        /// <summary>
        /// Unlike the other keys, this one differs from its property name; IsNoImageUpscale
        /// therefore raises its change under the literal property name rather than this key.
        /// </summary>
        private const string c_IsNoImageUpscale    = "NoImageUpscale"; 

        #region Singleton instance and constructor
        public static MediaPlayerWPFSettingsModel Instance
        {
            get { return s_Instance; }
        }

        public MediaPlayerWPFSettingsModel()
        {
            // Make sure our application resources are loaded 
            // (required by the designer, loaded by the app on startup)
            Application app = Application.Current;  // Make sure current app gets initialized
            // Each setting label below is looked up in this dictionary by key, such as
            // Settings.IsLooping.
            ResourceDictionary res = new ResourceDictionary();
            res.Source = new Uri("pack://application:,,,/X_MediaPlayerComponents;component/Resources.xaml", UriKind.Absolute);

            // Create our property bag for this settings model
            ValuePropertyBag bag = new ValuePropertyBag { Name = "MediaPlayerSlideShow" };

            // Add properties
            // Default duration time for 1 photo (playing duration) in sec
            bag.AddProperty(
                new ValuePropertyInt( c_IdDisplayDuration, (string)res["Settings.DisplayDuration"], "Hint", 2, 20, 4, true, true, false, "defaultslider" ) );

            // Add loop play option
            bag.AddProperty(
                new ValuePropertyBool( c_IsLooping, (string)res["Settings.IsLooping"], "Hint", false, true, true ) );
            
            // Set the flag to disable/enable no image upscaling
            bag.AddProperty(
                new ValuePropertyBool(c_IsNoImageUpscale, (string)res["Settings.NoUpscale"], "Hint", false, true, true));

            // Add music play option.
            bag.AddProperty(
                new ValuePropertyBool( c_IsPlayingMusic, (string)res["Settings.IsPlayingMusic"], "Hint", false, true, true ) );

            // path of the music folder

           string defaultMusicDir = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);

            // The My Music path is resolved once, when the singleton is built, and becomes the
            // default for the folder entry.
            bag.AddProperty(
                new ValuePropertyString( c_MusicFolder, (string)res["Settings.MusicFolder"], "Hint", defaultMusicDir, true, true, false, false, "defaultfolderpath") );
            
            // Set property bag
            PropertyBag = bag;
        }
        /// <summary>
        /// The instance is built during type initialization, after s_Id in textual order, so the
        /// constructor and its resource loading run on first use of the type.
        /// </summary>
        private static MediaPlayerWPFSettingsModel s_Instance = new MediaPlayerWPFSettingsModel();
        #endregion

        #region IMediaPlayerSlideShowSettings implementation 
        public override Guid Id
        {
            get { return s_Id; }
        }
        public string Description
        {
            get { return "MediaPlayerSlideShowSettingsModel"; }
        }
        public TimeSpan DisplayDuration
        {
            get
            {
                // The stored value is whole seconds; a stored 4 reads as 00:00:04.
                return TimeSpan.FromSeconds( ((ValuePropertyInt)PropertyBag.GetProperty(c_IdDisplayDuration)).Value );
            }
            set
            {
                // Writes truncate to whole seconds. Setting 4.7 s stores 4, so a later read
                // returns 4 s, and setting 4.7 s again compares unequal, writes 4 again and
                // notifies again.
                if ( DisplayDuration != value )
                {
                    ((ValuePropertyInt)PropertyBag.GetProperty(c_IdDisplayDuration)).Value = (int)value.TotalSeconds;
                    OnPropertyChanged( c_IdDisplayDuration );
                }
            }
        }
        public bool IsLooping
        {
            get { return ((ValuePropertyBool)PropertyBag.GetProperty(c_IsLooping)).Value; }
            set
            {
                if ( IsLooping != value )
                {
                    ((ValuePropertyBool)PropertyBag.GetProperty(c_IsLooping)).Value = value;
                    OnPropertyChanged( c_IsLooping );
                }
            }
        }
        public bool IsNoImageUpscale
        {
            get { return ((ValuePropertyBool)PropertyBag.GetProperty(c_IsNoImageUpscale)).Value; }
            set
            {
                if ( IsNoImageUpscale != value )
                {
                    ((ValuePropertyBool)PropertyBag.GetProperty(c_IsNoImageUpscale)).Value = value;
                    OnPropertyChanged( "IsNoImageUpscale" );
                }
            }
        }
        public bool IsPlayingMusic
        {
            get { return ((ValuePropertyBool)PropertyBag.GetProperty(c_IsPlayingMusic)).Value; }
            set
            {
                if ( IsPlayingMusic != value )
                {
                    ((ValuePropertyBool)PropertyBag.GetProperty(c_IsPlayingMusic)).Value = value;
                    OnPropertyChanged( c_IsPlayingMusic );
                }
            }
        }

        public string MusicFolder
        {
            get { return ((ValuePropertyString)PropertyBag.GetProperty(c_MusicFolder)).Value; }
            set
            {
                // String != compares contents, so the same path held in a different string
                // instance is neither written nor notified.
                if ( MusicFolder != value )
                {
                    ((ValuePropertyString)PropertyBag.GetProperty(c_MusicFolder)).Value = value;
                    OnPropertyChanged( c_MusicFolder );
                }
            }
        }
        #endregion
    }
}
