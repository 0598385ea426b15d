/*
 * Loads transformer plugins by name, each into its own AppDomain whose application base is the
 * plugin's directory. Each plugin instance and its domain are recorded under the plugin name.
 * Unloading a plugin unloads its domain and drops both records, and disposing the loader unloads
 * every recorded plugin.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;
using Braveren.AppFramework;

// Each time we load a plugin we create a new AppDomain;
// unloading a plugin causes its app domain to be unloaded.
internal class ManagedPluginsLoader : IDisposable
{
    private Dictionary<string, ITransformerPlugin>  _plugins;
    private Dictionary<string, AppDomain>           _pluginDomains;

    /// <summary>
    /// Looks for a type whose simple name equals pluginName and creates it. Any exception, such as
    /// a duplicate name in Add, is logged rather than thrown. When nothing matches or the load
    /// fails, the result is null.
    /// </summary>
    public ITransformerPlugin Load(string pluginName, string pluginPath)
    {
        Type            pluginType = null;
        Type[]          pluginTypes = null;
        ITransformerPlugin thePlugin = null;
        AppDomain       pluginDomain = null;

        try
        {
            AppDomainSetup pluginSetup = new AppDomainSetup();
            pluginSetup.ApplicationBase = System.IO.Path.GetDirectoryName(pluginPath);
            // The domain is named after the plugin path.
            pluginDomain = AppDomain.CreateDomain(pluginPath, null, pluginSetup);
                    
            Assembly pluginAssembly = pluginDomain.Load(pluginName);

            pluginTypes = pluginAssembly.GetTypes();

            for (int i = 0; i < pluginTypes.Length; ++i)
            {
                pluginType = pluginTypes[i];
                // Only the first type with the matching name is used.
                if (pluginType.Name == pluginName)
                {
			        thePlugin = (ITransformerPlugin)Activator.CreateInstance(pluginType);
                    _plugins.Add(pluginName, thePlugin);
                    _pluginDomains.Add(pluginName, pluginDomain);
                    break;
                }
            }
        }
        catch (Exception ex)
        {
            object[] args = new object[] { ex.Message };
	        DebugLog.Trace(DebugUser.Af.Extender.Error, "FAIL ({0})\n", args); 
        }
        return thePlugin;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool UnLoad(string pluginName)
    {
        // Returns false for names that were never recorded, so calling UnLoad twice is harmless.
        if (!_plugins.ContainsKey(pluginName))
            return false;

        AppDomain.Unload(_pluginDomains[pluginName]);
        _pluginDomains.Remove(pluginName);
        _plugins.Remove(pluginName);
        return true;
    }

    public ITransformerPlugin GetLoadedPlugin(string pluginName)
    {
        if (!_plugins.ContainsKey(pluginName))
            return null;

        return _plugins[pluginName];
    }

    public ManagedPluginsLoader()
    {
        _plugins = new Dictionary<string, ITransformerPlugin>();
        _pluginDomains = new Dictionary<string, AppDomain>();

    }

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            // Unload all app domains.
            List<string> pluginNames = new List<string>(_plugins.Keys);
            foreach (string pluginName in pluginNames)
            {
                UnLoad(pluginName);
            }
            _plugins.Clear();
            _pluginDomains.Clear();
            _plugins = null;
            _pluginDomains = null;
        }
    }

    #region IDisposable Members

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    #endregion
}
