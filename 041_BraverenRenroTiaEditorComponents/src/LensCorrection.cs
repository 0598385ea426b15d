/*
 * Applies a lens-correction effect, taking its operator id from ImageOperator.LensCorrectionID and
 * its parameter module from ModuleDef.LensCorrection. It counts as active whenever the user has
 * not disabled it and the module exists.
 */
using System.Windows;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    public class LensCorrection : RTFxImageOperator
    {
        public LensCorrection() : base()
        {
            _RTFxID = new Braveren.TaltaNia.OperatorId(Braveren.RenroTia.EditorComponents.ClipEditorComponents.ImageOperator.LensCorrectionID.Engine,
                                                           Braveren.RenroTia.EditorComponents.ClipEditorComponents.ImageOperator.LensCorrectionID.Operator,
                                                           Braveren.RenroTia.EditorComponents.ClipEditorComponents.ImageOperator.LensCorrectionID.UI);
            _MD = Braveren.TaltaNia.ModuleDef.LensCorrection;
        }

        #region ✫ IImageOperator Implementation (added to base) ✫

        // must override to provide destination for strings.txt text
        public override string OperatorName { get { return UserGeoOperationsStrings.Item("UserOperationsLensCorrectionName"); } }

        /// <summary>
        /// Unlike a parameter scan, this ignores the parameter values, so even all-zero settings
        /// keep the operator active.
        /// </summary>
        public override bool IsActive
        {
            get
            {
                if ( IsUserDisabled ) return false;
                if ( _MD == null ) return false;

                return true;
            }
        }
        #endregion
    }
}
