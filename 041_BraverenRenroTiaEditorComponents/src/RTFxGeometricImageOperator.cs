using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    /// <summary>
    /// An RTFx operator that changes the geometry of the image (the combined crop and rotation,
    /// the final clipping). Its module is the engine's 2D transform; the derived operators set
    /// its margins and angle before they hand it on.
    /// </summary>
    public abstract class RTFxGeometricImageOperator : RTFxImageOperator
    {
        public override ModuleDef GetRTFxEffect()
        {
            if (_MD == null)
            {
                _MD = new ModuleDef(ID, ModuleDef.V1PluginPath + @"LiquidXML/FX2D", "FX2D.xml");
                _MD.AllowKeyFrames(false);
            }
            return _MD;
        }

        /// <summary>
        /// The geometry is exact, so it is never previewed at half resolution.
        /// </summary>
        public override ImageOperatorEditFlags EditFlags
        {
            get { return default(ImageOperatorEditFlags); }
        }
    }
}
