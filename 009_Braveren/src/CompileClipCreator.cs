/// <summary> BaseCompileClipCreator </summary>
public class BaseCompileClipCreator
{
}


/// <summary> CompileClipCreator </summary>
public class CompileClipCreator : ICompileClipCreator
{
}



/// <summary> Class to create waveform compile clips.      </summary>
public class WaveformCompileClipCreator : ICompileClipCreator
{
}
