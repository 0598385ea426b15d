/*
 * Builds, on a low-priority background thread, a map from each installed font family's name in the
 * installed UI culture to its name in the current UI culture, and offers it as a published
 * service. The registration class publishes the singleton under IFindWin32FontNames at Init and
 * stops it at ShutDown. Callers call FindFontNames and then wait for FontNamesReady; until the map
 * is assigned, the lookups return null or false. The map reference is written once, after the map
 * is fully built, and readers copy it to a local first, so no reader sees a half-built map.
 * DefaultFontFamily picks a fallback font name and caches it.
 */
using Braveren.AppFramework;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;
using RD = Braveren.RenroTia.ElromexTools.RD;

#pragma warning disable CS0067	// The event <event> is never used

namespace Braveren.RenroTia.ElromexTools
{
    public class FindWin32FontNamesRegistration : ExtenderRegistration
    {
        private static string[] dependon = { };
        private static string[] publish = { "IFindWin32FontNames" };

        /// <summary>
        /// Declares no dependencies and one published interface name; the static arrays are handed
        /// out directly rather than copied.
        /// </summary>
        public override ExtenderRegistration.Error GetDependencies(out string[] depending, out string[] publishing)
        {
            depending = dependon;
            publishing = publish;
            return ExtenderRegistration.Error.NO_ERROR;
        }

        private static FindWin32FontNames _findWin32FontNames;
        /// <summary>
        /// Publishes the process-wide singleton, so every registration shares the same instance and
        /// the same map.
        /// </summary>
        public override ExtenderRegistration.Error Init()
        {
            _findWin32FontNames = FindWin32FontNames.Instance;
            AppFramework.PublicInterface.Publish<IFindWin32FontNames>(_findWin32FontNames);
            return ExtenderRegistration.Error.NO_ERROR;
        }

        public override ExtenderRegistration.Error PostInit()
        {
            return ExtenderRegistration.Error.NO_ERROR;
        }

        /// <summary>
        /// Stops the builder thread, waiting up to 5 s, and drops the map before revoking the
        /// interface, so later lookups through the instance return null.
        /// </summary>
        public override ExtenderRegistration.Error ShutDown()
        {
            if (_findWin32FontNames != null)
            {
                _findWin32FontNames.Shutdown();
            }
            AppFramework.PublicInterface.Revoke<IFindWin32FontNames>(_findWin32FontNames);
            _findWin32FontNames = null;

            return base.ShutDown();
        }
    }

    public sealed class FindWin32FontNames : IFindWin32FontNames
    {
        /// <summary>
        /// Clears the map first so lookups return null at once, then stops the thread; if a build
        /// is running, StopThread sets _quit and the builder discards its map instead of publishing
        /// it.
        /// </summary>
        internal void Shutdown()
        {
            _fontNameMap = null;
            StopThread();
        }

        /// <summary>
        /// Null until the builder thread finishes; it is replaced as a whole and not changed
        /// afterwards, which is why readers take a local copy of the reference.
        /// </summary>
        Dictionary<string, string> _fontNameMap;

        private Thread _findFontNameThread;
        /// <summary>
        /// Set by StopThread to ask the builder to stop, and by the builder itself when it ends;
        /// while it is true, StartThread starts no new thread.
        /// </summary>
        private bool _quit = false;

        public static FindWin32FontNames Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// An empty string means no default has been chosen yet; any other value is returned as the
        /// cached result.
        /// </summary>
        private string _defaultFontFamily = "";

        private FindWin32FontNames()
        {
        }
        public string Description { get { return "Find Win32 Font Names"; } }

        public bool HasFontNames
        {
            get
            {
                return _fontNameMap != null;
            }
        }

        public void FindFontNames()
        {
            // Returns at once; the result arrives through FontNamesReady, which is raised right
            // away if the map already exists.
            StartThread();
        }
        public string GetWin32FontName(string wpfFontName)
        {
            if (wpfFontName == null)
            {
                return null;
            }

            Dictionary<string, string> tempFontNameMap = _fontNameMap;
            if (tempFontNameMap != null)
            {
                string win32FontName;
                // Keys are compared by the default string comparer, which is case-sensitive, so
                // "times new roman" does not find an entry stored as "Times New Roman".
                if (tempFontNameMap.TryGetValue(wpfFontName, out win32FontName))
                {
                    return win32FontName;
                }
            }
            return null;
        }
        public bool IsValidWin32FontName(string win32FontName)
        {
            if (win32FontName == null)
            {
                return false;
            }

            Dictionary<string, string> tempFontNameMap = _fontNameMap;
            if (tempFontNameMap != null)
            {
                // ContainsValue scans every entry, so each call costs time linear in the number of
                // installed families.
                return tempFontNameMap.ContainsValue(win32FontName);
            }
            return false;
        }

        public string DefaultFontFamily
        {
            get
            {
                //get cached default font name if it exists
                string defaultFontFamily = _defaultFontFamily;
                if (defaultFontFamily != "")
                {
                    return defaultFontFamily;
                }

                // The order tried is the built map, then WPF's system font families, then the
                // first installed family; every path caches its answer, including the final
                // fallback, so a map that becomes ready later does not change the result.
                string preferredDefaultFontName = "Times New Roman";

                // if the font name map is initialized then check if the "Times New Roman" font exists, otherwise see below for other checks
                Dictionary<string, string> tempFontNameMap = _fontNameMap;
                if (tempFontNameMap != null)
                {
                    string win32FontName = GetWin32FontName(preferredDefaultFontName);
                    if (win32FontName != null)
                    {
                        _defaultFontFamily = win32FontName;
                        return win32FontName;
                    }
                }

                //Check in windows font family collection to see if Times New roman exists
                var collection = Fonts.SystemFontFamilies;
                // Reached when the map is not built yet or has no entry for the preferred name.
                if (collection != null)
                {
                    FontFamily fontFamily = new FontFamily(preferredDefaultFontName);
                    if (collection.Contains(fontFamily))
                    {
                        AppFramework.ResDebug.wPrintf(RD.User, RD.Info, "DefaultFontFamily - Found in WPF collection.\n");
                        _defaultFontFamily = preferredDefaultFontName;
                        return preferredDefaultFontName;
                    }
                }

                //Otherwise loop through installed font collection and get the first one and return
                string firstFontName = FindDefaultFont();
                // FindDefaultFont returns an empty string only when there are no families or every
                // one of them threw.
                if (!string.IsNullOrEmpty(firstFontName))
                {
                    AppFramework.ResDebug.wPrintf(RD.User, RD.Info, "DefaultFontFamily - Found first available font.\n");
                    _defaultFontFamily = firstFontName;
                    return firstFontName;
                }

                AppFramework.ResDebug.wPrintf(RD.User, RD.Error, "DefaultFontFamily - Failed.\n");
                _defaultFontFamily = preferredDefaultFontName; //fallback to Times New Roman if it gets to this point
                return preferredDefaultFontName;
            }
        }

        public event EventHandler<EventArgs> FontNamesReady;
        private void OnFontNamesReady(EventArgs e)
        {
            // Copy to a temporary variable to be thread-safe.
            EventHandler<EventArgs> fontNamesReady = FontNamesReady;
            if (fontNamesReady != null)
            {
                // Handlers always run on the WPF application's dispatcher thread; from the builder
                // thread they are queued at Background priority, so the builder does not wait for
                // them.
                if (Application.Current.Dispatcher.CheckAccess())
                {
                    fontNamesReady(this, e);
                }
                else
                {
                    //BeginInvoke used since Invoke will block.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        fontNamesReady(this, e);
                    }), DispatcherPriority.Background);
                }
            }
        }

        private void StartThread()
        {
            // A finished map skips the thread start and notifies the caller at once; reading the
            // reference alone is enough, so this check needs no lock.
            if (HasFontNames)
            {
                OnFontNamesReady(new EventArgs());
                return;
            }

            lock (this)// Prevents two invocations from already starting the thread.
            {
                // An existing thread means a build is already in progress; a true _quit means the
                // instance was stopped or a build has already ended.
                if (_findFontNameThread != null)
                {
                    return;
                }
                if (_quit)
                {
                    return;
                }

                // Create a low priority background thread for finding the font names.
                _findFontNameThread = new Thread(new ThreadStart(FindFontNameThreadFunc));
                _findFontNameThread.Name = "FindFontNameThreadFunc";
                _findFontNameThread.Priority = ThreadPriority.Lowest; //Give this thread low priority, because we don't want it to interfere with other work
                // As a background thread it does not keep the process alive at exit.
                _findFontNameThread.IsBackground = true;
                // Start runs last, after the field is assigned inside the lock, so the identity
                // check in InitFontNameMap on the new thread sees this Thread object.
                _findFontNameThread.Start();
            }
        }
        private void StopThread()
        {
            // Snapshot taken before the lock; if the thread ends and clears the field meanwhile,
            // Join on the snapshot still returns at once.
            Thread findFontNameThread = _findFontNameThread;
            lock (this)
            {
                if (findFontNameThread == null)
                {
                    return;
                }

                if (_quit)
                {
                    return;
                }
                _quit = true;
            }

            // Join runs outside the lock, because the ending thread takes the same lock to clear
            // its fields and would otherwise block until the timeout.
            if (!findFontNameThread.Join(5000)) //wait max 5s for the thread to end, if it doesn't end  ask it to abort.
            {
                AppFramework.ResDebug.wPrintf(RD.User, RD.Error, "ERROR: FindFontNameThread still alive.\n");

                try
                {
                    findFontNameThread.Abort();
                }
                catch (ThreadStateException)
                {
                    // We could wait forever here, but then we wouldn't ever be able to shutdown...
                }
                // Cleared here only on timeout; a thread that ends normally clears the field
                // itself.
                _findFontNameThread = null;
            }
        }

        private void FindFontNameThreadFunc()
        {
            // Start the font name search thread
            AppFramework.ResDebug.wPrintf(RD.User, RD.Info, "FindFontNameThreadFunc(). Started\n");
            try
            {
                InitFontNameMap();
            }
            catch (ThreadAbortException)
            {
                AppFramework.ResDebug.wPrintf(RD.User, RD.Info, "FindFontNameThreadFunc(). Aborted.\n");
            }

            AppFramework.ResDebug.wPrintf(RD.User, RD.Info, "FindFontNameThreadFunc(). Ended\n");
            // The thread clears its handle and sets _quit on exit, so a later FindFontNames either
            // reports the existing map or does nothing.
            lock (this)
            {
                _findFontNameThread = null;
                _quit = true;
            }
        }

        private void InitFontNameMap()
        {
            Thread findFontNameThread = _findFontNameThread;
            // This function may only be called from within the _findFontNameThread context...
            if (Thread.CurrentThread.ManagedThreadId != findFontNameThread.ManagedThreadId)
            {
                throw new System.InvalidOperationException("Only call this function from the Font thread!");
            }

            // Create a new instance of the map to allow concurrent access while it is being built.
            Dictionary<string, string> fontNameMap = new Dictionary<string, string>();

            System.Drawing.Text.InstalledFontCollection InstalledFontCollection = new System.Drawing.Text.InstalledFontCollection();

            foreach (System.Drawing.FontFamily f in InstalledFontCollection.Families)
            {
                // Checked before each family, so a stop request ends the build within one lookup
                // and the partial map is dropped.
                if (_quit)
                {
                    return;
                }
                try
                {
                    string win32Name = LookupWin32Name(f);
                    string wpfName = f.Name;
                    System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.InstalledUICulture;
                    if (culture != null)
                    {
                        // The key is the name in the installed UI culture, while LookupWin32Name
                        // prefers the current UI culture; when both cultures have the same LCID,
                        // key and value are the same string.
                        wpfName = f.GetName(culture.LCID);
                    }

                    if (win32Name == null)
                    {
                        AppFramework.ResDebug.wPrintf(RD.User, RD.Error, "InitFontNameMap(). FAILED to get Win32 Font name for " + f.Name + " using WPF as default Win32 font name\n");

                        //If we can not get the Win32 name use the WPF name as default
                        win32Name = f.Name;
                    }
                    // A duplicate key makes Add throw; the catch below logs it as an invalid font
                    // and keeps the first entry.
                    fontNameMap.Add(wpfName, win32Name);
                    AppFramework.ResDebug.wPrintf(RD.User, RD.Info, "InitFontNameMap(). Added font to map. WPF Name:" + wpfName + " Win32 Name:" + win32Name + "\n");
                }
                catch (Exception e) //found an invalid font name...
                {
                    AppFramework.ResDebug.wPrintf(RD.User, RD.Error, "InitFontNameMap(): Invalid font: " + f.Name + " Exception: " + e.ToString() + "\n");
                }
            }
            if (_quit)
            {
                return;
            }
            // Assigned only after a full pass with no stop request; this single reference write is
            // what makes HasFontNames true.
            _fontNameMap = fontNameMap;
            OnFontNamesReady(new EventArgs());
        }

        private string FindDefaultFont()
        {
            System.Drawing.Text.InstalledFontCollection fontCollection = new System.Drawing.Text.InstalledFontCollection();

            // loop through all availiable fonts and get the name of the first one that properly validates
            foreach (System.Drawing.FontFamily f in fontCollection.Families)
            {
                try
                {
                    // The first family whose lookup does not throw wins, since a null lookup falls
                    // back to f.Name rather than moving on to the next family.
                    string win32Name = LookupWin32Name(f);

                    if (win32Name == null)
                    {
                        AppFramework.ResDebug.wPrintf(RD.User, RD.Error, "InitFontNameMap(). FAILED to get Win32 Font name for " + f.Name + " using WPF as default Win32 font name\n");

                        //If we can not get the Win32 name use the WPF name as default
                        win32Name = f.Name;
                    }

                    return win32Name;
                }
                catch //found an invalid font name...
                {
                    AppFramework.ResDebug.wPrintf(RD.User, RD.Error, "FindDefaultFont() - invalid font: " + f.Name + "\n");
                }
            }

            //fonts collection is empty?
            AppFramework.ResDebug.wPrintf(RD.User, RD.Error, "FindDefaultFont() FAILED\n");
            return "";
        }

        private string LookupWin32Name(System.Drawing.FontFamily fontFamily)
        {
            string win32Name;
            // Tries the current UI culture first, then the installed UI culture; returns null when
            // neither gives a non-empty name.
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentUICulture;
            if (culture != null)
            {
                win32Name = fontFamily.GetName(culture.LCID);
                if (!string.IsNullOrEmpty(win32Name))
                {
                    return win32Name;
                }
            }

            culture = System.Globalization.CultureInfo.InstalledUICulture;
            if (culture != null)
            {
                win32Name = fontFamily.GetName(culture.LCID);
                if (!string.IsNullOrEmpty(win32Name))
                {
                    return win32Name;
                }
            }
            return null;
        }
        /// <summary>
        /// Created eagerly by the static initializer; the private constructor leaves all state at
        /// its field defaults.
        /// </summary>
        private static readonly FindWin32FontNames _instance = new FindWin32FontNames();
    }
}
