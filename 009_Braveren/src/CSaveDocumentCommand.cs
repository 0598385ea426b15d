/*
 * Saves the document named by _docId through DocumentManager, to _targetPath when FilePath was set
 * and otherwise to the document's own file. After a successful save, the file can be imported into
 * the asset database when an asset type id was set or ImportDocumentFile is true. CanDo checks the
 * destination before Do runs: with no path, the document must have a file name; with a path, the
 * path must resolve and may replace an existing file only when Overwrite is set. The title setters
 * store their values in the protected fields.
 */
using System;
using System.IO;

using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.AssetWatcherService;
using Braveren.TaltaNia.Commands.Documents;

[Serializable]
class CSaveDocumentCommand : CDocumentCommand, ISaveDocumentCommand
{
  /// <summary>
  /// Null until FilePath is set; null means "save to the document's own file" in both CanDo and Do.
  /// </summary>
  protected string _targetPath;
  protected bool _overwrite;
  protected bool _packTitleMotion;
  protected bool _packTitleBundle;
  protected NGID _targetTitleId;
  /// <summary>
  /// 0 means no asset type; with _importDocumentFile also false, no import happens after the save.
  /// </summary>
  protected uint _projectAssetTypeId;
  protected bool _importDocumentFile;

  public CSaveDocumentCommand()
  {
    _overwrite = false;
    _projectAssetTypeId = 0;
    _packTitleMotion = false;
    _packTitleBundle = false;
  }

  #region IEditCommand implementation

  public override CommandContext TargetContext
  {
    get
    {
      ThrowIfNotInitialized();
      return new DocumentCommandContext(_docId);
    }
  }

  public override CommandContext OperationContext
  {
    get
    {
        return TargetContext;
    }
  }

  #endregion

  #region ISaveDocumentCommand implementation

  public virtual string FilePath
  {
    set
    {
      // At trace level 4 the new value is logged as well; at level 3 only the call is logged. The
      // same pattern is used in each setter below.
      if (ResDebug.Is_wPrintf_User_Level_Active(341u, 4u))
        DebugLog.LogFunc(341u, 4u, "CSaveDocumentCommand::FilePath::set", new object[] { value });
      else if (ResDebug.Is_wPrintf_User_Level_Active(341u, 3u))
        DebugLog.LogFunc(341u, 3u, "CSaveDocumentCommand::FilePath::set");
      try
      {
        // GetFullPath makes a relative name absolute against the current directory and throws on
        // malformed paths; that failure comes back out as an ArgumentException carrying the
        // original exception as its inner one.
        _targetPath = Path.GetFullPath(value);
      }
      catch (Exception ex)
      {
        throw new ArgumentException("Target File is not valid, see inner exception for details.", ex);
      }
    }
  }

  public virtual bool Overwrite
  {
    set
    {
      if (ResDebug.Is_wPrintf_User_Level_Active(341u, 4u))
        DebugLog.LogFunc(341u, 4u, "CSaveDocumentCommand::Overwrite::set", new object[] { value });
      else if (ResDebug.Is_wPrintf_User_Level_Active(341u, 3u))
        DebugLog.LogFunc(341u, 3u, "CSaveDocumentCommand::Overwrite::set");
      _overwrite = value;
    }
  }

  public virtual uint ProjectAssetTypeId
  {
    set
    {
      if (ResDebug.Is_wPrintf_User_Level_Active(341u, 4u))
        DebugLog.LogFunc(341u, 4u, "CSaveDocumentCommand::ProjectAssetTypeId::set", new object[] { value });
      else if (ResDebug.Is_wPrintf_User_Level_Active(341u, 3u))
        DebugLog.LogFunc(341u, 3u, "CSaveDocumentCommand::ProjectAssetTypeId::set");
      _projectAssetTypeId = value;
    }
  }

  public virtual bool ImportDocumentFile
  {
    set
    {
      if (ResDebug.Is_wPrintf_User_Level_Active(341u, 4u))
        DebugLog.LogFunc(341u, 4u, "CSaveDocumentCommand::ImportDocumentFile::set", new object[] { value });
      else if (ResDebug.Is_wPrintf_User_Level_Active(341u, 3u))
        DebugLog.LogFunc(341u, 3u, "CSaveDocumentCommand::ImportDocumentFile::set");
      _importDocumentFile = value;
    }
  }

  #endregion

  public override string Name
  {
    get
    {
      return "Save IDocumentInstance";
    }
  }

  public override string Description
  {
    get
    {
      return "Save a IDocumentInstance";
    }
  }

  public override bool IsInitialized
  {
    get
    {
      int i;
      // The id test runs first, so base.IsInitialized is only asked once _docId differs from that
      // value.
      if (_docId != 64512u && base.IsInitialized)
        i = 1;
      else
        i = 0;
      return (uint)i > 0u;
    }
  }

  public override Type GetPublicType()
  {
    return typeof(ISaveDocumentCommand);
  }

  #region ICreateTitleFromDocumentCommand implementation

  public virtual ID TargetTitleId  { set { _targetTitleId = value as NGID; } }
  public virtual bool PackTitleMotion  { set { _packTitleMotion = value; } }
  public virtual MTime TargetTitleDuration { set { _targetTitleDuration = value; } }
  public virtual bool PackTitleBundle { set { _packTitleBundle = value; } }
  #endregion

  /// <summary>
  /// Set only through TargetTitleDuration.
  /// </summary>
  protected MTime _targetTitleDuration;

  public override void Do()
  {
    ThrowIfNotInitialized();
    if (ResDebug.Is_wPrintf_User_Level_Active(345u, 3u))
      DebugLog.Traceln(345u, 3u, "CSaveDocumentCommand" + "::Do" + " " + "DocId: {0} Target: {1}", new object[] { _docId, _targetPath == null ? "" : _targetPath });


    try
    {
      // If SaveDocument throws, _success is not assigned here, and the import below depends on
      // whatever value it already had.
      _success = DocumentManager.Instance().SaveDocument(_docId, _targetPath, false);
    }
    catch (Exception e)
    {
      if (ResDebug.Is_wPrintf_User_Level_Active(345u, 3u))
        DebugLog.Traceln(345u, 3u, "CSaveDocumentCommand" + "::Do" + " " + "EXCEPTION - DocId: {0} Target: {1} Msg: {2}", new object[] { _docId, _targetPath == null ? "" : _targetPath, e.Message });
    }

    // The import runs only after a successful save, using the document's own file name when
    // no FilePath was set.
    if (_success && ((_projectAssetTypeId != 0) || (_importDocumentFile == true)))
    {
      var assetWatcherImport = PublicInterface.Get<IAssetDbImport>();
      if (assetWatcherImport != null)
      {
        // Only the asset type id goes into the import info. With only ImportDocumentFile set,
        // AssetTypeId is 0. Example: ProjectAssetTypeId never set, ImportDocumentFile = true, so
        // the import runs with AssetTypeId 0.
        var importInfo = new ImportInfo();
        importInfo.AssetTypeId = _projectAssetTypeId;
        // ImportFile fills this by ref, but the record is not read afterwards.
        DbFileRecord fileRecord = null;

        string importPath = _targetPath;
        if (importPath == null)
        {
          // If the document is missing or is not an IDocument, importPath stays null.
          IDocument iDoc = DocumentManager.Instance().GetDocument(_docId) as IDocument;
          if (iDoc != null)
            importPath = iDoc.FileName;
        }

        assetWatcherImport.ImportFile(importPath, false, importInfo, ref fileRecord);
      }
    }
  }

  public override bool CanDo()
  {
    ThrowIfNotInitialized();
    // With no target path, the save goes to the document's own file, so it must exist, be an
    // IDocument and have a non-empty FileName.
    if (_targetPath == null)
    {
      IDocumentInstance document = DocumentManager.Instance().GetDocument(_docId);

      if (document == null)
        return false;

      IDocument iDoc = document as IDocument;
      if (iDoc == null)
        return false;

      return (iDoc.FileName.Length > 0) ? true : false;
    }

    // reject invalid path
    string pathCheck = null;
    try
    {
      pathCheck = Path.GetFullPath(_targetPath);
    }
    catch (Exception)
    {
      return false;
    }

    // An existing file blocks the save unless Overwrite was set; the constructor starts it false.
    if (!_overwrite && File.Exists(pathCheck))
      return false;

    return true;
  }
}
