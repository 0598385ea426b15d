/*
 * Keeps one shared export module manager, reached through Instance(), which builds it with the
 * private constructor on the first call. The constructor sets up a native feature manager and
 * hands it this object. The manager answers queries for transformers, parameter sets and editor
 * descriptions from lists held in fields. AddTransformer keeps the transformer list sorted by
 * ascending Priority. GetDeviceAccess and GetManagerControl each return a new wrapper object.
 * Feature activation notices raised through OnFeatureActivation reach subscribers with the manager
 * as sender. Disposal in both the managed and finalizer paths ends in DisposeUnmanaged.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Xml;
using Braveren.TaltaNia;


public partial class CExportModuleManager : IExportModuleManager, IFeatureActivationProgress, IDisposable
{
    /// <summary>
    /// Raised with the manager as sender whenever the public OnFeatureActivation(args) is called.
    /// </summary>
    public virtual event EventHandler<FeatureActivationEventArgs> FeatureActivation;

    protected virtual void OnFeatureActivation(object value0, FeatureActivationEventArgs value1)
    {
        // The handler is copied to a local first so that a subscriber removed after the null check
        // cannot make the call fail on a null delegate.
        EventHandler<FeatureActivationEventArgs> handler = FeatureActivation;
        if (handler != null)
        {
            handler(value0, value1);
        }
    }

    public virtual IOperatorTypeDescription GetOperatorTypeDescription(OperatorId ID)
    {
        throw new InvalidOperationException("Method is not implemented");
    }

    public virtual IOperatorEditorDescription GetEditorDescription(OperatorId ID)
    {
        throw new InvalidOperationException("Method is not implemented");
    }

    /// <summary>
    /// Returns null when no parameter sets are loaded or no set has the requested ID.
    /// </summary>
    public virtual IOperatorProperty GetOperatorProperties(OperatorId ID)
    {
        if (_supportedTransformParameterSets == null)
        {
            return null;
        }

        IOperatorProperty properties = null;

        //Search for an OperatorProperty with same id
        foreach (IOperatorProperty prop in _supportedTransformParameterSets)
        {
            // A linear scan where the first entry with an equal ID wins; later duplicates are
            // never returned.
            if (prop.ID == ID)
            {
                properties = prop;
                break;
            }
        }

        //If there is one. Clone
        if (properties != null)
        {
            // With XML present, the caller gets the object built by Properties_Create from the
            // stored XML rather than the list entry, and that object is made writable. With no
            // XML, the shared list entry itself is returned. If Properties_Create yields null, the
            // method returns null.
            XmlDocument operatorPropertyXML = properties.XML;
            if (operatorPropertyXML != null)
            {
                //Clone it
                RTFx2Wrapper pRTFx = new RTFx2Wrapper();
                properties = pRTFx.Properties_Create(operatorPropertyXML.DocumentElement, ID);
                if (properties != null)
                {
                    pRTFx.Properties_SetWritable(properties, true);
                }
            }
        }

        return properties;
    }

    /// <summary>
    /// Each call builds a new DeviceAccess; the manager keeps no reference to it, so disposing it
    /// is up to the caller.
    /// </summary>
    public virtual IExportDeviceAccess GetDeviceAccess()
    {
        return new DeviceAccess();
    }

    /// <summary>
    /// Each call builds a new DeviceManagerCtrl that the manager does not track; the caller
    /// disposes it.
    /// </summary>
    public virtual IDeviceManagerControl GetManagerControl()
    {
        return new DeviceManagerCtrl();
    }

    public virtual IList<IOperatorTypeDescription> GetTransformers()
    {
        // The lock covers only the read of the field; callers get the live list itself, not a
        // copy.
        lock (this)
        {
            return _transformers;
        }
    }

    public virtual IList<IOperatorProperty> GetParameterSets()
    {
        lock (this)
        {
            return _supportedTransformParameterSets;
        }
    }

    public virtual IList<IOperatorEditorDescription> GetEditorDescriptions()
    {
        lock (this)
        {
            return _supportedTransformEditorDescriptions;
        }
    }

    /// <summary>
    /// Entry point for activation progress: forwards the arguments to FeatureActivation subscribers
    /// with this manager as sender.
    /// </summary>
    public virtual void OnFeatureActivation(FeatureActivationEventArgs args)
    {
        OnFeatureActivation(this, args);
    }

    public virtual string Description
    {
        get
        {
            return "Export Module Manager";
        }
    }

    /// <summary>
    /// The managed disposal path does no separate work and goes straight to the unmanaged cleanup.
    /// </summary>
    void DisposeManaged()
    {
        DisposeUnmanaged();
    }

    /// <summary>
    /// Builds the manager on the first call and returns that same object on every later call, since
    /// the constructor is private.
    /// </summary>
    public static CExportModuleManager Instance()
    {
        if (gInstance == null)
        {
            gInstance = new CExportModuleManager();
        }

        return gInstance;
    }

    /// <summary>
    /// Inserts into the list kept in ascending Priority order and returns the index used, or -1
    /// without inserting when the list is null. A new item with a priority equal to existing ones
    /// goes after them, because each upper-bound test uses &gt;=.
    /// </summary>
    private int AddTransformer(IOperatorTypeDescription pTransformer)
    {
        if (_transformers == null)
        {
            return -1;
        }

        // No previous transformers found
        if (_transformers.Count == 0)
        {
            _transformers.Insert(0, pTransformer);
            return 0;
        }
        // First in the list of available transformers
        else if (pTransformer.Priority < _transformers[0].Priority)
        {
            _transformers.Insert(0, pTransformer);
            return 0;
        }
        // Somewhere in the list, is necessary to be sure the compare is at least between 3 transformer with different priority, this one to be inserted can not be placed only
        // in the first position or the last position of the list created
        else
        {
            // Example with priorities [1,3,5,7] and a new 4: the search starts at left=0, right=3.
            // Since 4 is not below 1 and not at least 7, middle=1. Since 4 is not below 3, left
            // becomes 2. The gap right-left is now 1, so the loop stops. The test 4<5 then inserts
            // at index 2, giving [1,3,4,5,7].
            int left = 0;
            int right = _transformers.Count - 1;
            // Lists of one or two entries skip the search loop and are settled by the three final
            // checks. For [2] and a new 5, right is 0, and 5>=2 inserts at index 1.
            if (right > 1)
            {
                do
                {
                    // In the beginning of the list, before in the left position
                    if (pTransformer.Priority < _transformers[left].Priority)
                    {
                        _transformers.Insert(left, pTransformer);
                        return left;
                    }
                    // At the end of the list, after right position
                    else if (pTransformer.Priority >= _transformers[right].Priority)
                    {
                        _transformers.Insert(right + 1, pTransformer);
                        return right + 1;
                    }
                    else
                    {
                        // Calculate the middle to narrow the search
                        int middle = (right + left) / 2;
                        // Go left
                        if (pTransformer.Priority < _transformers[middle].Priority)
                        {
                            right = middle - 1;
                        }
                        // Go right
                        else
                        {
                            left = middle + 1;
                        }
                    }
                }
                while (right - left > 1);
            }

            // Before "left" position
            if (pTransformer.Priority < _transformers[left].Priority)
            {
                _transformers.Insert(left, pTransformer);
                return left;
            }
            // After "right" position
            else if (pTransformer.Priority >= _transformers[right].Priority)
            {
                _transformers.Insert(right + 1, pTransformer);
                return right + 1;
            }
            // Put it in "right" position
            else
            {
                _transformers.Insert(right, pTransformer);
                return right;
            }
        }
    }

    /// <summary>
    /// Allocates a native block, builds the feature manager in it, and passes this object to that
    /// feature manager. _pModuleManager starts as null.
    /// </summary>
    private unsafe CExportModuleManager()
    {
        CExportFeatureManager* memory = (CExportFeatureManager*)Module1.HeapAllocate(24);
        try
        {
            // A null allocation leaves _pFeatureManager null instead of calling Construct.
            _pFeatureManager = (exporter.IFeatureManager*)(memory != null ? memory->Construct(this) : null);
        }
        catch
        {
            // If Construct throws, the block is freed with the same size it was allocated with,
            // and the exception is rethrown so no half-built manager is stored.
            Module1.delete(memory, 24);
            throw;
        }

        _pModuleManager = null;

        // Keeps the managed object reachable until the native construction that received it has
        // finished.
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Both branches reach DisposeUnmanaged, because DisposeManaged does nothing but call it.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool freeManaged)
    {
        if (freeManaged)
        {
            DisposeManaged();
        }
        else
        {
            DisposeUnmanaged();
        }
    }

    /// <summary>
    /// Suppressing finalization after the managed dispose stops the runtime from running cleanup a
    /// second time.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Sorted by ascending Priority when filled through AddTransformer, and returned as is by
    /// GetTransformers.
    /// </summary>
    private IList<IOperatorTypeDescription> _transformers;
    /// <summary>
    /// Searched by GetOperatorProperties; a null value makes that method return null.
    /// </summary>
    private IList<IOperatorProperty> _supportedTransformParameterSets;
    private IList<IOperatorEditorDescription> _supportedTransformEditorDescriptions;

    /// <summary>
    /// Native feature manager created in the constructor from a block sized for it; null if the
    /// allocation failed.
    /// </summary>
    private unsafe exporter.IFeatureManager* _pFeatureManager;
    private unsafe IUnknown* _pModuleManager;

    /// <summary>
    /// Backing field for Instance(); holds the only manager once it has been created.
    /// </summary>
    private static CExportModuleManager gInstance;
}
