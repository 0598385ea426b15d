/*
 * Drives a native engine that converts a multicam XML description into a project.
 * CreateConvertEngine allocates and constructs the engine and returns it as an IntPtr. The Set
 * methods and Conversion pass that handle and their data on to native calls, and
 * DestoryConvertEngine destructs and frees it. The class keeps no fields, so the caller holds the
 * handle and with it all state.
 */
using System;
using Braveren.TaltaNia;

class MultiCamXMLToProject : Cyrofen.TaltaNia.MultiCam.IXMLToProject
{
    public virtual string Description
    {
        get
        {
            return "Engine IMultiCamXMLToProject";
        }
    }

    public virtual unsafe IntPtr CreateConvertEngine()
    {
        // The size 240 must match the Free calls below and in DestoryConvertEngine. If allocation
        // fails, engine stays null and a zero IntPtr is returned.
        MultiCamProjectConvertEngine* memory = (MultiCamProjectConvertEngine*)NativeMethods.Allocate(240);
        MultiCamProjectConvertEngine* engine = null;
        if (memory != null)
        {
            // The flag makes the finally block free the memory only when the constructor throws;
            // on success the memory belongs to the returned engine.
            bool constructed = false;
            try
            {
                engine = NativeMethods.ConstructConvertEngine(memory);
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    NativeMethods.Free(memory, 240);
                }
            }
        }
        return new IntPtr(engine);
    }

    public virtual unsafe void DestoryConvertEngine(IntPtr engine)
    {
        // A zero handle is ignored. Any other handle must come from CreateConvertEngine and must
        // not be used after this call.
        MultiCamProjectConvertEngine* convert = (MultiCamProjectConvertEngine*)engine.ToPointer();
        if (convert != null)
        {
            NativeMethods.DestructConvertEngine(convert);
            NativeMethods.Free(convert, 240);
        }
    }

    public virtual unsafe bool Conversion(IntPtr engine, string filePath)
    {
        MultiCamProjectConvertEngine* convert = (MultiCamProjectConvertEngine*)engine.ToPointer();

        // The native path string is disposed once Convert returns, including when Convert throws.
        using (NativeFilePathString iMaterialGroupXMLPath = new NativeFilePathString(filePath))
        {
            bool res = NativeMethods.Convert(convert, iMaterialGroupXMLPath);

            return res;
        }
    }

    /// <summary>
    /// The settings, tracks, clips and media of the project to build are handed to the engine, which
    /// must come from CreateConvertEngine.
    /// </summary>
    public virtual unsafe void SetSettings(IntPtr engine, Cyrofen.TaltaNia.MultiCam.ConvertSetttings settings)
    {
        NativeMethods.SetSettings((MultiCamProjectConvertEngine*)engine.ToPointer(), settings);
    }

    public virtual unsafe void SetTrackInfo(IntPtr engine, Cyrofen.TaltaNia.MultiCam.TrackInfo trackInfo)
    {
        NativeMethods.SetTrackInfo((MultiCamProjectConvertEngine*)engine.ToPointer(), trackInfo);
    }

    public virtual unsafe void SetClipInfo(IntPtr engine, string clipType, Cyrofen.TaltaNia.MultiCam.BaseClip clipInfo)
    {
        NativeMethods.SetClipInfo((MultiCamProjectConvertEngine*)engine.ToPointer(), clipType, clipInfo);
    }

    public virtual unsafe void SetMediaInfo(IntPtr engine, Cyrofen.TaltaNia.MultiCam.MediaInfo mediaInfo)
    {
        NativeMethods.SetMediaInfo((MultiCamProjectConvertEngine*)engine.ToPointer(), mediaInfo);
    }
}
