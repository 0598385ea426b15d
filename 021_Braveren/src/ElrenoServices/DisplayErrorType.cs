/*
 * Error kinds shown to the user, including plugin load and initialization failures.
 */
using System;

namespace Braveren.TaltaNia
{
    public enum DisplayErrorType
    {
        None,
        Unknown,
        Exception,
        Smart_PluginLoadingFailed,
        Smart_PluginInitializationFailed,
        Cancel,
    }

}
