/*
 * Maps an edit action to a translated label: single and multiple insert share the clip-insert
 * string, single and multiple effect add share the effect-add string, and any other action gives
 * an empty string.
 */
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public static class EditActionsHelper
    {
        public static string EditActionToString(Api.EditActions editAction)
        {
            // Starts empty so that actions without a case return an empty string; for matched
            // cases the out argument of TryGetString replaces it.
            string strAction = string.Empty;
            switch (editAction)
            {
                case Api.EditActions.EditActionInsert:
                case Api.EditActions.EditActionInsertMultiple:
                    StringTranslator.TryGetString("MECNS.EditAction_ClipInsert", out strAction);
                    break; 
                case Api.EditActions.EditActionEffectAdd:
                case Api.EditActions.EditActionEffectAddMultiple:
                    StringTranslator.TryGetString("MECNS.EditAction_EffectAdd", out strAction);
                    break;
            }

            return strAction;
        }
    }
}
