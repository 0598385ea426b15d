using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Braveren.AppFramework;

namespace Tests.ProgramStart
{
    /// <summary>
    /// Runs in a domain whose base folder is the program's output folder, as the program's start
    /// does: joins the parts there with the ExtenderManager, and lists the registrations that the
    /// parts of that folder hold.
    /// </summary>
    public class PartProbe : MarshalByRefObject
    {
        public string[] Join(string pattern)
        {
            ExtenderManager manager = new ExtenderManager();
            manager.Pattern = pattern;
            // As on a customer's machine: a part that cannot start here (one that needs WPF) is
            // traced and skipped instead of stopping the start.
            manager.bCustomerReleaseBuild = true;
            // What the manager traces: a part whose GetDependencies cannot run here shows there.
            StringWriter trace = new StringWriter();
            TextWriterTraceListener listener = new TextWriterTraceListener(trace);
            Trace.Listeners.Add(listener);
            try
            {
                manager.Initialize(true);
            }
            finally
            {
                Trace.Listeners.Remove(listener);
                listener.Flush();
            }
            return new string[] { manager.LoadTiming, manager.InitTiming, trace.ToString() };
        }

        public string[] Registrations(string pattern)
        {
            List<string> found = new List<string>();
            foreach (string filePattern in pattern.Split(','))
            {
                foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, filePattern.Trim()))
                {
                    Type[] types;
                    try
                    {
                        types = Assembly.LoadFrom(file).GetTypes();
                    }
                    catch (ReflectionTypeLoadException ex)
                    {
                        // The types that need WPF do not load here; the others are still there.
                        types = ex.Types;
                    }
                    foreach (Type type in types)
                    {
                        try
                        {
                            if (type != null && !type.IsAbstract && typeof(ExtenderRegistration).IsAssignableFrom(type))
                            {
                                found.Add(type.FullName);
                            }
                        }
                        catch (TypeLoadException)
                        {
                            // A type whose base class is WPF's.
                        }
                    }
                }
            }
            return found.ToArray();
        }
    }
}
