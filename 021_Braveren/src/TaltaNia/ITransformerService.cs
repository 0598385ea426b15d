/*
 * Declares the host-side export service and implements INotifyPropertyChanged so that bound UI can
 * follow it. It holds the target engine and type and the current transformer, from which its type
 * and editor descriptions, presets and parameter set are read. CanDo reports readiness along with
 * media info, Do runs the export, and TransformationStarted and TransformationFinished bracket a
 * run. The Query events let the service ask the UI for names, logins, settings and bitmaps, and
 * Save and Load turn the state into a string and back.
 */
namespace Braveren.TaltaNia
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using Braveren.AppFramework;

    public interface ITransformerService : INotifyPropertyChanged, IPublicInterface
    {
        Guid TargetEngine { get; set; }

        Guid TargetType { get; set; }

        uint DocumentId { get; }

        IList<IOperatorEditorDescription> EditorDescriptions { get; }

        IList<IOperatorTypeDescription> Transformers { get; }

        OperatorId CurrentTransformer { get; set; }

        IOperatorTypeDescription CurrentTransformerTypeDescription { get; }

        IOperatorEditorDescription CurrentTransformerEditorDescription { get; }

        IOperatorProperty CurrentTransformerParameterSet { get; set; }

        IList<IOperatorPreset> CurrentTransformerPresets { get; }

        PreProcessingType CurrentExportMode { get; set; }
    
        SmartTransformationType TransformationType { get; set; }
        
        /// <summary>
        /// Returns object, so the caller casts the result to the type it passed.
        /// </summary>
        object Get(Type type);

        bool SetDocument(uint documentId);

        event EventHandler<NotificationEventArgs> Notification;
        event EventHandler<QueryFilenameEventArgs> QueryFilename;
        event EventHandler<QueryFolderEventArgs> QueryFolder;
        event EventHandler<QueryPathnameEventArgs> QueryPathname;
        event EventHandler<QueryPreviewEventArgs> QueryPreview;
        event EventHandler<UpdateEventArgs> Update;
        event EventHandler<DisplayErrorEventArgs> DisplayError;
        event EventHandler<QueryLoginEventArgs> QueryLogin;
        event EventHandler<QuerySettingsEventArgs> QuerySettings;

        event EventHandler<QueryBitmapBufferEventArgs> QueryBitmapBuffer;

        event EventHandler<System.EventArgs> TransformationStarted;
        event EventHandler<TransformationFinishedEventArgs> TransformationFinished;

        event EventHandler<XMLEventArgs> XMLCustomEvent;

        string XMLCustomSet(string arguments);

        string AdjustParameters(string arguments);

        IDiskSpaceEstimation EstimateDiskSpace(DiscSpaceEstimationType estimationType);

        IOperatorPropertyDescription GetCurrentTransformerParameterSetDescription();

        IOperatorPropertyDescription GetCurrentTransformerParameterMediaDetails();

        /// <summary>
        /// The extension goes in by ref and may come back changed; the bool gives the outcome.
        /// </summary>
        bool QueryExtension(ref string extension);

        bool CanDo(out PluginMediaInfo pluginInfo);

        bool Do(bool isSourcesChanged);

        bool SavePreset(string presetName, IOperatorProperty iop);

        void ClearSelect();

        string Save();
        uint Load(string str);
    }
}
