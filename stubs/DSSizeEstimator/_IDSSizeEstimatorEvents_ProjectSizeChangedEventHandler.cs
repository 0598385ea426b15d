// Stands in for the DSSizeEstimator COM library (the disc size estimate): the ProjectSizeChanged event, with the new estimate in bytes.
namespace DSSizeEstimator
{
	public delegate void _IDSSizeEstimatorEvents_ProjectSizeChangedEventHandler(double size);
}
