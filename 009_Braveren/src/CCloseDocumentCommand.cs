/*
 * Closes the document named by _docId through DocumentManager. The target and operation contexts
 * are both built from that id. Every member here except Name, Description and GetPublicType calls
 * ThrowIfNotInitialized first. Do traces before it checks initialization, and when the close
 * throws, the exception is only traced.
 */
using System;

using Braveren.AppFramework;
using Braveren.TaltaNia.Commands.Documents;

[Serializable]
class CCloseDocumentCommand : CDocumentCommand, ICloseDocumentCommand
{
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
        // Returns TargetContext, so reading it also throws when the command is not initialized.
        return TargetContext;
    }
  }

  public override string Name
  {
    get
    {
      return "Close IDocumentInstance";
    }
  }

  public override string Description
  {
    get
    {
      return "Close a Clip IDocumentInstance";
    }
  }

  public override Type GetPublicType()
  {
    return typeof(ICloseDocumentCommand);
  }

  public override void Do()
  {
    if (ResDebug.Is_wPrintf_User_Level_Active(345u, 3u))
      DebugLog.Traceln(345u, 3u, "CCloseDocumentCommand" + "::Do" + " " + "DocId: {0}", new object[] { _docId });
    ThrowIfNotInitialized();

    try
    {
      // _success holds CloseDocument's result; if CloseDocument throws, it is not assigned here.
      _success = DocumentManager.Instance().CloseDocument(_docId);
    }
    catch (Exception e)
    {
      if (ResDebug.Is_wPrintf_User_Level_Active(345u, 3u))
        DebugLog.Traceln(345u, 3u, "CCloseDocumentCommand" + "::Do" + " " + "EXCEPTION - DocId: {0} MSG: {2}", new object[] { _docId, e.Message });
    }
  }

  public override bool CanDo()
  {
    // Beyond initialization, nothing is checked: every initialized close command is allowed to
    // run.
    ThrowIfNotInitialized();
    return true;
  }

  #endregion
}
