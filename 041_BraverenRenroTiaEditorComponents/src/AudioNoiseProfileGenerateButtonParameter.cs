using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents.Properties;

#if NO_RENROTIA
#else
#endif

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
  public enum AudioNoiseProfileGenerateButtonParameter
  {
    Create,
    Recreate,
    Cancel
  }
}
