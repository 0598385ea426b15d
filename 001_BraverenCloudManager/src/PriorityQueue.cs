using System.Linq;
using System.Collections.Generic;

namespace Braveren.CloudManager
{
	/// <summary>
	/// A priority-based queue that stores FileTransferJob instances.  The
	/// priority is an uint value that indicates the priority, where 0 is the
	/// highest priority and a larger values have a lower priority.
	/// </summary>
	internal class PriorityQueue
	{
		/// <summary>
		/// Construct a new priority queue.
		/// </summary>
		public PriorityQueue()
		{
			// The SortedDictionary keeps keys in ascending order, so walking Values visits
			// priority 0 first. Each list keeps insertion order, giving FIFO within a priority.
			_queueDict = new SortedDictionary<uint, List<FileTransferJob>>();
			_size = 0;
		}

		/// <summary>
		/// Indicates whether the queue is empty.
		/// </summary>
		public bool IsEmpty { get { return _size == 0; } }

		/// <summary>
		/// The number of elements in the queue.
		/// </summary>
		public uint Count { get { return _size; } }

		/// <summary>
		/// Returns the job with the highest priority.
		/// </summary>
		/// <returns>The job with the highest priority, otherwise NoJob.</returns>
		public FileTransferJob Peek()
		{
			// _queueDict is also the lock object for every member, so it must never be replaced
			// after construction.
			lock(_queueDict)
			{
				if(!IsEmpty)
				{
					// Lists emptied by Dequeue or Remove stay in the dictionary, so empty lists
					// must be skipped.
					foreach(List<FileTransferJob> list in _queueDict.Values)
					{
						if(list.Count > 0)
						{
							return list[0];
						}
					}
				}
			}
			// An empty queue yields NoJob rather than null or an exception.
			return FileTransferJob.NoJob;
		}

		/// <summary>
		/// Removes and returns the job with the highest priority.
		/// </summary>
		/// <returns>The job with the highest priority, otherwise NoJob.</returns>
		public FileTransferJob Dequeue()
		{
			lock(_queueDict)
			{
				if(!IsEmpty)
				{
					foreach(List<FileTransferJob> list in _queueDict.Values)
					{
						if(list.Count > 0)
						{
							FileTransferJob job = list[0];
							list.RemoveAt(0);
							_size--;
							return job;
						}
					}
				}
			}
			return FileTransferJob.NoJob;
		}

		/// <summary>
		/// Adds an element to the priority queue.
		/// </summary>
		/// <param name="job">The FileTransferJob instance to queue.</param>
		/// <param name="priority">The instance priority, 0 = highest priority.</param>
		public void Enqueue(FileTransferJob job, uint priority)
		{
			lock(_queueDict)
			{
				List<FileTransferJob> queue;
				if(_queueDict.ContainsKey(priority))
				{
					queue = _queueDict[priority];
				}
				else
				{
					queue = new List<FileTransferJob>();
					// Duplicates are allowed: the same job can be queued twice and will be
					// dequeued twice.
					_queueDict.Add(priority, queue);
				}
				queue.Add(job);
				_size++;
			}
		}

		/// <summary>
		/// Removes the specified instance from the queue.
		/// </summary>
		/// <param name="job">The instance to remove.</param>
		/// <returns>Returns true if successfully removed, otherwise false if not found.</returns>
		public bool Remove(FileTransferJob job)
		{
			lock(_queueDict)
			{
				// The lookup uses job.Priority, not the priority given to Enqueue. A job queued
				// under a different value is not found and stays counted in _size.
				if(_queueDict.ContainsKey(job.Priority))
				{
					bool removed = _queueDict[job.Priority].Remove(job);
					if(removed)
					{
						_size--;
					}
					return removed;
				}
			}
			return false;
		}

		/// <summary>
		/// Clears/removes all elements from the queue.
		/// </summary>
		public void ClearAll()
		{
			lock(_queueDict)
			{
				_size = 0;
				_queueDict.Clear();
			}
		}

		/// <summary>
		/// _size must always equal the total across all lists, because IsEmpty and Count read it
		/// without taking the lock.
		/// </summary>
		private uint _size;
		private SortedDictionary<uint, List<FileTransferJob>> _queueDict;
	}
}
