using System;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// GUIDs that name the smart generator engines and targets in XML. They must stay identical to
    /// the values hard-coded in the engine and the project package.
    /// </summary>
    public static class SmartGeneratorDefines
    {
        //
        // Data
        //

        /// <summary>
        /// Used to specify execution engine in xml(it is hard coded in engine as well)
        /// </summary>
        static private Guid _ManagedEngineGuid = new Guid("4081AE5B-30AD-4c83-B356-1067DB16B0B1");

        static public Guid ManagedEngineGuid { get { return _ManagedEngineGuid; } }
        /// <summary>
        /// This is the unmanaged counterpart of ManagedEngineGuid. XML picks the execution engine
        /// by comparing against these values.
        /// </summary>
        static private Guid _UnmanagedEngineGuid = new Guid("3a5d9c76-64c1-4697-8c61-841432e17859");
        static public Guid UnmanagedEngineGuid { get { return _UnmanagedEngineGuid; } }

        /// <summary>
        /// Used to specify target in xml(it is hard coded in smart projectpkg as well)
        /// </summary>
        static private Guid _MovieGuid = new Guid("BA6AF8F4-64E9-4447-9E71-1D2D2E4931EE");

        static public Guid MovieTarget { get { return _MovieGuid; } }

        static private Guid _SlideshowGuid = new Guid("0B5D86CE-51E5-4783-97E1-B3927458B128");

        static public Guid SlideshowTarget { get { return _SlideshowGuid; } }

        static private Guid _HTMLGuid = new Guid("6E690063-6035-4a85-BE14-745F72ED3DF1");

        static public Guid HTMLTarget { get { return _HTMLGuid; } }

    }
}
