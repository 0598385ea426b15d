/*
 * Declares the contract of the export model: the events, properties and commands through which
 * export views reach the current document, its sub-models and the export actions. The sub-models
 * cover DVD, format, target drive, progress, preview, control panel and type selector. The
 * interface extends INotifyPropertyChanged, so implementers announce property changes to bound
 * views, and ExportFileStreams is the type of ExportFileStream.
 */
namespace Braveren.RenroTia.EditorComponents.Export
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Windows;
  using System.Windows.Threading;

  using Braveren.RenroTia.EditorComponents.Export.ExportControlPanel;
  using Braveren.RenroTia.EditorComponents.Export.ExportDVD;
  using Braveren.RenroTia.EditorComponents.Export.ExportProgress;
  using Braveren.RenroTia.EditorComponents.Export.ExportTypeSelector;
  using Braveren.RenroTia.EditorComponents.Export.Settings.ExportFormat;
  using Braveren.RenroTia.EditorComponents.Export.Settings.TargetDrive;
  using Braveren.RenroTia.EditorComponents.Export.VideoPreview;
  using Braveren.TaltaNia;

  using Braveren.AppFramework;
  using Braveren.AppFramework.WPF;


  /// <summary>
  /// Values are numbered 0 to 3 in declaration order, so reordering them changes their integer
  /// values.
  /// </summary>
  public enum ExportFileStreams
  {
    VideoAndAudio,
    VideoOnly,
    AudioOnly,
    MyDVD
  }


  public interface IExportModel : IModel, INotifyPropertyChanged, IPublicInterface
  {
    event EventHandler UpdateSmartStateHandle;

    event EventHandler SourceChanged;

    event EventHandler ExportDocumentChanged;

    event EventHandlerT<string> ShowMessage;

    event EventHandler NoticeInitDocument;

    /// <summary>
    /// The optional parameters default to a non-sub-project with no name; as C# default values,
    /// they are compiled into each call site.
    /// </summary>
    void RefreshDocument(IDocument source, bool isTargetDocument, bool isSubProject = false, String subProjectName = null);

    void InitializeDocument(IDocument source, bool isTargetDocument, bool isSubProject = false, String subProjectName = null);

    int ExportTabSelectIndex { get; set; }

    bool IsDVDProject { get;  }

    string ProjectName { get; }

    string ExportDirectory { get; }

    string DefaultProjectName { get; }

    string SourceName { get; }

    bool IsExportMyDVD { get; set; }

    bool IsInitializeDocument { get; set; }

    bool IsStartQueue { get; }

    bool IsDeleteAllClickEnable { get; set; }

    bool IsTargetDocument { get;  }

    IExportDVDModel ExportDVDModel { get; }

    IExportCollection ExportCollection { get; }

    VideoFormat ExportVideoFormat { get; }

    ExportFileStreams ExportFileStream { get; }

    ITargetDriveModel TargetDriveModel {get;}

    IProjectBinsTagTreeModel ProjectBinsTagTreeModel { get; }

    IProjectBinsTagModel ProjectBinsTagModel {get;}

    IExportFormatModel ExportFormatModel { get; }
 
    ExportStateManager ExportStateManager { get; }

    IExportControlPanelModel ControlPanelModel { get; }

    IExportTypeSelectorModel ExportTypeSelectorModel { get; }

    IExportProgressModel ProgressModel { get; }

    IVideoPreviewModel VideoPreviewModel { get; }
    void ExecuteApplyPresetCommand(IOperatorPreset preset);

    void ExecuteApplyParameterSetCommand(String parameterSet);

    /// <summary>
    /// ModifiedByValidation is passed by reference, so the implementation can set it for the caller
    /// to read after the call.
    /// </summary>
    void ExecuteInterpolationCommand(OperatorInterpolationAction[] actions, bool commit, ref bool ModifiedByValidation);

    void ExecuteSelectTransformerCommand(OperatorId operatorId);

    void ExecuteSelectMarkInOutCommand( MTime markIn, MTime markOut );

    /// <summary>
    /// Being a WPF DispatcherOperation, it lets callers check Status, wait on, or abort a queued
    /// document update.
    /// </summary>
    DispatcherOperation DocumentUpdateOperation { get; }

    IExportSettingsManager ExportSettingsManager { get; }

    IExportTaskManager ExportManager { get; }

    void OpenExplorer();

    void OpenMediaPlayer();

    void OpenQuickTimePlayer();

    void OpenWebBrowser();

    void BurnImage();

    void ExportMyDVDFile();

    List<IChapterInfo> GetChapterInfo();
  }
}
