using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;

internal partial class NullTransformerEnumerator : BaseTransformerEnumerator
{
    // Alias for itself, in C++ the instance is the only NullTransformerEnumerator in existence
    private static NullTransformerEnumerator _instance;

    /// <summary>
    /// Lazily creates the one shared instance; the lock on the type object makes concurrent first
    /// calls see a single instance.
    /// </summary>
    public static NullTransformerEnumerator Instance()
    {
        lock (typeof(NullTransformerEnumerator))
        {
            if (_instance == null)
            {
                _instance = new NullTransformerEnumerator();
            }

            return _instance;
        }
    }

    // Return an empty list as this is not a transformer
    public override IList<IOperatorTypeDescription> CompatibleTransformers
    {
        // A new empty list is built on each read, so callers may change it without affecting later
        // reads.
        get { return new List<IOperatorTypeDescription>(); }
    }

    // Return an empty list as this is not a transformer
    public override IList<IOperatorEditorDescription> CompatibleEditorDescriptions
    {
        get { return new List<IOperatorEditorDescription>(); }
    }

    // Client does not need this information
    public override OperatorId CurrentTransformer
    {
        get
        {
            // The id is all-empty guids; the setter ignores assignments, so reads always return
            // this value.
            Guid empty = Guid.Empty;
            return new OperatorId(empty, empty, Guid.Empty);
        }
        set { }
    }

    // Return null as this is not a transformer
    public override IOperatorEditorDescription CurrentTransformerEditorDescription { get { return null; } }

    // Return null as this is not a transformer
    public override IOperatorTypeDescription CurrentTransformerTypeDescription { get { return null; } }

    // No transformer | no properties
    public override IOperatorProperty CurrentTransformerParameterSet { get { return null; } set { } }

    // Do nothing
    public override bool Init(ITransformerEnumeratorHost host)
    {
        return true;
    }

    // Do nothing as this operators are used to obtain potential transformers
    // With this, making the client to use the ICorePixieMediaBuilderTransformer
    public override bool CanDo(ref PluginMediaInfo pluginInfo)
    {
        // Always false, so this enumerator never claims any media.
        return false;
    }

    // Do nothing as this operators are used to obtain potential transformers
    // and to notify if there is a change in media source properties
    // With this, making the client to use the ICorePixieMediaBuilderTransformer
    public override bool Do(bool isSourcesChanged)
    {
        return false;
    }

    /// <summary>
    /// Managed cleanup runs in a try so the base class is disposed even if it throws.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose(bool freeManaged)
    {
        if (freeManaged)
        {
            try
            {
                DisposeManaged();
            }
            finally
            {
                base.Dispose(true);
            }
        }
        else
        {
            // The finalizer path skips managed cleanup and only lets the base release its state.
            base.Dispose(false);
        }
    }

    private void DisposeManaged()
    {
    }
}
