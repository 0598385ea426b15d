using System;

using Braveren.AppFramework;

namespace Motion3DTrackEditor
{
    class Motion3DTrackEditorExtenderRegistration : ExtenderRegistration
    {
        /// <summary>
        /// Declares one empty-string dependency name rather than an empty list.
        /// </summary>
        private static String[] dependon = { "" };
        /// <summary>
        /// Other extenders can declare a dependency on this name to load after this one.
        /// </summary>
        private static String[] publish = { "IMotion3DEditor" };

        public override Error GetDependencies(out String[] depending, out String[] publishing)
        {
            depending = dependon;
            publishing = publish;

            return Error.NONE;
        }

        // Register any view commands, models, etc.
        public override ExtenderRegistration.Error Init()
        {
            // Add the command resources to the application global resources
            System.Windows.ResourceDictionary dict = new System.Windows.ResourceDictionary();
            // The pack URI names the assembly X_Motion3DTrackEditor, so renaming the assembly
            // breaks resource loading at startup.
            dict.Source =
                new Uri("pack://application:,,,/X_Motion3DTrackEditor;Component/Resources.xaml");
            // Merging into the application resources makes these entries resolvable from any
            // window, not only this module's views.
            System.Windows.Application.Current.Resources.MergedDictionaries.Add(dict);

            // Add the command line commands to the application global resources
            System.Windows.ResourceDictionary cmdDict = new System.Windows.ResourceDictionary();
            cmdDict.Source = new Uri("pack://application:,,,/X_Motion3DTrackEditor;component/Motion3DTrackEditorCommands.xaml");

            // The cast fails with InvalidCastException if the key maps to another type, and the
            // indexer returns null if the key is absent, so the key must match the one declared in
            // Motion3DTrackEditorCommands.xaml.
            Braveren.AppFramework.WPF.CommandRegistry.RegisterCommandList((Braveren.AppFramework.WPF.ViewCommandList)cmdDict["Motion3DTrackEditorCommands"]);

            Braveren.RenroTia.Api.IEditorModelManager editorModelManager = Braveren.AppFramework.PublicInterface.Get<Braveren.RenroTia.Api.IEditorModelManager>();
            // Only the model registration is skipped when the host publishes no
            // IEditorModelManager; views are still registered below.
            if (editorModelManager != null)
            {
                editorModelManager.RegisterEditorModel(new Motion3DEditorModelFactory());
            }


            // register views.
            Braveren.AppFramework.WPF.ModelViewManager.RegisterView(new Motion3DTrackEditorViewFactory());

            return Error.NONE;
        }

    }

    internal class TimelinePanelItem
    {
        private double _startTime;
        private double _duration;

        public TimelinePanelItem(double startTime, double duration)
        {
            _startTime = startTime;
            _duration = duration;
        }

        // Property for StartTime
        public double StartTime
        {
            get { return _startTime; }
            set { _startTime = value; }
        }

        // Property for Duration
        public double Duration
        {
            get { return _duration; }
            set { _duration = value; }
        }
    }

    internal class Motion2DTrackPoint
    {
        public float X; // Default coded center location in video pixels
        public float Y;  // Default coded center location in video pixels
    }

    internal class Motion3DTrackPoint
    {
        public float X; // Default coded center location in video pixels
        public float Y;  // Default coded center location in video pixels
        public float Z;     // Default depth
    }

    internal class MotionTrackPoint
    {
        /// <summary>
        /// Either point may be null, since nothing here creates them.
        /// </summary>
        public Motion2DTrackPoint _2DPoint;
        public Motion3DTrackPoint _3DPoint;
    }
}
