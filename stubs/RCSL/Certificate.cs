// Stands in for the RCSL COM library's Certificate coclass interface.
namespace RCSL
{
	public interface Certificate : ICertificate
	{
	}
}
