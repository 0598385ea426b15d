// Stand-in for the native holder of a parameter's sub-property (an operator property nested in a parameter).
using System;
using System.Runtime.InteropServices;

namespace RTFxV2
{
	public unsafe struct ParameterSubPropertyProperty
	{
		public IParameterCollection* Property;

		public static ParameterSubPropertyProperty* Create()
		{
			ParameterSubPropertyProperty* self = (ParameterSubPropertyProperty*)Marshal.AllocHGlobal(sizeof(ParameterSubPropertyProperty));
			self->Property = null;
			return self;
		}

		public static void Clear(ParameterSubPropertyProperty* self)
		{
			IParameterCollection.Release(self->Property);
			self->Property = null;
		}

		public static void Delete(ParameterSubPropertyProperty* self)
		{
			Marshal.FreeHGlobal((IntPtr)self);
		}
	}
}
