using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents.Properties;

#if NO_RENROTIA
using Braveren.RalveTia.BaseTools;
using Braveren.RalveTia.Api;
using Braveren.PinnacleServicesTypes;
#else
using Braveren.RalveTia.Api;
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
