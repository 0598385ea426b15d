/*
 * Adds a parameterless delegate type to the partial ClipEditorAVModel and defines start-parameter
 * objects: StartParamBase holds nothing, and StartParam_EffectIndex carries one effect index that
 * is fixed at construction and exposed read-only.
 */
using System.ComponentModel;
using System.Windows;
using Braveren.AppFramework;
using Braveren.RenroTia.Api;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.ElromexTools;
using Braveren.ElrenoServices;
using Braveren.TaltaNia;

namespace MediaEditor
{
    public partial class ClipEditorAVModel : MediaEditorSubEditorModel, IPublicInterface, INotifyPropertyChanged, IClipEditorAVModel
    {
        protected delegate void EmptyDelegate();
    }

    public class StartParamBase
    {
        public StartParamBase()
        {
        }
    }

    public class StartParam_EffectIndex : StartParamBase
    {
        private int _effectIndex = -1;
        /// <summary>
        /// The -1 field default is always replaced here, so StartEffectIndex returns exactly the
        /// value passed in, negative values included.
        /// </summary>
        public StartParam_EffectIndex(int effectIndex)
        {
            _effectIndex = effectIndex;
        }
        public int StartEffectIndex
        {
            get { return _effectIndex; }
        }
    }
}
