// Stand-in for the cloud library's entry points that the cloud connector wrappers call (the mixed assembly's module functions).
using System;
using System.Runtime.InteropServices;
using Braveren.ULServices;
using UnifiedLibrary;
using FileTransferDirection = UnifiedLibrary.FileTransferDirection;
using FileTransferStatus = UnifiedLibrary.FileTransferStatus;
using MediaType = UnifiedLibrary.MediaType;

/// <summary>
/// Every interface pointer here is treated as a GC handle of a managed object, not a native object
/// as in the real library: each wrapper constructor calls Bind, which adds a reference and returns
/// the object's handle pointer, and each destructor or Release call goes through Unbind, which
/// drops that reference, so the handle lives until its last wrapper ends. The other functions
/// resolve the wrapper's pointer with NativeObject.From and forward to that object. The enumerators
/// keep their position in the wrapper, starting at -1, so the pre-increment in MoveNext reaches
/// index 0 first.
/// </summary>
internal static unsafe class Module1
{
    internal static void* @new(ulong size)
    {
        return (void*)Marshal.AllocHGlobal((IntPtr)(long)size);
    }

    internal static void delete(void* pointer, ulong size)
    {
        if (pointer != null)
        {
            Marshal.FreeHGlobal((IntPtr)pointer);
        }
    }

    private static void* Bind(NativeObject target)
    {
        if (target != null)
        {
            target.AddRef();
        }
        return (target != null) ? target.Pointer : null;
    }

    private static void Unbind(void* pointer)
    {
        NativeObject target = NativeObject.From<NativeObject>(pointer);
        if (target != null)
        {
            target.Release();
        }
    }

    // Connector

    internal static CULCloudConnectorWrapper* ConstructCloudConnectorWrapper(CULCloudConnectorWrapper* wrapper)
    {
        wrapper->_connector = Bind(CloudConnector.Instance);
        return wrapper;
    }

    internal static void DestroyCloudConnectorWrapper(CULCloudConnectorWrapper* wrapper)
    {
        Unbind(wrapper->_connector);
    }

    internal static void ShutdownCloudConnectorWrapper()
    {
        CloudConnector.Shutdown();
    }

    // Provider and provider list

    internal static CULProviderWrapper* ConstructProviderWrapper(CULProviderWrapper* wrapper, CULProviderWrapper* other)
    {
        return ConstructProviderWrapper(wrapper, other->_provider);
    }

    internal static CULProviderWrapper* ConstructProviderWrapper(CULProviderWrapper* wrapper, IULProvider* provider)
    {
        wrapper->_provider = (IULProvider*)Bind(NativeObject.From<Provider>(provider));
        return wrapper;
    }

    internal static void DestroyProviderWrapper(CULProviderWrapper* wrapper)
    {
        Unbind(wrapper->_provider);
    }

    private static ProviderList ProviderList(IULProviderList* list)
    {
        return NativeObject.From<ProviderList>(list);
    }

    internal static uint ULProviderList__GetCategories(IULProviderList* list)
    {
        return ProviderList(list).Categories;
    }

    internal static bool ULProviderList__UpdateProviders(IULProviderList* list)
    {
        return ProviderList(list).Update();
    }

    internal static IULProvider* ULProviderList__GetProvider(IULProviderList* list, string name)
    {
        Provider provider = ProviderList(list).Find(name);
        return (provider != null) ? (IULProvider*)provider.Pointer : null;
    }

    internal static void ULProviderList__Release(IULProviderList* list)
    {
        Unbind(list);
    }

    // Transfer job

    private static TransferJob Job(CULFileTransferJobWrapper* wrapper)
    {
        return NativeObject.From<TransferJob>(wrapper->_job);
    }

    internal static CULFileTransferJobWrapper* CULFileTransferJobWrapper__CULFileTransferJobWrapper(CULFileTransferJobWrapper* wrapper, CULFileTransferJobWrapper* other)
    {
        return CULFileTransferJobWrapper__CULFileTransferJobWrapper(wrapper, other->_job);
    }

    internal static CULFileTransferJobWrapper* CULFileTransferJobWrapper__CULFileTransferJobWrapper(CULFileTransferJobWrapper* wrapper, IULFileTransferJob* job)
    {
        wrapper->_job = (IULFileTransferJob*)Bind(NativeObject.From<TransferJob>(job));
        return wrapper;
    }

    internal static void CULFileTransferJobWrapper___CULFileTransferJobWrapper(CULFileTransferJobWrapper* wrapper)
    {
        Unbind(wrapper->_job);
    }

    internal static bool CULFileTransferJobWrapper__GetBindingValid(CULFileTransferJobWrapper* wrapper)
    {
        return wrapper->_job != null && Job(wrapper).BindingValid;
    }

    internal static Guid ULFileTransferJob__GetJobId(CULFileTransferJobWrapper* wrapper)
    {
        return Job(wrapper).JobId;
    }

    internal static IULProvider* ULFileTransferJob__GetProvider(CULFileTransferJobWrapper* wrapper)
    {
        return (IULProvider*)Job(wrapper).Provider.Pointer;
    }

    internal static string ULFileTransferJob__GetWebAppUrl(CULFileTransferJobWrapper* wrapper)
    {
        return Job(wrapper).WebAppUrl;
    }

    internal static FileTransferDirection ULFileTransferJob__GetTransferDirection(CULFileTransferJobWrapper* wrapper)
    {
        return Job(wrapper).Direction;
    }

    internal static uint ULFileTransferJob__GetPriority(CULFileTransferJobWrapper* wrapper)
    {
        return Job(wrapper).Priority;
    }

    internal static void ULFileTransferJob__SetPriority(CULFileTransferJobWrapper* wrapper, uint priority)
    {
        Job(wrapper).Priority = priority;
    }

    internal static IULFileTransferItemList* ULFileTransferJob__GetFileTransferItemList(CULFileTransferJobWrapper* wrapper)
    {
        return (IULFileTransferItemList*)Job(wrapper).Items.Pointer;
    }

    internal static IULParameterSet* ULFileTransferJob__GetDefaultParameters(CULFileTransferJobWrapper* wrapper)
    {
        return (IULParameterSet*)Job(wrapper).DefaultParameters.Pointer;
    }

    internal static void ULFileTransferJob__SetDefaultParameters(CULFileTransferJobWrapper* wrapper, IULParameterSet* parameters)
    {
        Job(wrapper).DefaultParameters.ClearAll();
        Job(wrapper).DefaultParameters.CopyFrom(NativeObject.From<ParameterSet>(parameters));
    }

    internal static IULParameterSet* ULFileTransferJob__GetTransferParameters(CULFileTransferJobWrapper* wrapper)
    {
        return (IULParameterSet*)Job(wrapper).TransferParameters.Pointer;
    }

    internal static FileTransferStatus ULFileTransferJob__GetStatus(CULFileTransferJobWrapper* wrapper)
    {
        return Job(wrapper).Status;
    }

    internal static ulong ULFileTransferJob__GetTotalTransferSize(CULFileTransferJobWrapper* wrapper)
    {
        return Job(wrapper).TotalSize;
    }

    internal static ulong ULFileTransferJob__GetCurrentTransferSize(CULFileTransferJobWrapper* wrapper)
    {
        return Job(wrapper).CurrentSize;
    }

    internal static uint ULFileTransferJob__GetTotalTransferCount(CULFileTransferJobWrapper* wrapper)
    {
        return (uint)Job(wrapper).Items.Count;
    }

    internal static uint ULFileTransferJob__GetCurrentTransferCount(CULFileTransferJobWrapper* wrapper)
    {
        return Job(wrapper).FilesDone;
    }

    internal static uint ULFileTransferJob__GetCurrentTransferFileIndex(CULFileTransferJobWrapper* wrapper)
    {
        return Job(wrapper).CurrentFileIndex;
    }

    internal static uint ULFileTransferJob__GetEstimatedTimeRemaining(CULFileTransferJobWrapper* wrapper)
    {
        return Job(wrapper).TimeRemaining;
    }

    internal static bool ULFileTransferJob__ProcessWebSessionResult(CULFileTransferJobWrapper* wrapper)
    {
        return Job(wrapper).ProcessWebSessionResult();
    }

    internal static bool ULFileTransferJob__UpdateTransferStatus(CULFileTransferJobWrapper* wrapper)
    {
        return Job(wrapper).UpdateTransferStatus();
    }

    internal static bool ULFileTransferJob__Cancel(CULFileTransferJobWrapper* wrapper)
    {
        return Job(wrapper).Cancel();
    }

    internal static bool ULFileTransferJob__Deactivate(CULFileTransferJobWrapper* wrapper)
    {
        return Job(wrapper).Deactivate();
    }

    // Transfer item

    private static TransferItem Item(CULFileTransferItemWrapper* wrapper)
    {
        return NativeObject.From<TransferItem>(wrapper->_item);
    }

    internal static CULFileTransferItemWrapper* CULFileTransferItemWrapper__CULFileTransferItemWrapper(CULFileTransferItemWrapper* wrapper, CULFileTransferItemWrapper* other)
    {
        return CULFileTransferItemWrapper__CULFileTransferItemWrapper(wrapper, other->_item);
    }

    internal static CULFileTransferItemWrapper* CULFileTransferItemWrapper__CULFileTransferItemWrapper(CULFileTransferItemWrapper* wrapper, IULFileTransferItem* item)
    {
        wrapper->_item = (IULFileTransferItem*)Bind(NativeObject.From<TransferItem>(item));
        return wrapper;
    }

    internal static void CULFileTransferItemWrapper___CULFileTransferItemWrapper(CULFileTransferItemWrapper* wrapper)
    {
        Unbind(wrapper->_item);
    }

    internal static string ULFileTransferItem__GetFileName(CULFileTransferItemWrapper* wrapper)
    {
        return Item(wrapper).FileName;
    }

    internal static string ULFileTransferItem__GetLocalFilePath(CULFileTransferItemWrapper* wrapper)
    {
        return Item(wrapper).LocalFilePath;
    }

    internal static MediaType ULFileTransferItem__GetFileType(CULFileTransferItemWrapper* wrapper)
    {
        return Item(wrapper).FileType;
    }

    internal static void ULFileTransferItem__SetFileType(CULFileTransferItemWrapper* wrapper, MediaType type)
    {
        Item(wrapper).FileType = type;
    }

    internal static IULParameterSet* ULFileTransferItem__GetMetadata(CULFileTransferItemWrapper* wrapper)
    {
        return (IULParameterSet*)Item(wrapper).Metadata.Pointer;
    }

    internal static void ULFileTransferItem__SetMetadata(CULFileTransferItemWrapper* wrapper, IULParameterSet* metadata)
    {
        Item(wrapper).Metadata.ClearAll();
        Item(wrapper).Metadata.CopyFrom(NativeObject.From<ParameterSet>(metadata));
    }

    internal static void ULFileTransferItem__SetMetadataParameter(CULFileTransferItemWrapper* wrapper, string key, string value)
    {
        Item(wrapper).Metadata.Set(key, value);
    }

    /// <summary>
    /// Adds value to the parameter's text after the separator, or sets it when it is empty.
    /// </summary>
    internal static void ULFileTransferItem__AppendMetadataParameter(CULFileTransferItemWrapper* wrapper, string key, string value, string separator)
    {
        string current = Item(wrapper).Metadata.Get(key);
        Item(wrapper).Metadata.Set(key, string.IsNullOrEmpty(current) ? value : current + separator + value);
    }

    internal static ulong ULFileTransferItem__GetTotalTransferSize(CULFileTransferItemWrapper* wrapper)
    {
        return Item(wrapper).TotalBytes;
    }

    internal static ulong ULFileTransferItem__GetCurrentTransferSize(CULFileTransferItemWrapper* wrapper)
    {
        return Item(wrapper).BytesTransferred;
    }

    internal static FileTransferStatus ULFileTransferItem__GetStatus(CULFileTransferItemWrapper* wrapper)
    {
        return Item(wrapper).Status;
    }

    internal static string ULFileTransferItem__GetStatusLocalizedMessage(CULFileTransferItemWrapper* wrapper)
    {
        return Item(wrapper).Status.ToString();
    }

    internal static string ULFileTransferItem__GetTransferDetails(CULFileTransferItemWrapper* wrapper)
    {
        return Item(wrapper).TransferDetails;
    }

    internal static string ULFileTransferItem__GetErrorReason(CULFileTransferItemWrapper* wrapper)
    {
        return Item(wrapper).ErrorReason;
    }

    // Transfer item list

    private static TransferItemList ItemList(CULFileTransferItemListWrapper* wrapper)
    {
        return NativeObject.From<TransferItemList>(wrapper->_list);
    }

    internal static CULFileTransferItemListWrapper* CULFileTransferItemListWrapper__CULFileTransferItemListWrapper(CULFileTransferItemListWrapper* wrapper, CULFileTransferItemListWrapper* other)
    {
        return CULFileTransferItemListWrapper__CULFileTransferItemListWrapper(wrapper, other->_list);
    }

    internal static CULFileTransferItemListWrapper* CULFileTransferItemListWrapper__CULFileTransferItemListWrapper(CULFileTransferItemListWrapper* wrapper, IULFileTransferItemList* list)
    {
        wrapper->_list = (IULFileTransferItemList*)Bind(NativeObject.From<TransferItemList>(list));
        wrapper->_position = -1;
        return wrapper;
    }

    internal static void CULFileTransferItemListWrapper___CULFileTransferItemListWrapper(CULFileTransferItemListWrapper* wrapper)
    {
        Unbind(wrapper->_list);
    }

    internal static uint ULFileTransferItemList__GetFileTransferItemCount(CULFileTransferItemListWrapper* wrapper)
    {
        return (uint)ItemList(wrapper).Count;
    }

    internal static ulong ULFileTransferItemList__GetTotalFileSize(CULFileTransferItemListWrapper* wrapper)
    {
        return ItemList(wrapper).TotalFileSize;
    }

    internal static ulong ULFileTransferItemList__GetMaxFileSize(CULFileTransferItemListWrapper* wrapper)
    {
        return ItemList(wrapper).MaxFileSize;
    }

    internal static int ULFileTransferItemList__AddFileTransferItem(CULFileTransferItemListWrapper* wrapper, string localFilePath)
    {
        return ItemList(wrapper).Add(localFilePath);
    }

    internal static IULFileTransferItem* ULFileTransferItemList__GetFileTransferItem(CULFileTransferItemListWrapper* wrapper, uint index)
    {
        TransferItem item = (index < int.MaxValue) ? ItemList(wrapper)[(int)index] : null;
        return (item != null) ? (IULFileTransferItem*)item.Pointer : null;
    }

    internal static void ULFileTransferItemList__ClearAll(CULFileTransferItemListWrapper* wrapper)
    {
        ItemList(wrapper).ClearAll();
    }

    internal static void ULFileTransferItemListEnumerator__Reset(CULFileTransferItemListWrapper* wrapper)
    {
        wrapper->_position = -1;
    }

    internal static bool ULFileTransferItemListEnumerator__MoveNext(CULFileTransferItemListWrapper* wrapper)
    {
        return ++wrapper->_position < ItemList(wrapper).Count;
    }

    internal static IULFileTransferItem* ULFileTransferItemListEnumerator__GetCurrent(CULFileTransferItemListWrapper* wrapper)
    {
        return ULFileTransferItemList__GetFileTransferItem(wrapper, (uint)wrapper->_position);
    }

    // Parameter set

    private static ParameterSet Set(CULParameterSetWrapper* wrapper)
    {
        return NativeObject.From<ParameterSet>(wrapper->_set);
    }

    internal static CULParameterSetWrapper* CULParameterSetWrapper__CULParameterSetWrapper(CULParameterSetWrapper* wrapper, CULParameterSetWrapper* other)
    {
        return CULParameterSetWrapper__CULParameterSetWrapper(wrapper, other->_set);
    }

    internal static CULParameterSetWrapper* CULParameterSetWrapper__CULParameterSetWrapper(CULParameterSetWrapper* wrapper, IULParameterSet* set)
    {
        wrapper->_set = (IULParameterSet*)Bind(NativeObject.From<ParameterSet>(set));
        wrapper->_position = -1;
        return wrapper;
    }

    internal static void CULParameterSetWrapper___CULParameterSetWrapper(CULParameterSetWrapper* wrapper)
    {
        Unbind(wrapper->_set);
    }

    internal static bool ULParameterSet__GetMutable(CULParameterSetWrapper* wrapper)
    {
        return Set(wrapper).Mutable;
    }

    internal static void ULParameterSet__SetNonMutable(CULParameterSetWrapper* wrapper)
    {
        Set(wrapper).Mutable = false;
    }

    internal static void ULParameterSet__ClearAll(CULParameterSetWrapper* wrapper)
    {
        Set(wrapper).ClearAll();
    }

    internal static string ULParameterSet__GetParameter(CULParameterSetWrapper* wrapper, string key)
    {
        return Set(wrapper).Get(key);
    }

    internal static void ULParameterSetEnumerator__Reset(CULParameterSetWrapper* wrapper)
    {
        wrapper->_position = -1;
    }

    internal static bool ULParameterSetEnumerator__MoveNext(CULParameterSetWrapper* wrapper)
    {
        return ++wrapper->_position < Set(wrapper).Count;
    }

    internal static string ULParameterSetEnumerator__GetKey(CULParameterSetWrapper* wrapper)
    {
        return Set(wrapper)[wrapper->_position].Key;
    }

    internal static string ULParameterSetEnumerator__GetValue(CULParameterSetWrapper* wrapper)
    {
        return Set(wrapper)[wrapper->_position].Value;
    }

    // Job queue

    private static JobQueue Queue(CULFileTransferJobQueueWrapper* wrapper)
    {
        return NativeObject.From<JobQueue>(wrapper->_queue);
    }

    internal static CULFileTransferJobQueueWrapper* CULFileTransferJobQueueWrapper__CULFileTransferJobQueueWrapper(CULFileTransferJobQueueWrapper* wrapper, CULFileTransferJobQueueWrapper* other)
    {
        return CULFileTransferJobQueueWrapper__CULFileTransferJobQueueWrapper(wrapper, other->_queue);
    }

    internal static CULFileTransferJobQueueWrapper* CULFileTransferJobQueueWrapper__CULFileTransferJobQueueWrapper(CULFileTransferJobQueueWrapper* wrapper, IULFileTransferJobQueue* queue)
    {
        wrapper->_queue = (IULFileTransferJobQueue*)Bind(NativeObject.From<JobQueue>(queue));
        wrapper->_position = -1;
        return wrapper;
    }

    internal static void CULFileTransferJobQueueWrapper___CULFileTransferJobQueueWrapper(CULFileTransferJobQueueWrapper* wrapper)
    {
        Unbind(wrapper->_queue);
    }

    internal static uint ULFileTransferJobQueue__GetQueueCount(CULFileTransferJobQueueWrapper* wrapper)
    {
        return (uint)Queue(wrapper).Count;
    }

    internal static bool ULFileTransferJobQueue__AddJob(CULFileTransferJobQueueWrapper* wrapper, IULFileTransferJob* job)
    {
        return Queue(wrapper).Add(NativeObject.From<TransferJob>(job));
    }

    internal static void ULFileTransferJobQueueEnumerator__Reset(CULFileTransferJobQueueWrapper* wrapper)
    {
        wrapper->_position = -1;
    }

    /// <summary>
    /// The next job of the queue, or null after the last.
    /// </summary>
    internal static IULFileTransferJob* ULFileTransferJobQueueEnumerator__MoveNext(CULFileTransferJobQueueWrapper* wrapper)
    {
        TransferJob job = Queue(wrapper)[++wrapper->_position];
        return (job != null) ? (IULFileTransferJob*)job.Pointer : null;
    }
}
