// Stands in for the DSProjectData COM library (the disc-authoring project model): a title, its source video and its production.
using SbdDataLib;

namespace DSProjectData
{
	public class DSTitle : IDSTitle
	{
		public DSTitle(int id, string source)
		{
			ID = id;
			Source = source;
			Production = new SbdProduction();
		}

		public int ID { get; private set; }
		public uint Tag { get; set; }
		public string Source { get; set; }
		public string Label { get; set; }

		/// <summary>The title's production: its chapter marks.</summary>
		public SbdProduction Production { get; private set; }

		public string GetSourceFromProd()
		{
			return Source;
		}

		public object GetProduction()
		{
			return Production;
		}
	}
}
