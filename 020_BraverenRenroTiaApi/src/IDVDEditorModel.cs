/*
 * Extends the movie editor model with player control, menu info updates and two lists of menu
 * names, one of them unique names.
 */
using System.Collections.Generic;

using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.Api
{
    public interface IDVDEditorModel : IMovieEditorModel
    {
        void UpdatePlayerPosition(MTime newPosition);
        bool IsPlayerOpen();
        void ClosePlayer();
        void OpenPlayer(IDocument document, IDVDProject project, IDVDMenu selectedMenu);
        void UpdateMenuInfo(IDVDProject project, IDVDMenu selectedMenu);
        List<string> GetMenuListNames();
        List<string> GetMenuListUniqueNames();
    }
}
