/*
 * Fills the templated presets combo box with video format preset names, listing only
 * two-dimensional presets unless the custom project format feature is enabled.
 */
using System.Windows;
using System.Windows.Controls;

using Braveren.AppFramework;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;

namespace Desktop
{
    public class InspectorItemUseCodec : Control
    {
        public override void OnApplyTemplate()
        {
            IPixieHandler PixieHandler = PublicInterface.Get<IPixieHandler>();
            // The feature is queried before the template part is looked up, so the query runs even
            // when the combo box is absent.
            bool CustomEnabled = PixieHandler.IsFeatureEnabled(Braveren.RenroTia.ElromexTools.PixieFeatureenum.PXL_FEATUREENUM_CUSTOM_PROJECT_FORMAT);
            
            if (GetTemplateChild("PART_PresetsCombobox") is ComboBox combo)
            {
                combo.Items.Clear();
                foreach (Braveren.RenroTia.ElromexTools.VideoFormatPresets.Preset P in Braveren.RenroTia.ElromexTools.VideoFormatPresets.Presets)
                {
                    VideoFormat VideoFormat = P.VideoSourceInfo.VideoFormat;
                    // A preset counts as two-dimensional only when its stereoscopic type is set
                    // and equals None; a preset with no stereoscopic type at all is listed only
                    // when the custom feature is on.
                    bool Use2DCodec = (VideoFormat.StereoscopicType.HasValue && (VideoFormat.StereoscopicType == StereoscopicType.None));
                    if (Use2DCodec || CustomEnabled)
                    {
                        combo.Items.Add(P.Name);
                    }
                }
            }
        }
    }
}
