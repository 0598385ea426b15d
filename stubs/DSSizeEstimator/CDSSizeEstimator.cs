// Stands in for the DSSizeEstimator COM library, which estimates the encoded size of a disc project. No encoder here: the estimate is the size of the titles' source files, in bytes.
using System.IO;
using System.Linq;
using DSProjectData;

namespace DSSizeEstimator
{
	public class CDSSizeEstimator
	{
		private CDSProjectDataClass _project;

		public double DiskSize { get; private set; }

		public void Init(object projectData, double diskSize)
		{
			_project = projectData as CDSProjectDataClass;
			DiskSize = diskSize;
		}

		public void SetDiskSize(double diskSize)
		{
			DiskSize = diskSize;
		}

		public void GetProjectSize(out double size)
		{
			size = _project == null ? 0 : _project.Titles.Where(t => File.Exists(t.Source)).Sum(t => (double)new FileInfo(t.Source).Length);
		}

		public void Deinit()
		{
			_project = null;
		}
	}
}
