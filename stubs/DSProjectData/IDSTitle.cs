// Stands in for the DSProjectData COM library (the disc-authoring project model): a title (one video played from the disc).
namespace DSProjectData
{
	public interface IDSTitle
	{
		int ID { get; }
		uint Tag { get; set; }
		string Source { get; set; }
		string Label { get; set; }
		string GetSourceFromProd();
		object GetProduction();
	}
}
