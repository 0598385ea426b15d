/*
 * Export command that takes a mark-in and mark-out time through write-only setters and keeps them
 * in private fields. It reports no progress, is not a subcommand and does not protect the document
 * version. Its OnIsInitialized always returns true, so readiness rests only on the base
 * initialization check.
 */
using System;

using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Export;

[Serializable]
partial class ExportSelectMarkInOutCommand : BaseExportCommand, IExportSelectMarkInOutCommand
{
  #region IEditCommand
  public override bool ProvidesProgress
  {
    get
    {
      return false;
    }
  }

  public override bool SubCommand
  {
    get
    {
      return false;
    }
  }

  public override bool ProtectDocumentVesion
  {
    get
    {
      return false;
    }
  }

  public override string Name
  {
    get
    {
      return "\"Select MarkInOut\"";
    }
  }

  public override string Description
  {
    get
    {
      return "\"Select MarkInOut into ExportCollection\"";
    }
  }

  public override Type GetPublicType()
  {
    return typeof(IExportSelectMarkInOutCommand);
  }
  #endregion

  #region IExportFrameCommand
  /// <summary>
  /// Set through MarkIn and MarkOut; there are no getters, so only code inside the class reads
  /// them.
  /// </summary>
  private MTime _markIn;
  private MTime _markOut;


  #endregion

  #region IExportSelectTimeLineCommand 

  public ExportSelectMarkInOutCommand()
  {
  }
  #endregion

  #region targetCmds
  public virtual MTime MarkIn
  {
    set
    {
      _markIn = value;
    }
  }

  public virtual MTime MarkOut
  {
    set
    {
      _markOut = value;
    }
  }
#endregion

  #region Overloads
  public override bool OnIsInitialized()
  {
    return true;
  }
  #endregion
}
