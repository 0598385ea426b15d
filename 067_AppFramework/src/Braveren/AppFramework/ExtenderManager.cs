using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace Braveren.AppFramework
{
    /// <summary>
    /// Joins the extenders to the program: loads the assemblies of the program's folder that match
    /// Pattern, creates every ExtenderRegistration they hold, and initialises them so that each runs
    /// after the extenders publishing the names it depends on. Shutdown runs them in reverse.
    /// </summary>
    public class ExtenderManager
    {
        private const uint TraceUser = 200u;

        private readonly List<ExtenderRegistration> _initialized = new List<ExtenderRegistration>();

        private string _pattern = "*.dll";

        /// <summary>
        /// Comma-separated file patterns of the extender assemblies, e.g. "D_*.dll,X_*.dll".
        /// </summary>
        public string Pattern
        {
            get { return _pattern; }
            set { _pattern = value; }
        }

        /// <summary>
        /// In a customer release build a failing extender is traced and skipped; otherwise its
        /// exception stops the start.
        /// </summary>
        public bool bCustomerReleaseBuild { get; set; }

        /// <summary>Milliseconds spent loading the extender assemblies.</summary>
        public long LoadTime { get; private set; }

        /// <summary>Milliseconds spent loading, one line per assembly.</summary>
        public string LoadTiming { get; private set; }

        /// <summary>Milliseconds spent initialising the extenders.</summary>
        public long InitTime { get; private set; }

        /// <summary>Milliseconds spent initialising, one line per extender.</summary>
        public string InitTiming { get; private set; }

        /// <summary>
        /// Loads and initialises the extenders; with postInit, PostInit follows once every Init has
        /// run. Returns NoError, or the first failure: InterfaceNotFound where a name an extender
        /// depends on is neither published by an extender before it nor published otherwise.
        /// </summary>
        public ExtenderRegistration.Error Initialize(bool postInit, Guid id = default(Guid))
        {
            List<ExtenderRegistration> pending = Load();
            ExtenderRegistration.Error result = ExtenderRegistration.Error.NoError;
            Stopwatch total = Stopwatch.StartNew();
            System.Text.StringBuilder timing = new System.Text.StringBuilder();

            Dictionary<ExtenderRegistration, string[]> depending = new Dictionary<ExtenderRegistration, string[]>();
            Dictionary<ExtenderRegistration, string[]> publishing = new Dictionary<ExtenderRegistration, string[]>();
            foreach (ExtenderRegistration registration in pending.ToArray())
            {
                string[] dep = null;
                string[] pub = null;
                ExtenderRegistration.Error error = Run(registration, "GetDependencies", delegate { return registration.GetDependencies(out dep, out pub); });
                if (!IsOk(error))
                {
                    pending.Remove(registration);
                    result = IsOk(result) ? error : result;
                    continue;
                }
                depending[registration] = dep ?? new string[0];
                publishing[registration] = pub ?? new string[0];
            }

            HashSet<string> published = new HashSet<string>();
            Predicate<string> available = name => published.Contains(name) || PublicInterface.IsPublished(name);
            while (pending.Count > 0)
            {
                // First one whose names are all published; else one whose missing names no other
                // pending extender publishes; else, in a circle, the first.
                ExtenderRegistration next = pending.Find(r => Array.TrueForAll(depending[r], available))
                    ?? pending.Find(r => Array.TrueForAll(depending[r], name => available(name)
                        || !pending.Exists(other => other != r && Array.IndexOf(publishing[other], name) >= 0)))
                    ?? pending[0];
                pending.Remove(next);
                foreach (string name in depending[next])
                {
                    if (!available(name))
                    {
                        ResDebug.wPrintf(TraceUser, 0u, "ExtenderManager: " + next.GetType().FullName + " depends on " + name + ", which is not published: " + ExtenderRegistration.Error.InterfaceNotFound + "\n");
                        result = IsOk(result) ? ExtenderRegistration.Error.InterfaceNotFound : result;
                    }
                }

                Stopwatch watch = Stopwatch.StartNew();
                ExtenderRegistration.Error error = Run(next, "PreInit", delegate { return next.PreInit(id); });
                if (IsOk(error))
                {
                    error = Run(next, "Init", next.Init);
                }
                timing.AppendLine(next.GetType().FullName + ": " + watch.ElapsedMilliseconds);
                published.UnionWith(publishing[next]);
                if (IsOk(error))
                {
                    _initialized.Add(next);
                }
                else
                {
                    result = IsOk(result) ? error : result;
                }
            }
            if (postInit)
            {
                foreach (ExtenderRegistration registration in _initialized)
                {
                    Run(registration, "PostInit", registration.PostInit);
                }
            }
            InitTime = total.ElapsedMilliseconds;
            InitTiming = timing.ToString();
            return result;
        }

        /// <summary>
        /// Shuts the initialised extenders down, the last initialised first.
        /// </summary>
        public void Shutdown()
        {
            for (int i = _initialized.Count - 1; i >= 0; i--)
            {
                ExtenderRegistration registration = _initialized[i];
                Run(registration, "ShutDown", registration.ShutDown);
            }
            _initialized.Clear();
        }

        private List<ExtenderRegistration> Load()
        {
            List<ExtenderRegistration> registrations = new List<ExtenderRegistration>();
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            Stopwatch total = Stopwatch.StartNew();
            System.Text.StringBuilder timing = new System.Text.StringBuilder();
            List<string> files = new List<string>();
            foreach (string pattern in _pattern.Split(','))
            {
                foreach (string file in Directory.GetFiles(folder, pattern.Trim()))
                {
                    if (!files.Contains(file))
                    {
                        files.Add(file);
                    }
                }
            }
            foreach (string file in files)
            {
                Stopwatch watch = Stopwatch.StartNew();
                Type[] types;
                try
                {
                    types = LoadableTypes(Assembly.LoadFrom(file));
                }
                catch (Exception ex)
                {
                    ResDebug.wPrintf(TraceUser, 0u, "ExtenderManager: cannot load " + file + ": " + ex.Message + "\n");
                    if (!bCustomerReleaseBuild)
                    {
                        throw;
                    }
                    types = new Type[0];
                }
                // Each registration on its own: one that cannot be made leaves the part's others.
                foreach (Type type in types)
                {
                    try
                    {
                        if (type != null && !type.IsAbstract && typeof(ExtenderRegistration).IsAssignableFrom(type))
                        {
                            registrations.Add((ExtenderRegistration)Activator.CreateInstance(type, true));
                        }
                    }
                    catch (Exception ex)
                    {
                        ResDebug.wPrintf(TraceUser, 0u, "ExtenderManager: cannot make " + type + " of " + file + ": " + ex.Message + "\n");
                        if (!bCustomerReleaseBuild)
                        {
                            throw;
                        }
                    }
                }
                timing.AppendLine(Path.GetFileName(file) + ": " + watch.ElapsedMilliseconds);
            }
            LoadTime = total.ElapsedMilliseconds;
            LoadTiming = timing.ToString();
            return registrations;
        }

        private static bool IsOk(ExtenderRegistration.Error error)
        {
            return error == ExtenderRegistration.Error.NoError || error == ExtenderRegistration.Error.kErrorOKNotPublishing;
        }

        private ExtenderRegistration.Error Run(ExtenderRegistration registration, string step, Func<ExtenderRegistration.Error> call)
        {
            ExtenderRegistration.Error error;
            try
            {
                error = call();
            }
            catch (Exception ex)
            {
                ResDebug.wPrintf(TraceUser, 0u, "ExtenderManager: " + registration.GetType().FullName + "." + step + " threw: " + ex + "\n");
                if (!bCustomerReleaseBuild)
                {
                    throw;
                }
                return ExtenderRegistration.Error.Failed;
            }
            if (!IsOk(error))
            {
                ResDebug.wPrintf(TraceUser, 0u, "ExtenderManager: " + registration.GetType().FullName + "." + step + " returned " + error + "\n");
            }
            return error;
        }

        /// <summary>The types of a part that load; a part whose other types need a missing assembly still gives its registration.</summary>
        private static Type[] LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types;
            }
        }
    }
}
