using System;
using System.IO;

using Braveren.AppFramework;
using Braveren.TaltaNia.Commands.Documents;

/// <summary>
/// Command that opens a document file through the document manager; its command info carries the id
/// of the opened document.
/// </summary>
[Serializable]
class COpenDocumentCommand : CDocumentCommand, IOpenDocumentCommand
{
  protected string _filePath;

  public virtual string FilePath
  {
    set
    {
      try
      {
        // As the save command, a malformed path fails here and not during Do.
        _filePath = Path.GetFullPath(value);
      }
      catch (Exception ex)
      {
        throw new ArgumentException("File is not valid, see inner exception for details.", ex);
      }
    }
  }

  /// <summary>
  /// The document does not exist before the command has run, so no document is locked for it.
  /// </summary>
  public override CommandContext TargetContext
  {
    get { return new DocumentCommandContext(); }
  }

  public override CommandContext OperationContext
  {
    get { return TargetContext; }
  }

  public override string Name
  {
    get { return "Open IDocumentInstance"; }
  }

  public override string Description
  {
    get { return "Open a IDocumentInstance"; }
  }

  public override bool IsInitialized
  {
    get { return _filePath != null; }
  }

  public override Type GetPublicType()
  {
    return typeof(IOpenDocumentCommand);
  }

  public override CommandInfo CustomCommandInfo
  {
    get { return new CNewDocumentCommandInfo(GetPublicType(), QuerySuccess(), UniqueId, Simulate, ExecutionMode, UserData, _docId); }
  }

  public override bool CanDo()
  {
    ThrowIfNotInitialized();
    return File.Exists(_filePath);
  }

  public override void Do()
  {
    ThrowIfNotInitialized();
    if (ResDebug.Is_wPrintf_User_Level_Active(345u, 3u))
      DebugLog.Traceln(345u, 3u, "COpenDocumentCommand" + "::Do" + " " + "File: {0}", new object[] { _filePath });

    _docId = DocumentManager.Instance().OpenDocument(_filePath, false);
    _success = _docId != 0;
  }
}
