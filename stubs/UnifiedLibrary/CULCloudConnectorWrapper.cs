// Stand-in for the cloud library's C++ connector wrapper: a counted reference to the library's connector.
using Braveren.ULServices;
using UnifiedLibrary;

internal unsafe struct CULCloudConnectorWrapper
{
    internal void* _connector;

    private CloudConnector Connector
    {
        get { return NativeObject.From<CloudConnector>(_connector); }
    }

    internal int AppId
    {
        get { return Connector.AppId; }
        set { Connector.AppId = value; }
    }

    internal string AppVersion
    {
        get { return Connector.AppVersion; }
    }

    internal string Culture
    {
        get { return Connector.Culture; }
    }

    internal BraverenWebServiceServer ConnectionServer
    {
        get { return Connector.ConnectionServer; }
        set { Connector.ConnectionServer = value; }
    }

    internal bool InternetOnline
    {
        get { return Connector.InternetOnline; }
    }

    internal bool CloudManagerActive
    {
        get { return Connector.CloudManagerActive; }
    }

    internal IULFileTransferJobQueue* FileTransferJobQueue
    {
        get { return (IULFileTransferJobQueue*)Connector.Queue.Pointer; }
    }

    internal bool InitCloudManager()
    {
        return Connector.InitCloudManager();
    }

    internal void ReleaseCloudManager()
    {
        Connector.ReleaseCloudManager();
    }

    /// <summary>
    /// A new list, filled from the cloud manager, owned by the caller.
    /// </summary>
    internal IULProviderList* CreateProviderList(uint categories, uint capabilities)
    {
        ProviderList list = new ProviderList(Connector, categories, capabilities);
        list.Update();
        list.AddRef();
        return (IULProviderList*)list.Pointer;
    }

    internal IULFileTransferJob* CreateFileTransferJob(IULProvider* provider, UnifiedLibrary.FileTransferDirection direction)
    {
        return (IULFileTransferJob*)new TransferJob(Connector, NativeObject.From<Provider>(provider), direction).Pointer;
    }
}
