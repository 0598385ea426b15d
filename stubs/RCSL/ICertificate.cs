// Stands in for the RCSL COM library's ICertificate: the signed feature certificate (MyDVD.rxc) of the product.
namespace RCSL
{
	public interface ICertificate
	{
		void Read(string path, string key);

		object GetField(string name);
	}
}
