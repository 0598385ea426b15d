// Stand-in for the smart analysis engine's job status.
namespace SmartInterfaces.Job
{
	public enum Status
	{
		Pending = 0,
		Running,
		Completed,
		Canceled,
		Failed
	}
}
