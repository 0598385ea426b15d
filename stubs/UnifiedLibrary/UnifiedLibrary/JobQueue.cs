// Stand-in for the cloud library's job queue: the jobs handed to the cloud manager.
using System.Collections.Generic;
using System.Xml.Linq;

namespace UnifiedLibrary
{
    internal class JobQueue : NativeObject
    {
        private readonly CloudConnector _connector;
        private readonly List<TransferJob> _jobs = new List<TransferJob>();

        internal JobQueue(CloudConnector connector)
        {
            _connector = connector;
        }

        internal int Count
        {
            get { lock (_jobs) { return _jobs.Count; } }
        }

        internal TransferJob this[int index]
        {
            get { lock (_jobs) { return (index < _jobs.Count) ? _jobs[index] : null; } }
        }

        /// <summary>
        /// Queues the job on the cloud manager with its file list; the job joins this queue only
        /// when the cloud manager took it.
        /// </summary>
        internal bool Add(TransferJob job)
        {
            if (!job.BindingValid || job.Items.Count == 0)
            {
                return false;
            }
            XElement response = _connector.SendRequest(job.QueueRequest());
            if (response == null)
            {
                return false;
            }
            job.Status = TransferJob.ToStatus((string)response.Element("Status"), false);
            lock (_jobs)
            {
                _jobs.Add(job);
            }
            return true;
        }

        internal void Remove(TransferJob job)
        {
            lock (_jobs)
            {
                _jobs.Remove(job);
            }
        }
    }
}
