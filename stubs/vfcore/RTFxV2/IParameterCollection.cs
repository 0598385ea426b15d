// Stand-in for the RTFx engine's native parameter collection of an operator: it keeps the operator's
// property XML, <AnyName><Parameter ID= Name= Type= .../>...</AnyName>, and hands out its parameters.
using System;
using System.Runtime.InteropServices;
using System.Xml;

namespace RTFxV2
{
	public unsafe struct IParameterCollection
	{
		private IntPtr _document;

		public static IParameterCollection* Create(XmlElement xml)
		{
			if (xml == null)
				return null;
			XmlDocument document = new XmlDocument();
			document.AppendChild(document.ImportNode(xml, true));
			IParameterCollection* self = (IParameterCollection*)Marshal.AllocHGlobal(sizeof(IParameterCollection));
			self->_document = GCHandle.ToIntPtr(GCHandle.Alloc(document));
			return self;
		}

		public static void Release(IParameterCollection* self)
		{
			if (self == null)
				return;
			GCHandle.FromIntPtr(self->_document).Free();
			Marshal.FreeHGlobal((IntPtr)self);
		}

		internal static XmlDocument Document(IParameterCollection* self)
		{
			return (XmlDocument)GCHandle.FromIntPtr(self->_document).Target;
		}

		/// <summary>
		/// The property XML as a native string; free it with DestroyString.
		/// </summary>
		public static ushort* GetString(IParameterCollection* self)
		{
			return (ushort*)Marshal.StringToHGlobalUni(Document(self).DocumentElement.OuterXml);
		}

		public static void DestroyString(void* text)
		{
			Marshal.FreeHGlobal((IntPtr)text);
		}

		public static int Count(IParameterCollection* self)
		{
			return Document(self).DocumentElement.GetElementsByTagName("Parameter").Count;
		}

		public static IParameter* GetParameter(IParameterCollection* self, int index)
		{
			return IParameter.Create((XmlElement)Document(self).DocumentElement.GetElementsByTagName("Parameter")[index]);
		}
	}
}
