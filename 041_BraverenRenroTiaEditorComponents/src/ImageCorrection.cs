/*
 * Applies an image-correction effect, taking its operator id from ImageOperator.ImageCorrectionID
 * and its parameter module from ModuleDef.ImageCorrection. It reports itself active only when the
 * user has not disabled it and some parameter other than id 29 is non-zero.
 */
using System.Windows;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    public class ImageCorrection : RTFxImageOperator
    {
        public ImageCorrection() : base()
        {
            // The id is rebuilt from the three parts of ImageCorrectionID, and it is set together
            // with _MD before anything reads IsActive.
            _RTFxID = new Braveren.TaltaNia.OperatorId(Braveren.RenroTia.EditorComponents.ClipEditorComponents.ImageOperator.ImageCorrectionID.Engine,
                                                           Braveren.RenroTia.EditorComponents.ClipEditorComponents.ImageOperator.ImageCorrectionID.Operator,
                                                           Braveren.RenroTia.EditorComponents.ClipEditorComponents.ImageOperator.ImageCorrectionID.UI);
            _MD = Braveren.TaltaNia.ModuleDef.ImageCorrection;
        }

        #region ✫ IImageOperator Implementation (added to base) ✫

        // must override to provide destination for strings.txt text
        public override string OperatorName { get { return UserGeoOperationsStrings.Item("UserOperationsEnhanceName"); } }

        public override bool IsActive
        {
            get
            {
                if ( IsUserDisabled ) return false;
                if ( _MD == null ) return false;

                // Parameter 29 alone never makes the operator active. For example, if 29 is 0.5
                // and every other parameter is 0, the loop finds nothing and the getter returns
                // false.
                foreach ( Braveren.TaltaNia.IParameter param in _MD.param.Parameters )
                {
                    // ignore "Highlight Boost" if everything else zero
                    if ( param.ID != 29 && _MD.GetValue( param.ID ) != 0 ) return true;
                }
                return false;
            }
        }
        #endregion
    }
}
