using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.Api.Import.DeviceManagement;
using Braveren.RenroTia.EditorComponents.Import.TaskManagement;

namespace Braveren.RenroTia.EditorComponents.Import.ImportManagement
{
	/// <summary>
	/// Runs queued ImportTask objects one after another on a single background STA thread. _lockObj
	/// guards the task queue for the whole run, and _lockCurrentTask guards only _currentTask, so
	/// Stop can take the current task without waiting for the run to finish.
	/// </summary>
	public class ImportManager : ITaskManager, Braveren.AppFramework.IPublicInterface
	{
		public delegate void NotifyImportFinishHandler(ItemActions action, bool isImportCompleted);

		object _lockObj = new object();
        object _lockCurrentTask = new object();
		Queue<ImportTask> _queue;
		IMediaImportAccess _mediaImportAccess;
		Thread _thread;
		ImportTask _currentTask;
		bool _canceled;

		// List of unimported files
		List<string> _unImportedFiles;

		public event EventHandler StateChanged;
		public event CancelEventHandler CancelImportRequested;
		public event Braveren.AppFramework.NotifyBraverenCollectionChangedEventHandler GotUnimportedFiles;
		public event NotifyImportFinishHandler NotifyImportFinish;

		public ImportManager()
		{
			this._mediaImportAccess = Braveren.AppFramework.PublicInterface.Get<IMediaImportAccess>();
			this._mediaImportAccess.Cancel += OnMediaImportAccessCancel;
			this._unImportedFiles = new List<string>();
			this._queue = new Queue<ImportTask>();
			this._canceled = false;
		}

		/// <summary>
		/// Handles a cancel request from the import access service. Whichever way listeners answer,
		/// the current task ends up paused. When a listener confirms the cancel, the manager stops;
		/// otherwise a caller must later call Start or Stop to resume or end the work.
		/// </summary>
		void OnMediaImportAccessCancel(object sender, Braveren.RenroTia.Api.MediaImportCancelEventArgs e)
		{
			// If no thread is alive there is no task to pause or stop.
			if (this.IsRunning == false) return; // nothing to do

			CancelEventArgs cancelEventArgs = new CancelEventArgs(false);
			bool paused = false;
			if (this.CancelImportRequested != null)
			{
				// Because we are sending a cancel event such that other components can sense
				// the cancel request and give specific UI (like an Alert), we need to pause
				// the import task at this point. If it is not done here, there may be a timing
				// issue between the clean up (removing the file that is already captured)
				// and PERF resulting in a file not found exception.
				if (this._currentTask != null)
				{
					// PauseRun toggles the pause state, so this call and the one in the else
					// branch are never both reached for the same request.
					this._currentTask.PauseRun();
					paused = true;
				}
				this.CancelImportRequested(this, cancelEventArgs);
			}

			if (cancelEventArgs.Cancel == true)
			{
				// the cancel request was confirmed, so we need to stop the import manager
				this.Stop();
			}
			else
			{
				// All the components of the app that want to handle the cancel event, 
				// will handle this event, and if they approved the cancel request, 
				// the would already cancelled their task. The issue is the clean up (removing the file 
				// that is already captured) performed by the MediaImportTask class, is done shortly after 
				// an exception is thrown. By this time, capturing is already canceled, but PERF continues to write that file resulting in a file not found exception.
				// In this scenario (i.e. the app wants to cancel the job), what we need to do, is to politely stop the process of MediaImportTask class. This is done
				// by pausing it. This way all the components of the app that want to handle the cancel event, will know whether or not a process is interrupted, and perform
				// their task accordingly. (So that we do not face any unhandled exceptions) And in the end, we need to either resume or stop the import task(s) by
				// calling ImportManager.Start() or ImportManager.Stop() respectively.
				if (paused == false && this._currentTask != null)
				{
					this._currentTask.PauseRun();
				}
			}
		}

		/// <summary>
		/// Thread body. It holds _lockObj for the whole run, so EnqueueTask and Start block until
		/// every queued task has finished or the run is canceled.
		/// </summary>
		private void InternalStart()
		{
			lock (_lockObj)
			{
				_unImportedFiles.Clear();
				// This stays Import when the queue is empty at start, so NotifyImportFinish
				// reports Import in that case.
				ItemActions itemAction = ItemActions.Import; 

                while (IsEmpty == false &&
                       IsCanceled == false)
				{
					ImportTask task = this._queue.Dequeue();

                    //Get the thread safe lock before setting current task
					lock (_lockCurrentTask)
					{
				        this._currentTask = task;
				    }
                    
				    // Read before PerformImport, because the task's queue is empty afterwards and
				    // GetImportActions would then fall back to Import.
				    itemAction = task.GetImportActions();
					List<string> unImportedFiles = task.PerformImport();

					ImportFinishWindow.BrowsePath = task.ImportPath;
					lock (_lockCurrentTask)
					{
						_unImportedFiles.AddRange(unImportedFiles);
					}
				}

				// The run counts as completed only when every queued task was dequeued and none was
				// canceled. A canceled run is reported as not completed, and NotifyImportFinish is
				// not raised.
				bool importCompleted = IsEmpty && IsCanceled == false;
				if (IsEmpty == false)
				{ 
					// The canceler took away the ability to unqueue tasks
					this._queue.Clear();
				}

				if (GotUnimportedFiles != null)
				{
					//Pass the list of unimported files to Import Application to notify the user
					GotUnimportedFiles(this, new Braveren.AppFramework.NotifyBraverenCollectionChangedEventArgs(Braveren.AppFramework.NotifyBraverenCollectionChangedAction.Add, this._unImportedFiles));
					// Listeners receive the list object itself, so clearing it here also empties
					// what they were given unless they copied it during the call.
					_unImportedFiles.Clear();
				}

				if (importCompleted)
				{
					if (NotifyImportFinish != null)
					{
						NotifyImportFinish(itemAction, importCompleted);
					}
				}

				if (StateChanged != null)
				{
					StateChanged(this, EventArgs.Empty);
				}
			}
		}      

		public void EnqueueTask(ImportTask task)
		{
			lock (_lockObj)
			{
				this._queue.Enqueue(task);
			}
		}

		/// <summary>
		/// Resets the cancel flag even when a thread is already running. The lock means this waits
		/// for any run in progress, because InternalStart holds _lockObj.
		/// </summary>
		public void Start()
		{
			lock (_lockObj)
			{
				this._canceled = false;
				if (IsRunning == false)
				{
					// A new thread is created only when the old one is dead, so there is never
					// more than one worker at a time.
					this._thread = new Thread(new ThreadStart(InternalStart));
					this._thread.SetApartmentState(ApartmentState.STA);
					this._thread.IsBackground = true;
					this._thread.Start();

					if (StateChanged != null)
					{
						StateChanged(this, EventArgs.Empty);
					}
				}
			}
		}

		/// <summary>
		/// Not locked on _lockObj, so it can run while InternalStart holds that lock. Setting
		/// _canceled stops the loop after the current task returns.
		/// </summary>
		public void Stop()
		{
			if (IsRunning)
			{
				//Signal the infinite loop to exit after the current iteration
				this._canceled = true;

				ImportTask currentTask = null;

				//Get the thread safe lock before setting current task
				lock (_lockCurrentTask)
				{
					//Copy the class level variable locally to avoid deadlock 
					//when calling the cancel method of import task.
					//Note:Perf will be notifying the progress from another thread and deadlock
					//will result since the call is not thread safe!
					if (this._currentTask != null)
					{
						currentTask = this._currentTask;
						// Clearing the field means a second Stop does not cancel the same task
						// twice.
						this._currentTask = null;
					}
				}

				if (currentTask != null)
				{
					//Cancel the Current Task
					currentTask.Cancel();

					if (StateChanged != null)
					{
						StateChanged(this, EventArgs.Empty);
					}
				}

				//Notfify the application if there are any unimported files
				if (GotUnimportedFiles != null)
				{
					// This list belongs to the manager and is filled by the worker thread. It may
					// hold nothing yet if the current task is still running.
					List<string> unImportedFiles;
					lock (_lockCurrentTask)
					{
						unImportedFiles = new List<string>(this._unImportedFiles);
						_unImportedFiles.Clear();
					}
					GotUnimportedFiles(this, new Braveren.AppFramework.NotifyBraverenCollectionChangedEventArgs(Braveren.AppFramework.NotifyBraverenCollectionChangedAction.Add, unImportedFiles));
				}			
			}
		}

		/// <summary>
		/// False before the first Start and after the worker thread has exited.
		/// </summary>
		public bool IsRunning
		{
			get 
			{ 
				return this._thread != null && this._thread.IsAlive; 
			}
		}

		public bool IsCanceled
		{
			get 
			{ 
				return this._canceled; 
			}
		}

		public bool IsEmpty
		{
			get 
			{ 
				return this._queue.Count == 0; 
			}
		}
    
		#region ITaskManager Members

		public string Description
		{
			get { return "Import Task Manager"; }
		}

		#endregion
	}
}
