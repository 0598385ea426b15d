using System.Runtime.CompilerServices;
using System.Linq;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Factory class to create an instance of the Rich Library Model.  
    /// </summary>
    public class RichLibraryModelFactory : IEditorModelFactory
    {
        /// <summary>
        /// Static so every factory instance and the toolbar share one command, whose State is the
        /// pressed look of the library button.
        /// </summary>
        private static StateModelCommand _mainLibraryCommand;

        #region IEditorModelFactory Members

        /// <summary>
        /// Creates the editor model
        /// </summary>
        /// <param name="objData"></param>
        /// <param name="Hint"></param>
        /// <param name="ParentCommandSequence"></param>
        /// <returns></returns>
        public IEditorModel Create(object objData, string Hint, ICommandSequence ParentCommandSequence)
        {

            // Both services are fetched on each call; the library model is returned even when no
            // desktop exists, in which case it is neither initialized nor shown.
            IRichLibraryModel libraryModel = PublicInterface.Get<IRichLibraryModel>(); 
            IDesktop desktop = PublicInterface.Get<IDesktop>(); 

            if (desktop != null)
            {
                //initialize with an empty data record
                libraryModel.Initialize(new MVCInfo());

                // The second argument is passed as false here, while the toolbar command path uses
                // AddFullSizedEditorUI instead.
                desktop.ShowFullsizedEditorView(libraryModel, false);
            }
            

            return libraryModel;
        }

        /// <summary>
        /// Editor name 
        /// </summary>
        public string EditorName
        {
            get
            {             
                // Looked up on each read, so the name follows the current translation table.
                return StringTranslator.GetString("mainLibraryNameString"); 
            }
        }

        private bool IsSupportedAssetType(Braveren.TaltaNia.AssetDb.DbFileRecord fileRec)
        {
            return false; 
        }

        /// <summary>
        /// The main library should not open from
        /// any context menu.  
        /// </summary>
        /// <param name="objData"></param>
        /// <param name="Hint"></param>
        /// <returns></returns>
        public EditorModelRanking GetRanking(object objData, string Hint)
        {
            // Never capable, so generic open requests never pick this factory; the library opens
            // only through Create or the toolbar command.
            return EditorModelRanking.EditorIsNotCapable; 
        }

        /// <summary>
        /// Returns false
        /// </summary>
        /// <param name="objData"></param>
        /// <param name="Hint"></param>
        /// <returns></returns>
        public bool CanOpenWhenAdded(object objData, string Hint)
        {
            // intentionally not adding the main library when a new project is opened
            return false; 
        }

        /// <summary>
        /// Should never open from a context menu
        /// </summary>
        /// <param name="objData"></param>
        /// <param name="Hint"></param>
        /// <returns></returns>
        public bool CanOpenFromContextMenu(object objData, string Hint)
        {
            return false;
        }

        /// <summary>
        /// No Data is supported
        /// </summary>
        public string DataName
        {
            get { return ""; }
        }

        #endregion

        /// <summary>
        /// Gets the StateModelCommand which activates the Library. 
        /// </summary>
        public static StateModelCommand MainLibraryCommand
        {
            get { return _mainLibraryCommand; }
        }  


        /// <summary>
        /// Runs once before first use, so MainLibraryCommand is never null when read through the
        /// property.
        /// </summary>
        static RichLibraryModelFactory()
        {
            _mainLibraryCommand = new StateModelCommand(MainLibraryCommandExec); 
        }

        /// <summary>
        /// Constructor.  
        /// </summary>
        public RichLibraryModelFactory()
        {
            // Each constructed factory adds its own handler and never removes it, so the desktop
            // keeps the instance alive and every instance refreshes the shared button.
            IDesktop desktop = PublicInterface.Get<IDesktop>();
            if (desktop != null)
            {
                desktop.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnDesktopPropertyChanged);
            }
        }

        private static void MainLibraryCommandExec(object param)
        {
            IDesktop desktop = PublicInterface.Get<IDesktop>();
            if (desktop != null)
            {
                // The usage event is recorded only when switching to the library, not when it is
                // already the current editor; the check is on the concrete class, not the
                // interface.
                if (!(desktop.CurrentEditor is RichLibraryModel)){
                   UEIPCS.UEIPAdapter.Trace("Organize", "Choose");
                }
                IRichLibraryModel mainLibrary = PublicInterface.Get<IRichLibraryModel>();
                // An index of -1 means the library is not among the open editors yet.
                int index = desktop.GetEditorIndex(mainLibrary);
                if (index == -1)
                {
                    desktop.AddFullSizedEditorUI(mainLibrary);
                }
                else
                {
                    //adding the library toggles its activation and since it is already displayed, we just want to activate it
                    desktop.ActivateEditor(mainLibrary);
                }
            }
        }

        private void OnDesktopPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only editor switches change the button state; other desktop properties are ignored.
            if (e.PropertyName == "CurrentEditor")
            {
                RefreshButtonState();
            }
        }

        private static void RefreshButtonState()
        {
            IRichLibraryModel mainLibrary = PublicInterface.Get<IRichLibraryModel>();
            IDesktop desktop = PublicInterface.Get<IDesktop>();

            // Always show pressed state if the current editor is the library, even if the library is not in the list of open editors.
            if (desktop != null && desktop.CurrentEditor == mainLibrary)
                _mainLibraryCommand.State = true;
            else
                _mainLibraryCommand.State = false;
        }
    }
}
