using System.Xml;
using Braveren.TaltaNia;
using SourceCategories = Braveren.TaltaNia.SourceCategories;

internal partial class CIAccessProperty
{
	/// <summary>
	/// Each category's property, inputs and descriptions come from the object's IRetrieveProperty
	/// interface; a proxy whose interface was dropped answers null.
	/// </summary>
	public IOperatorProperty GetProperty(SourceCategories type)
	{
		return _rtiRetrieveProperty == null ? null : _rtiRetrieveProperty.GetProperty(type);
	}

	public IOperatorInputs GetInputs(SourceCategories type)
	{
		return _rtiRetrieveProperty == null ? null : _rtiRetrieveProperty.GetInputs(type);
	}

	public IOperatorInitializationData GetInitializationData(SourceCategories type)
	{
		return _rtiRetrieveProperty == null ? null : _rtiRetrieveProperty.GetInitializationData(type);
	}

	public IOperatorEditorDescription GetEditorDescription(SourceCategories type)
	{
		return _rtiRetrieveProperty == null ? null : _rtiRetrieveProperty.GetEditorDescription(type);
	}

	public XmlDocument GetFullPropertyXML(SourceCategories type)
	{
		return _rtiRetrieveProperty == null ? null : _rtiRetrieveProperty.GetFullPropertyXML(type);
	}

	/// <summary>
	/// The factory registered for this proxy's interface: built when the object offers rtiRetrieveProperty.
	/// </summary>
	internal static void FactoryMethod(CFactoryArgs args)
	{
		CreateProxy<rtiRetrieveProperty>(args, master => new CIAccessProperty(master));
	}
}
