using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Braveren.TaltaNia;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Base for interface wrappers that carry a source category, connection id, interface GUID and
    /// connection path. Disposing with true releases the viewer handle.
    /// </summary>
    public class CPIComBase : IDisposable
    {
        /// <summary> m_iViewer </summary>
        protected readonly ViewerHandle m_iViewer;   // Smart pointer

        /// <summary> m_eSourceCategory </summary>
        protected eSourceCategory m_eSourceCategory;

        /// <summary> m_ConnectionID </summary>
        protected int m_ConnectionID;

        /// <summary> m_InterfaceGuid </summary>
        protected Guid m_InterfaceGuid;

        protected unsafe void* m_pIF;

        protected long m_InterfaceID = 0;

        protected ID m_ConnectionPath;

        virtual public eSourceCategory SourceCategory
        {
            get { return m_eSourceCategory; }
            set { m_eSourceCategory = value; }
        }

        virtual public int ConnectionID
        {
            get { return m_ConnectionID; }
            set { m_ConnectionID = value; }
        }

        virtual public Guid InterfaceGuid
        {
            get { return m_InterfaceGuid; }
            set { m_InterfaceGuid = value; }
        }

        virtual public ID ConnectionPath
        {
            get { return m_ConnectionPath; }
            set { m_ConnectionPath = value; }
        }

        virtual public event EventHandler<SeekRequestedEventArgs> SeekRequested;

        protected virtual void raise_SeekRequested(object sender, SeekRequestedEventArgs e)
        {
            // The handler is copied to a local first, so a subscriber removed after the null check
            // cannot cause a null invoke.
            EventHandler<SeekRequestedEventArgs> handler = SeekRequested;
            if ((handler != null))
            {
                handler(sender, e);
            }
        }


        /// <summary> IsSeekComplete  </summary>
        virtual public bool IsSeekComplete() { return OnIsSeekComplete(); }


        /// <summary> PostSeek </summary>
        virtual public bool PostSeek() { return OnPostSeek(); }

        /// <summary> OnSeekRequested </summary>
        protected virtual void OnSeekRequested(SeekRequestedEventArgs e)
        {
            // Raises SeekRequested with this object as the sender.
            this.raise_SeekRequested(this, e);
        }

        /// <summary> OnPostRecompile </summary>
        protected virtual bool OnPostRecompile()
        {
            // These hooks all succeed by default. Subclasses override only the steps they need.
            return true;
        }

        /// <summary> OnIsSeekComplete </summary>
        protected virtual bool OnIsSeekComplete()
        {
            return true;
        }

        /// <summary> OnPostSeek </summary>
        protected virtual bool OnPostSeek()
        {
            return true;
        }

        /// <summary> OnDisconnecting </summary>
        protected virtual bool OnDisconnecting()
        {
            return true;
        }

        /// <summary> OnDisconnected </summary>
        protected virtual void OnDisconnected() { }


        /// <summary> Dispose </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // The viewer handle is released only on the explicit dispose path, never from a
                // finalizer.
                m_iViewer.Dispose();
            }
        }

        /// <summary> Dispose </summary>
        public void Dispose()
        {
            this.Dispose(true);

            // Finalization is suppressed only after Dispose(true) has run, so a throwing dispose
            // still leaves the finalizer in place.
            GC.SuppressFinalize(this);
        }
    }

}

/// <summary> CIRTInterfaceBase </summary>
internal abstract partial class CIRTInterfaceBase : CPIComBase, IRTInterface, IDisposable
{
    // Map from template arg `I` interface (InterfaceType) to template arg `C` implementing class (ImplType)
    /// <summary> _Registry </summary>
    private static readonly Dictionary<Type, Type> _Registry = new Dictionary<Type, Type>();


    /// <summary> _Instances </summary>
    private static readonly List<WeakReference> _Instances = new List<WeakReference>();

    //Interlocked incrementer providing unique connection ids
    /// <summary> _nextConnectionId </summary>
    private static long _nextConnectionId;

    abstract protected Guid UnmanagedInterfaceGuid { get; }


    // only for internal use, disposing managed instances should happen automatically
    public static void DisposeInstance(CIRTInterfaceBase instance)
    {
        UnregisterInstance(instance);
    }

    /// <summary> RegisterClassW <para>the class that implements interface I, for all instances</para></summary>
    public static void RegisterClassW<I>(Type implType) where I : IRTInterface
    {
        lock (_Registry)
        {
            _Registry[typeof(I)] = implType;
        }
    }

    /// <summary> UnregisterClassW </summary>
    public static void UnregisterClassW<I>() where I : IRTInterface
    {
        lock (_Registry)
        {
            _Registry.Remove(typeof(I));
        }
    }

    /// <summary> CreateInstance <para>a new instance of the class registered for the interface; null when none is</para></summary>
    public static CIRTInterfaceBase CreateInstance(Type interfaceType)
    {
        Type implType;
        lock (_Registry)
        {
            if (!_Registry.TryGetValue(interfaceType, out implType))
                return null;
        }
        return (CIRTInterfaceBase)Activator.CreateInstance(implType, true);
    }

    /// <summary> UnregisterInstance <para>drops the instance, and any that were collected, from the instances kept</para></summary>
    private static void UnregisterInstance(CIRTInterfaceBase instance)
    {
        lock (_Instances)
        {
            _Instances.RemoveAll(reference => !reference.IsAlive || reference.Target == instance);
        }
    }

    protected CIRTInterfaceBase()
    {
        // If anything in the try block throws, completed stays false and the base is disposed
        // before the exception leaves the constructor.
        var completed = false; try
        {
            // increment member counter
            ConnectionID = (int)Interlocked.Increment(ref _nextConnectionId);
            completed = true;
        }
        finally
        {
            if (!completed)
            {
                base.Dispose(true);
            }
        }
    }

}


/// <summary> CIRTEffectEditor </summary>
internal partial class CIRTEffectEditor : CIRTInterfaceBase, IRTEffectEditor
{
    /// <summary> CallBackMapping </summary>
    public static Dictionary<long, CIRTEffectEditor> CallBackMapping;

    // CallBack registration handling
    /// <summary> _pCallbacks </summary>
    private long _pCallbacks = 0;

    /// <summary> Register <para>registration for all instances of this type</para></summary>
    public static void Register()
    {
        // Maps IRTEffectEditor to this class for all instances.
        CIRTInterfaceBase.RegisterClassW<IRTEffectEditor>(typeof(CIRTEffectEditor));
    }

    /// <summary> Unregister <para>unregistration for all instances of this type</para></summary>
    public static void Unregister()
    {
        CIRTInterfaceBase.UnregisterClassW<IRTEffectEditor>();
    }


    /// <summary> Constructor </summary>
    public CIRTEffectEditor()
    {
        var completed = false; try
        {
            InterfaceGuid = UnmanagedInterfaceGuid;
            SourceCategory = eSourceCategory.SourceCategoryEffectEditor;

            // The map is created by the first editor constructed and then shared by every later
            // instance.
            if (CIRTEffectEditor.CallBackMapping == null)
            {
                CIRTEffectEditor.CallBackMapping = new Dictionary<long, CIRTEffectEditor>();
            }
            completed = true;
        }
        finally
        {
            if (!completed)
            {
                base.Dispose(true);
            }
        }
    }

    /// <summary> EffectEditorChanged </summary>
    virtual public event EffectEditorChangedHandler EffectEditorChanged;

    /// <summary> raise_EffectEditorChanged </summary>
    protected virtual void raise_EffectEditorChanged(object sender, EffectEditorChangedEventArgs e)
    {
        // A local copy guards against a handler being removed between the check and the call.
        EffectEditorChangedHandler handler = EffectEditorChanged;
        if ((handler != null))
        {
            handler(sender, e);
        }
    }

    /// <summary> UnmanagedInterfaceGuid <para>the effect editor interface's id</para></summary>
    protected override Guid UnmanagedInterfaceGuid
    {
        get { return typeof(IRTEffectEditor).GUID; }
    }

    /// <summary> GetRect <para>the editor window's place</para></summary>
    public virtual System.Windows.Rect GetRect()
    {
        unsafe { return Module1.EffectEditorGetRect(m_pIF); }
    }

    /// <summary> Open <para>opens the effect's own editor in the parent window</para></summary>
    public virtual bool Open(IntPtr hwndParent)
    {
        unsafe { return Module1.EffectEditorOpen(m_pIF, hwndParent); }
    }

    /// <summary> Close </summary>
    public virtual bool Close()
    {
        unsafe { return Module1.EffectEditorClose(m_pIF); }
    }

    /// <summary> EditHost_UpdateBegin <para>the host starts changing values, for the reason given</para></summary>
    public virtual bool EditHost_UpdateBegin(EffectEditorUpdateReason eReason)
    {
        unsafe { return Module1.EffectEditorUpdateBegin(m_pIF, eReason); }
    }

    /// <summary> EditHost_SetValue </summary>
    public virtual bool EditHost_SetValue(int lParamId, double dfValue)
    {
        unsafe { return Module1.EffectEditorSetValue(m_pIF, lParamId, dfValue); }
    }

    /// <summary> EditHost_UpdateEnd </summary>
    public virtual bool EditHost_UpdateEnd()
    {
        unsafe { return Module1.EffectEditorUpdateEnd(m_pIF); }
    }

    /// <summary> RaiseChanged </summary>
    public void RaiseChanged(EffectEditorChangedEventArgs e)
    {
        raise_EffectEditorChanged(this, e);
    }
}
