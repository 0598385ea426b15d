/*
 * Gathers the timeline in and out points, the source in and out points and duration, mark types,
 * source category, edit mode and an alignment flag. All of these are public fields that callers
 * fill in after the empty constructor runs.
 */
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;


namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class EditActionParameterMarkInsert : EditActionParameterBase
    {
        public double InsertIn = 0;
        public double InsertOut = 0;

        public double SourceIn = 0;
        public double SourceOut = 0;
        public double SourceDuration = 0;

        public SourceCategories SourceCategory;
        public MarkType SourceInMarkType;
        public MarkType SourceOutMarkType;

        public MarkType TLInMarkType;

        public MarkType TLOutMarkType;

        public SequenceEditMode EditMode;
        /// <summary>
        /// This is the only field with a non-default start value: it begins true.
        /// </summary>
        public bool IsAlignIn = true;
        
        public EditActionParameterMarkInsert()
        {
        }

        /// <summary>
        /// Stays null until a caller assigns it.
        /// </summary>
        public EditActionParameterClipInsert param { get; set; }
    }
}
