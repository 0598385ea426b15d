using System;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// GUIDs that name the exporter engine and its targets in XML. The exporter hard-codes the same
    /// values, so changing any GUID here breaks matching with existing XML and with the exporter.
    /// </summary>
    public static class ExporterDefines
    {
        /// <summary>
        /// Used to specify exporter in xml(it is hard coded in exporter as well)
        /// </summary>
        static private Guid _EngineGuid = new Guid("BE012069-CEBA-4290-BD43-0E7D3674D9EB");

        static public Guid EngineGuid { get { return _EngineGuid; } }

        /// <summary>
        /// Used to specify FileTarget in xml(it is hard coded in exporter as well)
        /// </summary>
        static private Guid _FileGuid = new Guid("F00DD43E-A805-4ce1-8ECA-80FB76742946");

        static public Guid FileTargetGuid { get { return _FileGuid; } }

        /// <summary>
        /// Used to specify DvdTarget in xml(it is hard coded in exporter as well)
        /// </summary>
        static private Guid _DvdGuid = new Guid("AEC15CE7-2813-446d-8F64-665A2BC292B3");

        static public Guid DvdTargetGuid { get { return _DvdGuid; } }

        /// <summary>
        /// Used to specify mobile in xml(it is hard coded in exporter as well)
        /// </summary>
        static private Guid _MobileGuid = new Guid("17FF33EF-5BEA-45fb-9074-43E8716947CA");

        static public Guid MobileDeviceTargetGuid { get { return _MobileGuid; } }

        /// <summary>
        /// Used to specify web in xml(it is hard coded in exporter as well)
        /// </summary>
        static private Guid _WebGuid = new Guid("2E6B14F6-36C1-4dfb-A2BC-F3D71DF420F2");

        static public Guid WebTargetGuid { get { return _WebGuid; } }

        /// <summary>
        /// Used to specify xml target in xml(it is hard coded in exporter as well)
        /// </summary>
        static private Guid _XmlGuid = new Guid("AF3F5E94-999C-486d-BC7C-3B52DA5536BB");

        static public Guid XMLTargetGuid { get { return _XmlGuid; } }

        /// <summary>
        /// Used to specify device in xml(it is hard coded in exporter as well)
        /// </summary>
        static private Guid _DeviceGuid = new Guid("45525898-7EAA-4CF1-B604-4E03F83F8589");

        static public Guid DeviceTargetGuid { get { return _DeviceGuid; } }

        /// <summary>
        /// Used to specify MyDvd in xml(it is hard coded in exporter as well)
        /// </summary>
        static private Guid _MyDvdGuid = new Guid("C636350C-99F2-4A26-A42A-306B91B89712");

        static public Guid MyDvdTargetGuid { get { return _MyDvdGuid; } }

        /// <summary>
        /// This is a mutable static field and is shared by every caller in the process.
        /// </summary>
        static public TransformType TransformType;

    }
}
