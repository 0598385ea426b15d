using System;

namespace Braveren.AppFramework
{
    /// <summary>
    /// Whether the .NET Framework parts the program needs can be loaded.
    /// </summary>
    public static class DotNetVersion
    {
        /// <summary>
        /// .NET 3.0 brought WPF: PresentationFramework has to load.
        /// </summary>
        public static bool IsNetfx30Installed()
        {
            return Type.GetType("System.Windows.Application, PresentationFramework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35") != null;
        }

        /// <summary>
        /// .NET 3.5 brought System.Core (LINQ).
        /// </summary>
        public static bool IsNetfx35Installed()
        {
            return Type.GetType("System.Linq.Enumerable, System.Core, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089") != null;
        }
    }
}
