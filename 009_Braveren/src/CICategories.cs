using Braveren.TaltaNia;
using SourceCategories = Braveren.TaltaNia.SourceCategories;

internal partial class CICategories
{
	/// <summary>
	/// The categories the object's IGetCategories interface reports; none once the interface was
	/// dropped.
	/// </summary>
	public SourceCategories Categories
	{
		get { return _rtiGetCategories == null ? SourceCategories.None : _rtiGetCategories.GetCategories(); }
	}

	/// <summary>
	/// The factory registered for this proxy's interface: built when the object offers rtiGetCategories.
	/// </summary>
	internal static void FactoryMethod(CFactoryArgs args)
	{
		CreateProxy<rtiGetCategories>(args, master => new CICategories(master));
	}
}
