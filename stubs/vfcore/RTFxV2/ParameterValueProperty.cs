// Stand-in for a native typed parameter value: its type and its value as text.
using System;
using System.Runtime.InteropServices;

namespace RTFxV2
{
	public unsafe struct ParameterValueProperty
	{
		public int Type;
		private IntPtr _text;

		public static ParameterValueProperty* Create(int type)
		{
			ParameterValueProperty* self = (ParameterValueProperty*)Marshal.AllocHGlobal(sizeof(ParameterValueProperty));
			self->Type = type;
			self->_text = IntPtr.Zero;
			return self;
		}

		public static void SetText(ParameterValueProperty* self, string text)
		{
			if (self->_text != IntPtr.Zero)
				Marshal.FreeHGlobal(self->_text);
			self->_text = Marshal.StringToHGlobalUni(text);
		}

		public static string GetText(ParameterValueProperty* self)
		{
			return self->_text == IntPtr.Zero ? null : Marshal.PtrToStringUni(self->_text);
		}

		public static void Release(ParameterValueProperty* self)
		{
			if (self == null)
				return;
			if (self->_text != IntPtr.Zero)
				Marshal.FreeHGlobal(self->_text);
			Marshal.FreeHGlobal((IntPtr)self);
		}
	}
}
