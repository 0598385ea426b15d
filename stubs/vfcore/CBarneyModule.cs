// Stand-in for the native engine's module helpers (CBarneyModule): trace flags, checksums, object validity and project-file checks.
public static class CBarneyModule
{
	/// <summary>No trace flag is set in this build.</summary>
	public static bool IsTraceFlagSet(uint module, uint flag)
	{
		return false;
	}

	public static uint CalcCRCMDL(uint crc, uint value)
	{
		return DebugUtilFx.Core.CRC32.CalcCRC32((int)value, crc);
	}

	public static unsafe bool IsValidObject(vfcore.CPObjectMemory* obj)
	{
		return NativeModule.IsValidObject(obj);
	}

	/// <summary>The stand-in engine reads no project files, so none holds an edited object.</summary>
	public static bool Cpp_IsDocumentEdited(string filePath)
	{
		return false;
	}

	/// <summary>
	/// Links a property's parameter to a mask shape's parameter. The stand-in engine keeps no links
	/// between operator parameters, so the property comes back as it is.
	/// </summary>
	public static T AsynParameter<T>(T propertyOp, int propertyParamId, T shapeProp, int shapeParamId) where T : class
	{
		return propertyOp;
	}

	/// <summary>The stand-in engine makes no native properties from an image operator's XML.</summary>
	public static unsafe bool CreateCPXMLProperty(string imgXML, bool keepFullUIDescription, vfcore.CPXMLProperty* cpProp)
	{
		return false;
	}

	/// <summary>No project file is read, so none needs its rotation direction converted.</summary>
	public static bool __NeedConvertRotateDirection(string fileName)
	{
		return false;
	}
}
