// Stands in for the RCSL COM library's certificate reader. The maker's signature can't be checked here, so no field is ever verified: every field read fails as a missing one does.
using System.IO;
using System.Runtime.InteropServices;

namespace RCSL
{
	public class CertificateClass : Certificate
	{
		public void Read(string path, string key)
		{
			if (!File.Exists(path))
				throw new COMException("Certificate not found: " + path);
		}

		public object GetField(string name)
		{
			throw new COMException("No verified value for key " + name);
		}
	}
}
