/*
 * Runs a queue of export tasks one after another through the transformer service, driven by a
 * background thread started in the constructor. Start points _curTaskId at the first task.
 * WorkThread then hands each task to ExcuteTask on the WPF dispatcher, which loads the task data
 * into the service and, if the transform begins, sets _waitForTransformer so the thread idles. The
 * service's finished event marks the task, closes its document, advances _curTaskId and clears the
 * flag. The cycle repeats until GetNextTaskGuid yields the end marker. Stop and Store request
 * cancellation through _tryStopExport, which the Update callback turns into CancelTransform.
 */
using System;
using System.Collections.Generic;

using Braveren.TaltaNia;

using System.IO;
using System.Xml;

using Braveren.AppFramework;
using System.Windows;
using System.Threading;
using System.Runtime.InteropServices;

public partial class ExportTaskManager : IExportTaskManager
{
	public ExportTaskManager()
	{
		_tryStopExport = false;//判断是否终止导出
		_taskList = new List<IExportTask>();
		_taskPathAndBinInfoList = new List<TaskPathAndBinInfo>();
        _eventHandlerLock = new object();
        _isProccessing = false;
        _stop = false;
        _waitForTransformer = false;

        // A fresh random Guid serves as the end-of-queue marker that GetNextTaskGuid returns after
        // the last task, kept apart from Guid.Empty, which means no current task.
        System.Guid id = System.Guid.NewGuid();
        _outRangeGuid = id;

        // The thread starts before the service and its handlers are attached, but it acts only
        // once Start sets _isProccessing.
        _workThread = new System.Threading.Thread(this.WorkThread);
        _workThread.Start();

        // The service is fetched once and kept for Load, Do and the three event subscriptions
        // below.
        _transformerService = PublicInterface.Get<ITransformerService>();

        //添加事件接口用于捕捉导出状态
        _transformerService.TransformationStarted += this.OnTransformerServiceTransformationStarted;
        _transformerService.TransformationFinished += this.OnTransformerServiceTransformationFinished;
        _transformerService.Update += this.OnTransformerServiceUpdate;
    }

    #region IExportTaskManager

    public virtual string Description //生成导出管理器描述
    {
		get
		{
			return "Export Task Manager";
		}
	}

	/// <summary>
	/// Returns the live list rather than a copy, so items added to it directly raise no TaskChanged
	/// event.
	/// </summary>
	public virtual List<IExportTask> TaskList
    {
        get { return _taskList; }
    }
    /// <summary>
    /// Gains one entry per path produced by QueryCurTaskFilePath during a run; Start, Stop and a
    /// completed stop request clear it.
    /// </summary>
    public virtual List<TaskPathAndBinInfo> TaskPathAndBinInfoList
    {
        get { return _taskPathAndBinInfoList; }
    }

    public virtual bool IsProccessing
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return _isProccessing; }
    }

    public void Load()
    {
    }

    //管理器关闭时执行,用于关闭工作线程
    public void Store()
    {
        // Each task's document file is deleted before the task is removed, always taking index 0
        // until the list is empty.
        if (_taskList.Count > 0)
        {
            do
            {
                RemoveTaskDocument(_taskList[0]);
                _taskList.RemoveAt(0);
            }
            while (_taskList.Count > 0);
        }
        // While a transform is in flight, cancellation is requested again every 100 ms until the
        // finished handler clears _waitForTransformer.
        if (_waitForTransformer)
        {
            do
            {
                _tryStopExport = true;
                Thread.Sleep(100);
            }
            while (_waitForTransformer);
        }
        // Ends WorkThread's loop at its next check.
        _stop = true;
    }

    //导出管理器开始导出任务
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool Start()
    {
		// A second start while running, or a start with an empty queue, returns false and raises
		// no event.
		if (_isProccessing == true)
			return false;
		else if (_taskList.Count == 0)
			return false;

        _taskPathAndBinInfoList.Clear();

        _isProccessing = true;
		// Guid.Empty makes GetNextTaskGuid return the first task's ID, which WorkThread picks up
		// on its next pass.
		this._curTaskId = this.GetNextTaskGuid(Guid.Empty);

		ExportTaskManagerPropertyChangedEventArgs eventArgs = new ExportTaskManagerPropertyChangedEventArgs();
		string propertyName = "IsProccessing";
		eventArgs.PropertyName = propertyName;
		this.raise_PropertyChanged(this,eventArgs);

		return true;
	}

    //导出管理器停止已开始的导出任务
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool Stop()
    {
		// While a transform is in flight, only a request is recorded: the Update callback cancels
		// the transform, and the finished handler marks the task Stopped and ends the run.
		// Otherwise the run ends here at once.
		if (_waitForTransformer == true)
		{
			_tryStopExport = true;
		}
		else
		{
			_isProccessing = false;
			_curTaskId = Guid.Empty;
		    _taskPathAndBinInfoList.Clear();
			
		    ExportTaskManagerPropertyChangedEventArgs eventArgs = new ExportTaskManagerPropertyChangedEventArgs();
		    string propertyName = "IsProccessing";
		    eventArgs.PropertyName = propertyName;
		    this.raise_PropertyChanged(this,eventArgs);	
		}
		
		return true;
	}

	//用于添加任务
	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool AddTask(IExportTask task)
	{
		// There is no duplicate check, so a task added twice, or one whose ID is already present,
		// is appended again.
		_taskList.Add(task);
		ExportTaskChangedEventArgs eventArgs = new ExportTaskChangedEventArgs();
		eventArgs.ChangedTask = task;
		eventArgs.ChangedType = ExportTaskChangedEventArgs.ChangeType.Added;
		this.raise_TaskChanged(this,eventArgs);

		return true;
	}

	//用于替换任务
	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool ReplaceTask(IExportTask task, Guid id)
	{
		int count = _taskList.Count;
		if (count == 0)
			return false;
		bool replaced = false;

		for (int i = 0;i < count; i++)
		{
			string taskId = _taskList[i].ID.ToString();
			if (taskId == id.ToString())
			{
				ExportTaskChangedEventArgs eventArgs = new ExportTaskChangedEventArgs();
				replaced = true;

				// With the same ID, the object is swapped in place and reported as Reset. With a
				// different ID, the old task is reported Removed and its document file deleted,
				// and the new one is inserted at the same index and reported Added, so the list
				// position is kept.
				if (id == task.ID)
				{
					_taskList.RemoveAt(i);
					_taskList.Insert(i,task);

					eventArgs.ChangedTask = task;
					eventArgs.ChangedType = ExportTaskChangedEventArgs.ChangeType.Reset;
					this.raise_TaskChanged(this,eventArgs);
				}
				else
				{
					eventArgs.ChangedTask = _taskList[i];
					eventArgs.ChangedType = ExportTaskChangedEventArgs.ChangeType.Removed;
					this.raise_TaskChanged(this,eventArgs);

					this.RemoveTaskDocument(_taskList[i]);
					_taskList.RemoveAt(i);

					_taskList.Insert(i,task);
							
					eventArgs.ChangedTask = task;
					eventArgs.ChangedType = ExportTaskChangedEventArgs.ChangeType.Added;
					this.raise_TaskChanged(this,eventArgs);
				}
			}
		}
		// True if any entry had the given ID; false for an empty list or when nothing matches.
		return replaced;
	}

	//用于通过ID获得任务，然后修改任务属性
	//使用GetTaskByID方法获得任务修改后再通过上述ReplaceTask方法替换掉旧的任务以达到修改任务的目的
	public virtual IExportTask GetTaskByID(Guid id)
	{
		// A linear search that compares IDs by their string form and returns the first match, or
		// null.
		int count = _taskList.Count;
		for (int i = 0;i < count; ++i)
		{
			string taskId = _taskList[i].ID.ToString();
			if ( taskId == id.ToString())
			{
				return _taskList[i];
			}
		}
		return null;
	}

	//通过ID删除任务
	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool DeleteTask(Guid id)
	{
		int count = _taskList.Count;
		for (int i = 0; i < count; ++i)
		{
			string taskId = _taskList[i].ID.ToString();
			if (taskId == id.ToString())
			{
				// Removal is announced before the document file is deleted and the entry removed,
				// so handlers still find the task in TaskList.
				this.NotifyTaskChanged(_taskList[i], ExportTaskChangedEventArgs.ChangeType.Removed,string.Empty);

				this.RemoveTaskDocument(_taskList[i]);

				_taskList.RemoveAt(i);
				return true;
			}
		}
		return false;
	}

	//删除所有任务
	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool DeleteAllTask()
	{
		// The walk runs backwards so that removing index i leaves the lower indexes unchanged;
		// tasks in the Exporting state are kept.
		for (int i = _taskList.Count - 1; i >= 0; i--)
		{
			if (_taskList[i].State != TaskState.Exporting)
			{
				Guid guid = _taskList[i].ID;
				if (DeleteTask(guid) == false)
					return false;
			}
		}
		return true;
	}

	//重置任务
	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool ResetTask(Guid id)
	{
		int count = _taskList.Count;
		for (int i = 0;i < count; ++i)
		{
			string taskId = _taskList[i].ID.ToString();
			if ( taskId == id.ToString())
			{
				// Only State goes back to Ready, which makes the task eligible for ExcuteTask
				// again; ExportFileFullName and the other fields keep their values.
				_taskList[i].State = TaskState.Ready;
				NotifyTaskChanged(_taskList[i],ExportTaskChangedEventArgs.ChangeType.Reset,string.Empty);
				return true;
			}
		}
		return false;
	}

    //获取选中任务
	public virtual IExportTask GetSelectedTask()
	{
        // Returns the first selected task in list order, or null when none is selected.
        int count = _taskList.Count;
        for (int i = 0; i < count; ++i)
		{
			if (_taskList[i].IsSelected==true)
			{
				return _taskList[i];
			}
		}
		return null;
	}

    //设置选中任务
	public virtual void SelectedTask(Guid id)
	{
        // Only tasks whose selection actually changes raise an event, tagged UnSelected or
        // Selected; an ID not in the list clears every selection.
        int count = _taskList.Count;
        for (int i = 0; i < count; ++i)
		{
			string taskId = _taskList[i].ID.ToString();

			if (_taskList[i].IsSelected==true&&taskId!=id.ToString())
			{
				_taskList[i].IsSelected=false;
				NotifyTaskChanged(_taskList[i],ExportTaskChangedEventArgs.ChangeType.Reset,"UnSelected");
			}
			else if(_taskList[i].IsSelected==false&&taskId==id.ToString())
			{
				_taskList[i].IsSelected=true;
				NotifyTaskChanged(_taskList[i],ExportTaskChangedEventArgs.ChangeType.Reset,"Selected");
			}
		}
	}
    #endregion

    #region Events

    //定义任务改变的事件
    public virtual event EventHandler<ExportTaskChangedEventArgs> TaskChanged
    {
        // Handlers are kept in a plain list guarded by _eventHandlerLock; null is ignored, and the
        // same handler may be added more than once.
        add
        {
            try
            {
                System.Threading.Monitor.Enter(_eventHandlerLock);
                if (_eventHandlers == null)
                {
                    _eventHandlers = new List<EventHandler<ExportTaskChangedEventArgs>>();
                }

                if (value != null)
                {
                    this._eventHandlers.Add(value);
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(_eventHandlerLock);
            }
        }

        // Removes one occurrence of the handler; removing an unknown handler does nothing.
        remove
        {
            try
            {
                System.Threading.Monitor.Enter(_eventHandlerLock);
                if (_eventHandlers != null)
                {
                    _eventHandlers.Remove(value);
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(_eventHandlerLock);
            }
        }
    }

    /// <summary>
    /// The handler list is copied under the lock and the copy is called outside it, so handlers may
    /// subscribe or unsubscribe while being called. An exception from one handler is swallowed and
    /// the remaining handlers still run.
    /// </summary>
    private void raise_TaskChanged(object sender, ExportTaskChangedEventArgs e)
    {
        if (_eventHandlers != null)
        {
            List<EventHandler<ExportTaskChangedEventArgs>> eventHandlers = null;
            try
            {
                System.Threading.Monitor.Enter(_eventHandlerLock);
                eventHandlers = new List<EventHandler<ExportTaskChangedEventArgs>>();
                eventHandlers.AddRange(this._eventHandlers);
            }
            finally
            {
                System.Threading.Monitor.Exit(_eventHandlerLock);
            }

            if (eventHandlers != null)
            {
                foreach (EventHandler<ExportTaskChangedEventArgs> handler in eventHandlers)
                {
                    if (handler != null)
                    {
                        try
                        {
                            handler(sender, e);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }
    }

    //定义manager自身属性改变的事件
    public virtual event EventHandler<ExportTaskManagerPropertyChangedEventArgs> PropertyChanged
    {
        // Uses the same scheme as TaskChanged and shares the same lock object.
        add
        {
            try
            {
                System.Threading.Monitor.Enter(_eventHandlerLock);
                if (_propertyChangedEventHandlers == null)
                {
                    _propertyChangedEventHandlers = new List<EventHandler<ExportTaskManagerPropertyChangedEventArgs>>();
                }

                if (value != null)
                {
                    this._propertyChangedEventHandlers.Add(value);
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(_eventHandlerLock);
            }
        }

        remove
        {
            try
            {
                System.Threading.Monitor.Enter(_eventHandlerLock);
                if (_propertyChangedEventHandlers != null)
                {
                    _propertyChangedEventHandlers.Remove(value);
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(_eventHandlerLock);
            }
        }
    }
	
    /// <summary>
    /// Uses the same copy-then-call pattern as raise_TaskChanged.
    /// </summary>
    private void raise_PropertyChanged(object sender, ExportTaskManagerPropertyChangedEventArgs e)
    {
        if (_propertyChangedEventHandlers != null)
        {
            List<EventHandler<ExportTaskManagerPropertyChangedEventArgs>> eventHandlers = null;
            try
            {
                System.Threading.Monitor.Enter(_eventHandlerLock);
                eventHandlers = new List<EventHandler<ExportTaskManagerPropertyChangedEventArgs>>();
                eventHandlers.AddRange(this._propertyChangedEventHandlers);
            }
            finally
            {
                System.Threading.Monitor.Exit(_eventHandlerLock);
            }

            if (eventHandlers != null)
            {
                foreach (EventHandler<ExportTaskManagerPropertyChangedEventArgs> handler in eventHandlers)
                {
                    if (handler != null)
                    {
                        try
                        {
                            handler(sender, e);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }
    }
    #endregion

    #region ITaskManagerService接口

    //通过任务名生成导出路径
    public virtual string QueryCurTaskFilePath(string defaultName, string defaultExtention)
    {
        // Returns null when no task is current, for example before Start or after the run has
        // ended.
        IExportTask task = this.GetTaskByID(_curTaskId);
        if (task == null)
            return null;
	
        // Backslashes are trimmed from both ends of Destination before joining. For example,
        // Destination "D:\out\", FileName "clip" and extension ".mp4" give "D:\out\clip.mp4".
        char[] del = { '\\' };																	//分割标志
        string filePath = string.Format("{0}\\{1}{2}", task.Destination.Trim(del), task.FileName, defaultExtention);
        filePath = FileUtil.AutonameFile(filePath, "({0})");									//获得文件速记路径
        // The resolved path is stored on the task and recorded, together with its
        // ExportProjectBin, in the run's list.
        task.ExportFileFullName = filePath;							   			

        TaskPathAndBinInfo taskPathAndBinInfo = default(TaskPathAndBinInfo);
        taskPathAndBinInfo.TargetFilePath = filePath;
        taskPathAndBinInfo.ExportProjectBin = task.ExportProjectBin;
        _taskPathAndBinInfoList.Add(taskPathAndBinInfo);
		
        return filePath;																		//返回文件速记路径
    }

    public virtual string QueryCurTaskFolder()
    {
        return null;
    }

    /// <summary>
    /// Parses the task's Data as XML; if the root is a TransformService element, the file named by
    /// its DocPath attribute is deleted when it exists.
    /// </summary>
    private void RemoveTaskDocument(IExportTask task)
    {
        XmlDocument doc = new XmlDocument();
        // With a null XmlResolver, LoadXml does not resolve external entities or DTDs.
        doc.XmlResolver = null;
        doc.LoadXml(task.Data);

        XmlElement root = doc.SelectSingleNode("TransformService") as XmlElement;
        if (root != null)
        {
            string docPath = root.GetAttribute("DocPath");
            if (File.Exists(docPath))
                File.Delete(docPath);
        }
    }
    #endregion

    #region private
	
    //任务数据导出线程工作方法
    private void WorkThread()
    {
        // Runs until Store sets _stop.
        while (!_stop)
        {
            // While no run is active, or while a transform is in flight, the thread sleeps 100 ms
            // per pass.
            if (_isProccessing == true && this._waitForTransformer == false)
            {
                // Both Empty and the end marker mean the queue is exhausted, which ends the run
                // and announces IsProccessing.
                if (_curTaskId != Guid.Empty && _curTaskId !=_outRangeGuid)
				{
                    // ExcuteTask runs on the WPF UI thread, and this thread blocks until it
                    // returns. Without a WPF application, tasks are skipped one by one until the
                    // queue ends.
                    if (System.Windows.Application.Current != null)
                        System.Windows.Application.Current.Dispatcher.Invoke(new ExcuteAction(ExcuteTask), _curTaskId);
                    else
                        _curTaskId = this.GetNextTaskGuid(_curTaskId);
				}
                else
                {
                    _curTaskId = Guid.Empty;
                    _isProccessing = false;
					
                    ExportTaskManagerPropertyChangedEventArgs eventArgs = new ExportTaskManagerPropertyChangedEventArgs();
                    string propertyName = "IsProccessing";
                    eventArgs.PropertyName = propertyName;
                    this.raise_PropertyChanged(this, eventArgs);
                }
            }
            else
            {
                Thread.Sleep(100);
            }
		}
    }
	
    /// <summary>
    /// Returns the ID after the given one. With tasks A, B, C: Empty gives A, A gives B, and C
    /// gives the end marker, as does an ID no longer in the list. An empty list gives Empty.
    /// </summary>
    private Guid GetNextTaskGuid(Guid id)
    {
        if (_taskList.Count == 0)
            return Guid.Empty;
        if (id == Guid.Empty)
            return _taskList[0].ID;//开始
		
        int count = _taskList.Count;
        for (int i = 0; i < count; ++i)
        {
            String taskId = _taskList[i].ID.ToString();
            if (taskId == id.ToString())
            {
				if(i+1 < _taskList.Count)
				{
					return _taskList[i+1].ID;
				}
            }
        }

        return _outRangeGuid;
    }

    private void NotifyPropertyChanged(String propertyName)
    {
        ExportTaskManagerPropertyChangedEventArgs eventArgs = new ExportTaskManagerPropertyChangedEventArgs();
        eventArgs.PropertyName = propertyName;
        this.raise_PropertyChanged(this, eventArgs);
    }

    delegate void ExcuteAction(Guid id);
    private void ExcuteTask(Guid id)
    {
        // A task deleted since it was chosen is skipped.
        IExportTask task = GetTaskByID(id);
        if (task == null)
		{
            _curTaskId = this.GetNextTaskGuid(_curTaskId);
		}
		else if(task.IsChecked==true && task.State==TaskState.Ready )
        {
            // A Load result of uint.MaxValue marks a failed load; the same value in _curDocId
            // tells CloseDocument that there is nothing to close.
            uint docId = _transformerService.Load(task.Data);
            _curDocId = docId;
            if (docId != uint.MaxValue)
            {
                // If Do fails to start the transform, the task is marked Error and the queue moves
                // on without waiting.
                if(_transformerService.Do(true) == false)
                {
                    task.State = TaskState.Error;
                    NotifyTaskChanged(task, ExportTaskChangedEventArgs.ChangeType.Reset, "State");

                    _curTaskId = this.GetNextTaskGuid(_curTaskId);
                }
                else
                {
                    task.State = TaskState.Exporting;
                    NotifyTaskChanged(task, ExportTaskChangedEventArgs.ChangeType.Reset, "State");
                    // From here WorkThread idles, and the finished callback advances the queue.
                    _waitForTransformer = true;
                }
            }
            else
            {
                task.State = TaskState.Error;
                NotifyTaskChanged(task, ExportTaskChangedEventArgs.ChangeType.Reset, "State");

                _curTaskId = this.GetNextTaskGuid(_curTaskId);
            }
        }
		else
		{
            // Unchecked tasks and tasks not in the Ready state, such as already exported ones, are
            // skipped.
            _curTaskId = this.GetNextTaskGuid(_curTaskId);
        }
	}  
   
    private void CloseDocument()
    {
		// Closes the loaded document through IDocumentManager and resets _curDocId, so a repeated
		// call does nothing.
		if(_curDocId != uint.MaxValue)
		{
            IDocumentManager documentManager = PublicInterface.Get<IDocumentManager>();
            documentManager.CloseDocument(_curDocId);
            _curDocId = uint.MaxValue;
		}
	}

    private void NotifyTaskChanged(IExportTask task, ExportTaskChangedEventArgs.ChangeType type, string propertyName)
    {
        ExportTaskChangedEventArgs eventArgs = new ExportTaskChangedEventArgs();
        eventArgs.ChangedTask = task;
        eventArgs.ChangedType = type;
        // Carries State, Selected, UnSelected or an empty string, depending on the caller.
        eventArgs.ChangedProperty = propertyName;
        this.raise_TaskChanged(this, eventArgs);
    }
    #endregion

    #region OnTransformerServiceCallBack
    private void OnTransformerServiceTransformationStarted(object sender, EventArgs e)
	{
    }

    /// <summary>
    /// The service ended the running task: it is marked by its outcome and its document closed.
    /// A stop asked for meanwhile ends the run; otherwise the work thread goes on with the next
    /// task once _waitForTransformer is cleared, which Stop also waits for.
    /// </summary>
    private void OnTransformerServiceTransformationFinished(object sender, TransformationFinishedEventArgs e)
    {
        // Finish events are ignored unless a transform started by ExcuteTask is pending.
        if (!_waitForTransformer)
            return;

        IExportTask task = GetTaskByID(_curTaskId);
        if (task != null)
        {
            // A stop request takes precedence over the service's result, so a transform that
            // succeeds after Stop was called is still marked Stopped.
            task.State = _tryStopExport ? TaskState.Stopped : (e.IsSucceed ? TaskState.Exported : TaskState.Error);
            NotifyTaskChanged(task, ExportTaskChangedEventArgs.ChangeType.Reset, "State");
        }
        CloseDocument();

        if (_tryStopExport)
        {
            _tryStopExport = false;
            _isProccessing = false;
            _curTaskId = Guid.Empty;
            _taskPathAndBinInfoList.Clear();
            NotifyPropertyChanged("IsProccessing");
        }
        else
        {
            _curTaskId = this.GetNextTaskGuid(_curTaskId);
        }
        // Cleared last, so WorkThread, Stop and Store see it false only after the task state and
        // _curTaskId are updated.
        _waitForTransformer = false;
    }

	//导出文件单帧渲染进度回調，用于判断是否終端導出
    private void OnTransformerServiceUpdate(object sender, UpdateEventArgs e)
    {
        // Cancellation is requested on every progress update while a stop is pending; only the
        // finished handler clears the request.
        if (_tryStopExport == true)
        {
            e.CancelTransform = true;
        }
    }
    #endregion
    /// <summary>
    /// The task being run or about to run; Empty when idle.
    /// </summary>
    private System.Guid _curTaskId;
    private bool _tryStopExport;

    List<IExportTask> _taskList;
    List<TaskPathAndBinInfo> _taskPathAndBinInfoList;

    object _eventHandlerLock;
    List<EventHandler<ExportTaskChangedEventArgs>> _eventHandlers;
    List<EventHandler<ExportTaskManagerPropertyChangedEventArgs>> _propertyChangedEventHandlers;

    private ITransformerService _transformerService;

	/// <summary>
	/// The end-of-queue marker, distinct from every task ID and from Empty.
	/// </summary>
	Guid _outRangeGuid;
    private bool _stop;
    /// <summary>
    /// True from a successful Do until the finished callback; WorkThread, Stop and Store all depend
    /// on it.
    /// </summary>
    private bool _waitForTransformer;

    /// <summary>
    /// The document loaded for the current task; uint.MaxValue means none is open.
    /// </summary>
    private uint _curDocId;
    private Thread _workThread;
    private bool _isProccessing;
}
