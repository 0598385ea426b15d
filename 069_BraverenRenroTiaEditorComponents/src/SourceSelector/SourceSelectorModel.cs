/*
 * Supplies the source selector's model, adding only a fixed description and passing initialization
 * and shutdown straight to the base model.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.Export.SourceSelector
{
  public class SourceSelectorModel : Model, ISourceSelectorModel
  {
    public SourceSelectorModel() { }

    public String Description
    {
      get { return "Device selector model"; }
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
