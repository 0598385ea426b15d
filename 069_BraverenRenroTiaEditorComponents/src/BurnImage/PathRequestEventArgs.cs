/*
 * Carries a path request for one BurnImageType to a handler, which returns the chosen paths in
 * PathsReturn, pre-set to an empty list.
 */
namespace Braveren.RenroTia.EditorComponents.Export.BurnImage {
  using System.Collections.Generic;
  using Braveren.RenroTia.Api.Export;

  public class PathRequestEventArgs : System.EventArgs {

    public PathRequestEventArgs(BurnImageType burnImageType) {
      this.BurnImageType = burnImageType;
      this.PathsReturn = new List<string>();
    }

    public BurnImageType BurnImageType {get; private set; }
    public List<string> PathsReturn { get; set; }
  }
}
