// Stand-in for the native rtiBase glue of SpeedWrapper: binding the wrapper to an engine object's interface.
using System.Collections.Generic;
using System.Threading;
using Braveren.TaltaNia;
using vfcore;

unsafe partial class SpeedWrapper
{
	public SpeedWrapper()
	{
		_pInterface = new SpeedHandle();
		_threadId = Thread.CurrentThread.ManagedThreadId;
	}

	public SpeedWrapper(ChannelHandle* pObj) : this()
	{
		_SetObject(pObj);
	}

	// Without the engine every object offers the interface: the handle keeps the object's pointer.
	protected void _SetObject(ChannelHandle* pObj)
	{
		_pInterface.Bind(pObj);
	}

	// Without the engine a clip plays at its constant normal speed: forward, no options, no keyframes,
	// timeline time = source time less the clip's source start.
	public bool GetReverse()
	{
		return false;
	}

	public eSpeedType GetSpeedType()
	{
		return eSpeedType.SpeedSpeed;
	}

	public uint GetSpeedOption()
	{
		return 0;
	}

	public double GetConstSpeed()
	{
		return 1.0;
	}

	public IList<ISpeedKeyframe> GetKeyframeList()
	{
		return new List<ISpeedKeyframe>();
	}

	public bool IsValidNearKeyPos(double frame)
	{
		return false;
	}

	public bool GetNearKeyPosRange(double frame, ref double kfPos1, ref double kfPos2)
	{
		return false;
	}

	public double GetAnchor()
	{
		return 0;
	}

	public double Getm_OMarkIn()
	{
		return 0;
	}

	public double Getm_OMarkOut()
	{
		return 0;
	}

	public double SourceTimeToTimelineTime(double sourceTime, double tSourceStart)
	{
		return sourceTime - tSourceStart;
	}

	public bool GetOffsetAndDuration(double tSourceStart, double tSourceEnd, ref double offset, ref double duration)
	{
		offset = 0;
		duration = tSourceEnd - tSourceStart;
		return true;
	}
}
