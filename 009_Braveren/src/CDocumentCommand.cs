using System;

using Braveren.AppFramework;

/// <summary>
/// Base of the commands that work on one whole document (close, save, delete): it keeps the id of
/// the document they were given and whether their Do succeeded.
/// </summary>
[Serializable]
abstract class CDocumentCommand : CCommand
{
  protected uint _docId;
  protected bool _success;
  private bool _docIdSet;

  public virtual uint DocumentId
  {
    set
    {
      _docId = value;
      _docIdSet = true;
    }
  }

  /// <summary>
  /// Ready once a document id was given.
  /// </summary>
  public override bool IsInitialized
  {
    get { return _docIdSet; }
  }

  public override bool ProvidesProgress
  {
    get { return false; }
  }

  public override bool QuerySuccess()
  {
    return _success;
  }

  public void ThrowIfNotInitialized()
  {
    if (!IsInitialized)
    {
      throw new InvalidOperationException("Command is not initialized properly. Set all mandatory parameters!");
    }
  }
}
