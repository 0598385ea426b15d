/*
 * Holds the settings and progress of one export job as private fields behind the virtual
 * IExportTask properties; each getter returns its field and each setter stores the value without
 * checks. A new task gets a fresh random Guid as its ID and starts checked. The bool accessors
 * carry MarshalAs U1 so they cross the C++/CLI interface as one-byte values.
 */
using System;

using System.Runtime.InteropServices;
using Braveren.TaltaNia;

public class CExportTask: IExportTask
{
	/// <summary>
	/// Every other field keeps its default: strings and Manager are null, IsSelected is false and
	/// State holds the default TaskState value.
	/// </summary>
	public CExportTask()
	{
		System.Guid uuid = System.Guid.NewGuid();
		_id = uuid;
		_isChecked = true;
	}

	//虚函数必须使用[return: MarshalAs(UnmanagedType.U1)]指出类型转换信息
	//使用C++/Cli包装的C#库属性在在C#中实现时，如果指明指定的类型比如bool，则需要明确指明类型转换类型
	#region IExportTask
	public virtual string Description //导出类描述属性
	{
		get
		{
			return "Export Task";
		}
	}

	/// <summary>
	/// The manager passes this string to the transformer service's Load and parses it as XML in
	/// RemoveTaskDocument, reading a DocPath attribute from a TransformService root.
	/// </summary>
	public virtual string Data //数据属性
	{
		get { return _data; }
		set { _data = value; }
	}
		
	/// <summary>
	/// There is no setter, so the ID stays fixed; the manager finds, replaces and deletes tasks by
	/// comparing this value.
	/// </summary>
	public virtual Guid ID //ID属性
	{
		get { return _id; }
	}

	public virtual string Format //导出文件格式属性
	{
		get { return _format; }
		set { _format = value; }
	}

	public virtual string Preset //导出预设属性
	{
		get { return _preset; }
		set { _preset = value; }
	}

	public virtual string Destination //导出位置属性
	{
		get { return _destination; }
		set { _destination = value; }
	}

	public virtual string FileName //导出文件名
	{
		get { return _fileName; }
		set { _fileName = value; }
	}

	public virtual string ExportFileFullName //导出文件全名，包含路径
	{
		get { return _exportFileFullName; }
		set { _exportFileFullName = value; }
	}

	/// <summary>
	/// The manager runs a task only when its State is Ready and IsChecked is true, then moves it to
	/// Exporting and later Exported, Error or Stopped.
	/// </summary>
	public virtual TaskState State //任务状态属性
	{
		get { return _state; }
		set { _state = value; }
	}

	public virtual IExportTaskManager Manager //管理器属性
	{
		get { return _manager; }
		set { _manager = value; }
	}

	public virtual bool IsChecked //导出任务单选属性
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get { return _isChecked; }
		[param: MarshalAs(UnmanagedType.U1)]
		set { _isChecked = value; }
	}

	public virtual string ExportProjectBin //导出Bin属性
	{
		get { return _exportProjectBin; }
		set { _exportProjectBin = value; }
	}
    
	/// <summary>
	/// The manager's SelectedTask clears this on every task except the one whose ID matches.
	/// </summary>
	public virtual bool IsSelected //导出任务选择属性，当进行ListView列表选中操作时置位
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get { return _isSelected; }
		[param: MarshalAs(UnmanagedType.U1)]
		set { _isSelected = value; }
	}

	public virtual string Extension
	{
		get { return _extension; }
		set { _extension = value; }
	}

	#endregion

	#region membervariable
	private bool _isSelected;
	private bool _isChecked;
	private string _data;
	private Guid _id;
	private string _format;
	private string _preset;
	private string _destination;
	private string _fileName;
	private string _exportFileFullName;
	private string _exportProjectBin;
	private string _extension;

	private TaskState _state;
	private IExportTaskManager _manager;
	#endregion
}
