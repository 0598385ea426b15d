// Stand-in for a capture profile stored in the capture driver: id, video standard, names, format and data.
using System;

namespace CyriRel
{
	public class KernelProfile
	{
		public Guid Id;
		public int VideoStandard;
		public string ClassName;
		public string Name;
		public int CaptureFormat;
		public string Data;
	}
}
