/// <summary> BaseCompileClipCreator </summary>
public class BaseCompileClipCreator
{
}


/// <summary> CompileClipCreator </summary>
public class CompileClipCreator : ICompileClipCreator
{
    /// <summary>
    /// The clip the engine compiles to render the object's picture between tMI and tMO at tPosition;
    /// null when it builds none.
    /// </summary>
    public virtual unsafe CPNGObject* CreateCompileClip(CPNGObject* p0, CPNGObject* obj, vfcore.mtime* tMI, vfcore.mtime* tMO, vfcore.mtime* tPosition)
    {
        return NativeMethods.CreateCompileClip(p0, obj, tMI, tMO, tPosition);
    }
}



/// <summary> Class to create waveform compile clips.      </summary>
public class WaveformCompileClipCreator : ICompileClipCreator
{
    /// <summary>
    /// The clip the engine compiles to read the object's audio samples between tMI and tMO; null
    /// when it builds none.
    /// </summary>
    public virtual unsafe CPNGObject* CreateCompileClip(CPNGObject* p0, CPNGObject* obj, vfcore.mtime* tMI, vfcore.mtime* tMO, vfcore.mtime* tPosition)
    {
        return NativeMethods.CreateWaveformCompileClip(p0, obj, tMI, tMO, tPosition);
    }
}
