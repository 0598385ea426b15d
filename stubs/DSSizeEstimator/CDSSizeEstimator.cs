// Stands in for the DSSizeEstimator COM library, which estimates the encoded size of a disc project. No encoder here: the estimate is the size of the titles' source files, in bytes, told again each time a title is added or removed.
using System.IO;
using System.Linq;
using DSProjectData;

namespace DSSizeEstimator
{
	public class CDSSizeEstimator
	{
		private CDSProjectDataClass _project;

		public event _IDSSizeEstimatorEvents_ProjectSizeChangedEventHandler ProjectSizeChanged;

		public double DiskSize { get; private set; }

		public void Init(object projectData, double diskSize)
		{
			Deinit();
			_project = projectData as CDSProjectDataClass;
			DiskSize = diskSize;
			if (_project != null)
				_project.TitlesChanged += OnTitlesChanged;
		}

		public void SetDiskSize(double diskSize)
		{
			DiskSize = diskSize;
		}

		public void GetProjectSize(out double size)
		{
			size = _project == null ? 0 : _project.Titles.Where(t => File.Exists(t.Source)).Sum(t => (double)new FileInfo(t.Source).Length);
		}

		private void OnTitlesChanged()
		{
			double size;
			GetProjectSize(out size);
			if (ProjectSizeChanged != null)
				ProjectSizeChanged(size);
		}

		public void Deinit()
		{
			if (_project != null)
				_project.TitlesChanged -= OnTitlesChanged;
			_project = null;
		}
	}
}
