// Stand-in for the device folder module's progress of a write onto the export device (CDeviceWriterWrp): the
// writer's updates and errors are the export's, passed on to its host, so a cancel there stops the write; the end
// is kept for the export that waits on it.
using System.Threading;
using Braveren.TaltaNia;

public class ExportDeviceProgress : IDVDExportProgress
{
	private readonly ExportJob _job;

	public ExportDeviceProgress(ExportJob job)
	{
		_job = job;
		Ended = new ManualResetEvent(false);
	}

	public ManualResetEvent Ended { get; private set; }
	public bool Succeed { get; private set; }
	public bool Cancelled { get; private set; }

	public void OnUpdate(UpdateEventArgs args)
	{
		_job.Notify("OnUpdate", args);
		Cancelled |= args.CancelTransform;
	}

	public void OnDisplayError(DisplayErrorEventArgs args)
	{
		_job.Notify("OnDisplayError", args);
	}

	public void OnExportEnded(ExportEndedEventArgs args)
	{
		Succeed = args.Succeed;
		Ended.Set();
	}
}
