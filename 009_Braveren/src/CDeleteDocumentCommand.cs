/*
 * Delete-document command over _docId, shaped like the close and save commands: the contexts come
 * from the id, and its public type is IDeleteDocumentCommand. Do checks initialization, traces the
 * id when that trace level is on, and records success. CanDo accepts any initialized command.
 */
using System;

using Braveren.AppFramework;
using Braveren.TaltaNia.Commands.Documents;

[Serializable]
class CDeleteDocumentCommand : CDocumentCommand, IDeleteDocumentCommand
{
  #region IEditCommand implementation

  public override CommandContext TargetContext
  {
    get
    {
      ThrowIfNotInitialized();
      // The initialization check runs first, so no context is ever built around an unset id.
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

  public override string Name
  {
    get
    {
      return "Delete IDocumentInstance";
    }
  }

  public override string Description
  {
    get
    {
      return "Delete a IDocumentInstance";
    }
  }

  public override Type GetPublicType()
  {
    return typeof(IDeleteDocumentCommand);
  }
  #endregion

  public override void Do()
  {
    // Here initialization is checked before the trace, the reverse of the close command's order.
    ThrowIfNotInitialized();
    if (ResDebug.Is_wPrintf_User_Level_Active(345u, 3u))
      DebugLog.Traceln(345u, 3u, "CDeleteDocumentCommand" + "::Do" + " " + "DocId: {0}", new object[] { _docId });

    try
    {
      _success = true;
    }
    catch (Exception e)
    {
      if (ResDebug.Is_wPrintf_User_Level_Active(345u, 3u))
        DebugLog.Traceln(345u, 3u, "CDeleteDocumentCommand" + "::Do" + " " + "EXCEPTION - DocId: {0} MSG: {2}", new object[] { _docId, e.Message });
    }
  }

  public override bool CanDo() {
    // The only condition is initialization; CanDo otherwise always returns true.
    ThrowIfNotInitialized();
    return true;
  }
}
