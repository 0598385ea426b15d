/*
 * Preview model for color grading: Seek moves its player to a position and then forces one frame
 * update, and the model holds a timeline media editor model whose replacement is announced to
 * listeners.
 */
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class ColorGradeModel : GenericPreviewModel
    {
        private TimelineMediaEditorModel _tmMediaEditor;

        public override void Initialize(MVCInfo info)
        {
            base.Initialize(info);
        }

        public override void Seek(MTime pos)
        {
            M_Player.Player?.Seek(pos, false);
            M_Player.ForceUpdateOneFrame();
        }

        public TimelineMediaEditorModel TimelineMediaEditorModel
        {
            get
            {
                return _tmMediaEditor;
            }
            set
            {
                _tmMediaEditor = value;
                // A color grade view matches this exact name to reattach its timeline event
                // handlers.
                OnPropertyChanged("TimelineMediaEditorModel");
            }
        }

    }
}
