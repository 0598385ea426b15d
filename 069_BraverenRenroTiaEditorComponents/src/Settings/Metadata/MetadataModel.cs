/*
 * Supplies the metadata settings model, adding only a fixed description and passing initialization
 * and shutdown to the base model.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.Export.Settings.Metadata
{
  public class MetadataModel : Model, IMetadataModel
  {

    public MetadataModel() { }

    public String Description
    {
      get { return "Metadata model"; }
    }

    public override void Initialize(MVCInfo info)
    {
      base.Initialize(info);
    }

    public override bool Shutdown()
    {
      return base.Shutdown();
    }

  }
}
