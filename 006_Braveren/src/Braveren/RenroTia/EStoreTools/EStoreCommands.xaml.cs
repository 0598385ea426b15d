/*
 * Provides a shared command that opens EstoreWindow as a modal dialog, plus a table that maps page
 * keys to store addresses. The command's parameter picks the page. A string is handed to
 * EstoreWindow, which looks it up in EstoreLinks or otherwise treats it as a URI. Any other value
 * opens the "Overview" entry.
 */
using System.Collections.Generic;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.HelpTools;

namespace Braveren.RenroTia.EStoreTools
{
    public class EStoreToolsCommands
    {
        #region construction

        static EStoreToolsCommands() {}

        /// <summary>
        /// Static field initializers run in textual order. This command is built from a method
        /// group, so it does not depend on _links being ready.
        /// </summary>
        private static ModelCommand _showStorePlaceCmd = new ModelCommand(ShowStorePlaceExec);

        /// <summary>
        /// These keys are the page names that EstoreWindow.NavigateTo resolves. EstoreLinks returns
        /// this same instance, so changes made through it affect every later lookup.
        /// </summary>
        private static Dictionary<string, string> _links = new Dictionary<string, string> {
            { "Overview",   "https://store.example/shop/overview" },
            { "Effects",    "https://store.example/shop/effects" },
            { "Transitions","https://store.example/shop/transitions"},
            { "Montages",   "https://store.example/shop/montages" },
            { "Titles",     "https://store.example/shop/titles" },
            { "DVDMenus",   "https://store.example/shop/dvd" },
            { "ScoreFitter","https://store.example/shop/scorefitter" },
            { "Training",   "https://store.example/shop/training" },
            { "Audio",      "https://store.example/shop/audio" }
        };

        
        #endregion

        #region public members

        public static Dictionary<string, string> EstoreLinks
        {
            get { return _links; }
        }

        public static ModelCommand ShowStorePlace
        {
            get { return _showStorePlaceCmd; }
        }


        #endregion

        private static void ShowStorePlaceExec(object param)
        {
            EstoreWindow dialog;
            // A null parameter fails the type test and falls back to "Overview", just like a
            // non-string does.
            if (param is string)
                dialog = new EstoreWindow(param as string);
            else
                dialog = new EstoreWindow("Overview");
            // ShowDialog blocks until the user closes the store window.
            dialog.ShowDialog();
        }

   
    }

}
