// Stand-in for a soundtrack provider plug-in: it keeps what is set on it, picks songs by genre, song and version from a small
// catalogue, moves its preview state on Play and Stop, and, with an external UI, completes the selection its window was opened on.
// Nothing is composed, played or rendered.
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using Braveren.TaltaNia;

namespace SoundstageProviders
{
    public class SoundstageProvider : ISoundstageProvider
    {
        private const char CookieSeparator = '|';

        private static readonly string[] Categories = { "Genre", "Song", "Version" };
        private static readonly string[][] Elements =
        {
            new string[] { "Classical", "Jazz", "Rock", "Ambient" },
            new string[] { "Bedside Lullaby", "Late Night", "Open Road", "Morning Light" },
            new string[] { "Full", "Light", "Rhythm only" },
        };

        private readonly ISoundstageProviderDescription _description;
        private readonly string[] _selection = new string[Categories.Length];
        private string _cookie = string.Empty;
        private bool _extUiActive;

        public SoundstageProvider(ISoundstageProviderDescription description)
        {
            _description = description;
            Organization = OrganizationNames[0].Name;
            ScratchDirectory = string.Empty;
            SelectionDuration = MTime.Unassigned;
        }

        /// <summary>The catalogue's first genre and its first song, e.g. "Classical - Bedside Lullaby": the library's stock song.</summary>
        internal static string StockSongName
        {
            get { return Elements[0][0] + " - " + Elements[1][0]; }
        }

        public event EventHandler<SoundstageSelectionEventArgs> ExtUiSelectionComplete;
        public event EventHandler<SoundstageSaveEventArgs> ExtUiSaveRequest;

        public Guid ID { get { return _description.ID; } }
        public string Name { get { return _description.Name; } }
        public bool HasExternalUi { get { return _description.HasExternalUi; } }
        public SoundstageProviderState State { get { return SoundstageProviderState.OK; } }

        public string Organization { get; set; }
        public string ScratchDirectory { get; set; }
        public MTime SelectionDuration { get; set; }
        public string ExtUiTargetId { get; set; }
        public string ExtUiTargetDescription { get; set; }
        public bool ExtUiRenderEnable { get; set; }

        public SoundstagePlayState PreviewPlayState { get; private set; }
        public SoundstageRenderState RenderState { get { return SoundstageRenderState.NotRendered; } }
        public float RenderCompletionProgress { get { return 0f; } }

        /// <summary>
        /// Kept as set; in each category it selects the element it names there, if the category's list gives it.
        /// </summary>
        public string SelectionCookie
        {
            get { return _cookie; }
            set
            {
                _cookie = value ?? string.Empty;
                string[] parts = _cookie.Split(CookieSeparator);
                for (int i = 0; i < Categories.Length; i++)
                    _selection[i] = i < parts.Length && Array.IndexOf(Elements[i], parts[i]) >= 0 ? parts[i] : null;
            }
        }

        /// <summary>The selected elements, e.g. "Jazz - Late Night - Full"; empty while nothing is selected.</summary>
        public string SelectionName
        {
            get { return string.Join(" - ", Array.FindAll(_selection, s => s != null)); }
        }

        public IList<ISoundstageElementDescription> OrganizationNames
        {
            get { return new ISoundstageElementDescription[] { new SoundstageElementDescription("Style", "Songs by genre") }; }
        }

        public IList<ISoundstageElementDescription> CategoryNames
        {
            get { return Array.ConvertAll(Categories, c => (ISoundstageElementDescription)new SoundstageElementDescription(c, c)); }
        }

        /// <summary>The elements of a category; none for a category the provider does not have.</summary>
        public IList<ISoundstageElementDescription> GetCategoryList(string category_name)
        {
            int category = Array.IndexOf(Categories, category_name);
            if (category < 0)
                return new ISoundstageElementDescription[0];
            return Array.ConvertAll(Elements[category], e => (ISoundstageElementDescription)new SoundstageElementDescription(e, category_name));
        }

        public string GetCurrentSelection(string category_name)
        {
            int category = Array.IndexOf(Categories, category_name);
            return category < 0 ? null : _selection[category];
        }

        /// <summary>Refuses an element that the category's list does not give; a selection changes the cookie.</summary>
        public bool SetCurrentSelection(string category_name, string element_name)
        {
            int category = Array.IndexOf(Categories, category_name);
            if (category < 0 || Array.IndexOf(Elements[category], element_name) < 0)
                return false;
            _selection[category] = element_name;
            _cookie = string.Join(CookieSeparator.ToString(), Array.ConvertAll(_selection, s => s ?? string.Empty));
            return true;
        }

        public bool Play()
        {
            PreviewPlayState = SoundstagePlayState.Playing;
            return true;
        }

        public bool Stop()
        {
            PreviewPlayState = SoundstagePlayState.Stopped;
            return true;
        }

        public bool StartRender(string destination_file)
        {
            return false;
        }

        public bool CancelRender()
        {
            return false;
        }

        public bool NotifyCdInserted(int drive_index)
        {
            return false;
        }

        public bool NotifyCdRemoved(int drive_index)
        {
            return false;
        }

        public bool DisplayProviderAbout()
        {
            return false;
        }

        public bool GetMoreContent()
        {
            return false;
        }

        /// <summary>
        /// Opens the provider's window, which tells its outcome once this call has returned, on the caller's dispatcher: it
        /// saves the selection under its name and completes it. A window opened without a selection picks each category's
        /// first element. A provider without an external UI opens none.
        /// </summary>
        public bool ExtUiActivate(bool blocking_mode)
        {
            if (!HasExternalUi)
                return false;
            if (!_extUiActive)
            {
                _extUiActive = true;
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(CompleteExtUiSelection));
            }
            return true;
        }

        public bool ExtUiDeactivate()
        {
            bool wasActive = _extUiActive;
            _extUiActive = false;
            return wasActive;
        }

        private void CompleteExtUiSelection()
        {
            if (!_extUiActive)
                return;
            if (SelectionName.Length == 0)
            {
                for (int i = 0; i < Categories.Length; i++)
                    SetCurrentSelection(Categories[i], Elements[i][0]);
            }
            EventHandler<SoundstageSaveEventArgs> save = ExtUiSaveRequest;
            if (save != null)
                save(this, new SoundstageSaveEventArgs(SelectionName, SelectionCookie, SelectionDuration));
            EventHandler<SoundstageSelectionEventArgs> complete = ExtUiSelectionComplete;
            if (_extUiActive && complete != null)
                complete(this, new SoundstageSelectionEventArgs(ExtUiTargetId, SelectionCookie, SelectionDuration));
        }
    }
}
