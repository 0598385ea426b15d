using System;
using System.Collections.Generic;
using vfcore;

public unsafe partial class rtObject
{
	public rtObject()
	{
		_pObj = new RtObjectHandle();
		_threadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
		_pInterfaces = new Dictionary<Type, WeakReference>();
		_pClients = new List<WeakReference>();
		_changedEvent = new ExplicitWeakEvent<RTObjectWrapperEventArgs>(true);
	}

	public rtObject(ChannelHandle* pObj) : this()
	{
		SetObject(pObj);
	}

	/// <summary>
	/// The wrapper of interface T on this object: the one made before while it is still alive, else
	/// a new one bound to the object and kept (weakly) for ObjectChanged to notify. An object that
	/// does not offer T throws, or gives null when orNull is set.
	/// </summary>
	public T As<T>(bool orNull) where T : IRTObjectWrapper
	{
		WeakReference reference;
		object cached;
		if (_pInterfaces.TryGetValue(typeof(T), out reference) && (cached = reference.Target) != null)
		{
			return (T)cached;
		}
		T wrapper = (T)Activator.CreateInstance(typeof(T), true);
		ChannelHandle* pObj = _pObj.GetRtObject();
		if (!wrapper.IsAssignable(pObj))
		{
			if (orNull)
			{
				return default(T);
			}
			throw new InvalidCastException(string.Format("{0} does not offer {1}", GetDebugIdString(), typeof(T).Name));
		}
		wrapper.SetObject(pObj);
		rtObject rtWrapper = wrapper as rtObject;
		if (rtWrapper != null)
		{
			FinishConstruction(rtWrapper);
		}
		_pInterfaces[typeof(T)] = new WeakReference(wrapper);
		GC.KeepAlive(this);
		return wrapper;
	}
}
