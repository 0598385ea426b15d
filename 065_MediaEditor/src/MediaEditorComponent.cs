/*
 * Hooks the media editor into the host framework. GetDependencies reports which interfaces it
 * needs and which it publishes. Init then merges the editor's XAML resources into the application
 * and registers command lists loaded from several resource dictionaries. It also publishes the
 * model type, registers one view factory per editor view, and adds the editor model factory when
 * an editor model manager is available. Only the two clip editor command lists pass through the
 * Pixie feature filters, which drop gated commands and renumber the digit-key shortcuts of the
 * commands that remain.
 */
using System;

using System.Windows;
using System.Windows.Input;


using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;

namespace MediaEditor
{
    /// <summary>
    /// Framework component whose only state is the two static name arrays; all registration work
    /// happens in Init.
    /// </summary>
    public class MediaEditorComponent : ExtenderRegistration
    {

        #region Framework Component Methods

        #region "KProxies"

        public MediaEditorComponent() { }

        /// <summary>
        /// Interface names this component needs, handed to the framework by GetDependencies; all of
        /// them are interfaces, named as strings.
        /// </summary>
        static string[] dependon = { "IEditorModelManager"
									 , "IBasePlayerModel" 
									 , "ICommandRegistry"
									 , "IOperatorProperty"
									 , "IAssetDb"
                                    };

        /// <summary>
        /// Interface names this component reports as published.
        /// </summary>
        static string[] publish = { "IMediaEditor" };

        #endregion

        #region "Dependencies/Registration"

        /// <summary>
        /// Hands out the shared static arrays themselves rather than copies, and always reports
        /// success.
        /// </summary>
        public override Error GetDependencies(out string[] depending, out string[] publishing)
        {
            depending = dependon;
            publishing = publish;

            return Error.kSuccess;
        }

        /// <summary>
        /// Builds a new list holding the audio commands in their original order, minus each
        /// feature-gated command whose feature the Pixie handler reports as disabled. When no
        /// IPixieHandler is available, every command is kept. Digit shortcuts of the kept commands
        /// are renumbered so that they run from D1 upward without gaps.
        /// </summary>
        private ViewCommandList PixieCheckAudioViewCommands(ViewCommandList audio)
        {
            IPixieHandler PixieHandler =
                PublicInterface.Get<IPixieHandler>();

            ViewCommandList viewCommands =
                new ViewCommandList();

            // Counts the digit gestures renumbered so far. If the kept commands carried D2, D4 and
            // D7, they become D1, D2 and D3.
            int Number = 0;

            foreach (ViewCommand vc in audio)
            {
                // Each gate applies only when a handler exists and reports the feature off. The
                // waveform and frequency commands share the graph editor mode feature.
                if (vc.Name == "AudioEditor.DeEsser"
                    && PixieHandler != null
                    && !PixieHandler.IsFeatureEnabled(PixieFeatureenum.kPixieAudioEditorDeEsserFeature))
                {
                    continue;
                }
                else if (vc.Name == "AudioEditor.Expander"
                    && PixieHandler != null
                    && !PixieHandler.IsFeatureEnabled(PixieFeatureenum.kPixieAudioEditorLevelerFeature))
                {
                    continue;
                }
                else if (vc.Name == "AudioEditor.WaveformCommand"
                    && PixieHandler != null
                    && !PixieHandler.IsFeatureEnabled(PixieFeatureenum.kPixieAudioEditorGraphEditorModeFeature))
                {
                    continue;
                }
                else if (vc.Name == "AudioEditor.FrequencyCommand"
                    && PixieHandler != null
                    && !PixieHandler.IsFeatureEnabled(PixieFeatureenum.kPixieAudioEditorGraphEditorModeFeature))
                {
                    continue;
                }
                else if (vc.Name == "AudioEditor.DeNoise"
                    && PixieHandler != null
                    && !PixieHandler.IsFeatureEnabled(PixieFeatureenum.kPixieAudioEditorDeNoiseFeature))
                {
                    continue;
                }
                else if (vc.Name == "ClipEditor.SaveEffectCompositionCommand"
                    && PixieHandler != null
                    && !PixieHandler.IsFeatureEnabled(PixieFeatureenum.kPixieAudioEditorSaveEffectComposition))
                {
                    continue;
                }
                else if (vc.Name == "ClipEditor.Solo"
                    && PixieHandler != null
                    && !PixieHandler.IsFeatureEnabled(PixieFeatureenum.kPixieAudioEditorAuditionVideoOnlyFeature))
                {
                    continue;
                }
                else if (vc.Name == "ClipEditor.ToggleMarker"
                    && PixieHandler != null
                    && !PixieHandler.IsFeatureEnabled(PixieFeatureenum.kPixieAudioEditorMarkersFeature))
                {
                    continue;
                }


                // Only the first context gesture is looked at, and only keys in the D1 to D9 range
                // are renumbered; other gestures keep their keys.
                if (vc.ContextGestures.Count > 0)
                {
                    ContextGesture gesture = vc.ContextGestures[0];
                    if (gesture != null
                       && gesture.Key >= Key.D1 && gesture.Key <= Key.D9)
                    {
                        gesture.Key = Key.D1 + Number;
                        Number++;
                    }
                }

                // Reached only by commands that passed every gate.
                viewCommands.Add(vc);
            }

            return viewCommands;

        }

        /// <summary>
        /// Same filtering and digit renumbering as the audio variant, but only the Solo and
        /// ToggleMarker commands are gated, using the same two features as in the audio list.
        /// </summary>
        private ViewCommandList PixieCheckVideoViewCommands(ViewCommandList video)
        {
            IPixieHandler PixieHandler =
                PublicInterface.Get<IPixieHandler>();

            ViewCommandList viewCommands =
                new ViewCommandList();

            int Number = 0;

            foreach (ViewCommand vc in video)
            {
                if (vc.Name == "ClipEditor.Solo"
                    && PixieHandler != null
                    && !PixieHandler.IsFeatureEnabled(PixieFeatureenum.kPixieAudioEditorAuditionVideoOnlyFeature))
                {
                    continue;
                }
                else if (vc.Name == "ClipEditor.ToggleMarker"
                    && PixieHandler != null
                    && !PixieHandler.IsFeatureEnabled(PixieFeatureenum.kPixieAudioEditorMarkersFeature))
                {
                    continue;
                }

                if (vc.ContextGestures.Count > 0)
                {
                    ContextGesture gesture = vc.ContextGestures[0];
                    if (gesture != null
                       && gesture.Key >= Key.D1 && gesture.Key <= Key.D9)
                    {
                        gesture.Key = Key.D1 + Number;
                        Number++;
                    }
                }

                viewCommands.Add(vc);
            }

            return viewCommands;
        }

        /// <summary>
        /// Loads every command list from pack URIs into this assembly's XAML, registers them, and
        /// then registers the views and the model factory; it returns success in every case.
        /// </summary>
        public override Error Init()
        {
            ResourceDictionary dict = new ResourceDictionary();
            // The merged dictionary becomes part of the application-wide resources rather than
            // resources local to one control.
            dict.Source = new Uri("pack://application:,,,/X_MediaEditor;Component/Resources.xaml", UriKind.Absolute);

            Application.Current.Resources.MergedDictionaries.Add(dict);

            // Register our main viewcommands
            //
            {
                // A single dictionary supplies both the video and audio clip editor lists, and
                // each list goes through its own feature filter before registration.
                ResourceDictionary rd = new ResourceDictionary();

                rd.Source = new Uri("pack://application:,,,/X_MediaEditor;component/SubEditors/AV/ClipEditorAVCommands.xaml", UriKind.Absolute);

                // The indexer result is cast directly, so the dictionary must hold a
                // ViewCommandList under this key.
                CommandRegistry.RegisterCommandList(
                    PixieCheckVideoViewCommands((ViewCommandList)rd["ClipEditorVCommands"]));

                // Register audio editor viewcommands
                //
                CommandRegistry.RegisterCommandList(
                    PixieCheckAudioViewCommands((ViewCommandList)rd["ClipEditorACommands"]));
            }

            // Register img viewcommands
            //
            {
                // The image, pan-and-zoom, media editor and Video360 lists are registered without
                // any feature filtering.
                ResourceDictionary rd = new ResourceDictionary();
                rd.Source = new Uri("pack://application:,,,/X_MediaEditor;component/SubEditors/Image/ClipEditorImgCommands.xaml", UriKind.Absolute);

                CommandRegistry.RegisterCommandList(
                    (ViewCommandList)rd["ClipEditorImgCommands"]);
            }

            // Register PanAndZoom viewcommands
            //
            {
                ResourceDictionary rd = new ResourceDictionary();
                rd.Source = new Uri("pack://application:,,,/X_MediaEditor;component/SubEditors/PanAndZoom/PanAndZoomCommands.xaml", UriKind.Absolute);

                CommandRegistry.RegisterCommandList(
                    (ViewCommandList)rd["PanAndZoomCommands"]);
            }

            // Register media editor viewcommands
            //
            {
                ResourceDictionary rd = new ResourceDictionary();

                rd.Source = new Uri("pack://application:,,,/X_MediaEditor;component/MediaEditorCommands.xaml", UriKind.Absolute);

                CommandRegistry.RegisterCommandList(
                    (ViewCommandList)rd["MediaEditorCommands"]);
            }

            // Register Video360 commands
            //
            {
                ResourceDictionary rd = new ResourceDictionary();
                rd.Source = new Uri("pack://application:,,,/X_MediaEditor;component/SubEditors/Video360/Video360Commands.xaml", UriKind.Absolute);

                CommandRegistry.RegisterCommandList(
                    (ViewCommandList)rd["Video360Commands"]);
            }

            // Register interfaces
            //
            ClassTypeImplementingInterface.Publish<IMediaEditorModel>(
                typeof(MediaEditorModel));

            // One factory for each view the component provides: media editor, video, audio,
            // timeline, image, pan-and-zoom and Video360.
            ModelViewManager.RegisterView(
                new MediaEditorViewFactory());

            ModelViewManager.RegisterView(
                new ClipEditorVViewFactory());

            ModelViewManager.RegisterView(
                new ClipEditorAViewFactory());

            ModelViewManager.RegisterView(
                new ClipEditorTimelineViewFactory());

            ModelViewManager.RegisterView(
                new ClipEditorImgViewFactory());

            ModelViewManager.RegisterView(
                new PanAndZoomViewFactory());

            ModelViewManager.RegisterView(
                new Video360ViewFactory());

            // If no editor model manager is available, the model factory is skipped and Init still
            // reports success.
            IEditorModelManager mm =
                PublicInterface.Get<IEditorModelManager>();

            if (mm != null)
            {
                mm.RegisterEditorModel(new MediaEditorModelFactory());
            }

            return Error.kSuccess;
        }

        #endregion

        #endregion

    }
}
