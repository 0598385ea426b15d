using System.Collections.ObjectModel;
using Braveren.AppFramework;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents.MatchColorEditor
{
    /// <summary>
    /// The match-color editor: opened on a sequence and 2 to 6 of its clips (ObjectsInDocument:
    /// the sequence's id first). One clip is the reference, shown in the reference preview; the
    /// others are targets, one of them shown in the target preview. Convert gives every target the
    /// match-color effect (in its color list) through the editor's command sequence, Reset takes
    /// it off again.
    /// </summary>
    internal class MatchColorEditorModel : EditorModel
    {
        private readonly ObservableCollection<InputValueProperty> _inputs = new ObservableCollection<InputValueProperty>();
        private readonly MatchColorPreviewModel _referencePreview;
        private readonly MatchColorPreviewModel _targetPreview;
        private ISequence _parentSequence;
        private InputValueProperty _reference;
        private InputValueProperty _target;

        public MatchColorEditorModel()
        {
            _referencePreview = new MatchColorPreviewModel("Reference");
            AddNestedModel(_referencePreview);
            _targetPreview = new MatchColorPreviewModel("Target");
            AddNestedModel(_targetPreview);
        }

        public override string Name
        {
            get { return "Match Color"; }
        }

        public ObservableCollection<InputValueProperty> Inputs
        {
            get { return _inputs; }
        }

        public MatchColorPreviewModel ReferencePreview
        {
            get { return _referencePreview; }
        }

        public MatchColorPreviewModel TargetPreview
        {
            get { return _targetPreview; }
        }

        /// <summary>
        /// Reads the clips to match; the first becomes the reference and the second the shown
        /// target.
        /// </summary>
        public override object objData
        {
            get { return base.objData; }
            set
            {
                base.objData = value;
                _inputs.Clear();
                _parentSequence = null;

                IObjectsInDocument objs = value as IObjectsInDocument;
                if (objs == null || objs.Document == null || objs.AllObjects == null || objs.AllObjects.Length == 0)
                    return;

                IDocument doc = objs.Document;
                IObjectSnapshot seqObj = doc.GetObject(objs.AllObjects[0]);
                _parentSequence = seqObj == null ? null : seqObj.As<ISequence>();
                for (int i = 1; i < objs.AllObjects.Length; i++)
                {
                    IObjectSnapshot obj = doc.GetObject(objs.AllObjects[i]);
                    IBaseClip clip = obj == null ? null : obj.As<IBaseClip>();
                    if (clip != null)
                        _inputs.Add(new InputValueProperty(this, doc, clip));
                }

                if (_inputs.Count > 0)
                    SetReference(_inputs[0]);
                if (_inputs.Count > 1)
                    SetTarget(_inputs[1]);
            }
        }

        internal void SetReference(InputValueProperty input)
        {
            _reference = input;
            if (_target == input)
            {
                _target = null;
                _targetPreview.SetDocument(null, null);
            }
            _referencePreview.SetDocument(input, _parentSequence);
        }

        internal void SetTarget(InputValueProperty input)
        {
            if (input == _reference)
                return;
            _target = input;
            _targetPreview.SetDocument(input, _parentSequence);
        }

        /// <summary>
        /// Gives every target that lacks it the match-color effect.
        /// </summary>
        public void Convert()
        {
            foreach (InputValueProperty input in _inputs)
            {
                if (input == _reference)
                    continue;
                ISource source = input.Clip.As<ISource>();
                if (source != null && FindMatchColor(source) < 0)
                    EffectCollectionHandler.AddEffect(source, JalreVia.MatchColorEffectOperatorID, 0, 0, EffectUsage.Colors, CommandSequence, false);
            }
        }

        /// <summary>
        /// Takes the match-color effect off every target again.
        /// </summary>
        public void Reset()
        {
            foreach (InputValueProperty input in _inputs)
            {
                if (input == _reference)
                    continue;
                ISource source = input.Clip.As<ISource>();
                int pos = source == null ? -1 : FindMatchColor(source);
                if (pos >= 0)
                    EffectCollectionHandler.RemoveEffect(source, pos, EffectUsage.Colors, CommandSequence);
            }
        }

        private static int FindMatchColor(ISource source)
        {
            return EffectCollectionHandler.FindColorPos(source, JalreVia.MatchColorEffectOperatorID, SourceCategories.Video);
        }
    }
}
