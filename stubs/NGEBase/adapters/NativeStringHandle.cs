// Stand-in for the native string handle that the engine's track headers hand out: the text it holds, given back as a managed string.
using System;

public class NativeStringHandle : IDisposable
{
	private string _text;

	public NativeStringHandle(string text)
	{
		_text = text;
	}

	public static explicit operator string(NativeStringHandle handle)
	{
		return handle == null ? null : handle._text;
	}

	public void Dispose()
	{
		_text = null;
	}
}
