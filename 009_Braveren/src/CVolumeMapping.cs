/*
 * Maps volume values to and from the native volume scale in both directions. GC.KeepAlive keeps
 * this instance reachable until each native call returns.
 */
using System;
using Braveren.AppFramework;

public class CVolumeMapping : IVolumeConverter
{
	public virtual string Description { get { return "map volume value to [0..1]"; } }
	public virtual double Convert(double v){
		double r = NativeModule.VolMapTo(v);
		GC.KeepAlive(this);
		return r;
	}
	public virtual double ConvertBack(double v){
		double r = NativeModule.VolMapFrom(v);
		GC.KeepAlive(this);
		return r;
	}
}
