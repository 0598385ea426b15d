namespace Cyrofen.MyDVDApp.Utility
{
    /// <summary>
    /// Bit flags; combine with bitwise OR. Line, file and method are filled in automatically, so
    /// callers set only user or machine.
    /// </summary>
    public enum ETraceInfo : int
    {
        eTraceInfoUseDefault  = -1,			// the trace's default information
        eTraceInfoNone        = 0x00000000,
        eTraceInfoUser        = 0x00000001,		// User id
        eTraceInfoMachine	  = 0x00000002,		// Machine name
		eTraceInfoLine		  = 0x00000004,		// line #. Auto, do not specify
		eTraceInfoFile		  = 0x00000008,		// filename. Auto, do not specify
		/// <summary>
		/// Method uses 0x20, so bit 0x10 is left unused by this enum.
		/// </summary>
		eTraceInfoMethod	  = 0x00000020,		// Method name. Auto, do not specify
		/// <summary>
		/// Combined values: 0x0C for line and file, 0x2C for method, line and file.
		/// </summary>
		eTraceInfoLineFile	  = eTraceInfoLine | eTraceInfoFile,
		eTraceInfoMethodLineFile	= eTraceInfoMethod | eTraceInfoLine | eTraceInfoFile,
    };
}
