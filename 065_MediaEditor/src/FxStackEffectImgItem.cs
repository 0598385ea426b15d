/*
 * Presents a group of image operators as one entry in the corrections effect stack. The
 * constructor gathers their parameter bags. With one operator that exposes parameters, its bag is
 * used directly. With several, their bags are added to a new combined bag. With none, TheBag falls
 * back to the base item's bag. IsActive reads the enabled state from the first operator only, and
 * setting it applies the state to every operator and raises a change notification.
 */
using Braveren.AppFramework;
using Braveren.ElrenoServices;
using Braveren.TaltaNia;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;


namespace MediaEditor
{
    public class FxStackEffectImgItem : FxStackEffectItem
    {
        /// <summary>
        /// May be null, so the constructor and IsActive both check it before use.
        /// </summary>
        IImageOperator[] _iOPs;
        ValuePropertyBag _TheBag;

        public FxStackEffectImgItem(FxStackEffectsCollection FxCorrections,
            ISource Source,
            ID ObjectId,
            ICommandSequence CommandSequence,
            OperatorId OperatorID,
            IImageOperator[] iOPs,
            IEffectModel editor,
            string name)
            : base(FxCorrections, Source, null, null, null, ObjectId, CommandSequence, OperatorID, EffectUsage.Corrections, SourceCategories.Video, name, true, true, false, false, editor)
        {
            _iOPs = iOPs;
            _TheBag = null;
            if (_iOPs != null)
            {
                // The first pass counts the operators that expose parameters, which decides
                // between sharing one bag and merging several.
                int nCount = 0;
                foreach (IImageOperator i in _iOPs)
                {
                    if (i is IImageOperatorParameters)
                        nCount++;
                }

                if (nCount == 1)
                {
                    foreach (IImageOperator i in _iOPs)
                    {
                        if (i is IImageOperatorParameters)
                            _TheBag = (i as IImageOperatorParameters).Parameters;
                    }
                }
                else
                if (nCount > 1)
                {
                    // For example, three operators of which two expose parameters give a new bag
                    // holding those two bags.
                    _TheBag = new ValuePropertyBag();
                    foreach (IImageOperator i in _iOPs)
                    {
                        if (i is IImageOperatorParameters)
                            _TheBag.Add((i as IImageOperatorParameters).Parameters);
                    }
                }
            }
            
        }
        #region overrides
        public override bool IsActive
        {
            get
            {
                if (_iOPs == null || _iOPs.Length == 0)
                    return false;

                // Only the first operator is consulted, so the result follows it even if the
                // others were changed on their own.
                return _iOPs[0].IsUserDisabled == false;
            }
            set
            {
                // The comparison is against the stored _bActive and not the getter, so setting a
                // value equal to _bActive does nothing to the operators.
                if (value != _bActive)
                {
                    _bActive = value;
                    if (_iOPs != null)
                        foreach (IImageOperator i in _iOPs)
                            i.IsUserDisabled = !_bActive;
                    OnPropertyChanged("IsActive");
                }
            }
        }

        public override ValuePropertyBag TheBag
        {
            get
            {
                if (null != _TheBag)
                    return _TheBag;
                return base.TheBag;
            }
        }
        #endregion
    }
}
