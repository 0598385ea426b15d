using System;

using Braveren.AppFramework;
using Braveren.TaltaNia.Commands.Documents;

/// <summary>
/// What a command that opened or made a document reports when it has run: the usual command info
/// and the id of that document (0 when there is none).
/// </summary>
class CNewDocumentCommandInfo : CommandInfo, INewDocumentCommandInfo
{
  private readonly uint _documentId;

  public CNewDocumentCommandInfo(Type commandType, bool success, long uniqueId, bool simulate, CommandExecutionMode executionMode, object userData, uint documentId)
    : base(commandType, success, uniqueId, simulate, executionMode, userData)
  {
    _documentId = documentId;
  }

  public uint DocumentId
  {
    get { return _documentId; }
  }
}
