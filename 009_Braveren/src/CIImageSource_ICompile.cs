/*
 * Holds a compile handle together with plain settings for an image source: a compile position, an
 * icon path and a debug name, each stored and returned as given. The supported parameter usages
 * come from one static array shared by all instances. An explicit dispose releases the compile
 * handle; a call with disposing false releases nothing.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Braveren.AppFramework;
using Braveren.TaltaNia;

internal class CIImageSource_ICompile : IImageSource, IDisposable
{
    private static ImageParameterUsageFlags[] _parameterUsages;

    private readonly CompileHandle _iCompile;

    private ICache _thumbnailCache;

    private MTime _comilePosition;

    private string _PiconPath;

    private string _debugName;

    public virtual ImageParameterUsageFlags[] SupportedParameterUsages
    {
        get
        {
            return _parameterUsages;
        }
    }

    public MTime CompilePosition
    {
        get
        {
            return _comilePosition;
        }
        set
        {
            _comilePosition = value;
        }
    }

    public string PiconPath
    {
        get
        {
            return _PiconPath;

        }
        set
        {
            _PiconPath = value;
        }
    }

    public string DebugName
    {
        get
        {
            return _debugName;

        }
        set
        {
            _debugName = value;
        }
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (!disposing)
        {
            return;
        }

        _iCompile.Dispose();
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}
