/*
 * IsShortTerm is fixed at false; no other value can be returned.
 */
namespace Braveren.RenroTia.EditorComponents.DVDEditorComponents
{
    public static class TermCodeSwitch
    {
        #region --- Short Term ---
        public static bool IsShortTerm
        {
            get
            {
                return false;
            }
        }
        #endregion
    }
}
