using System;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace Tests
{
	/// <summary>An interface whose members answer from a function of the member's name (with a generic method's type, as "As&lt;IMediaExtern&gt;") and arguments; GetHashCode is the proxy's own, so a fake can sit in a hash set.</summary>
	internal class Fake<T> : RealProxy
	{
		private readonly Func<string, object[], object> _answer;
		private Fake(Func<string, object[], object> answer) : base(typeof(T)) { _answer = answer; }
		public static T Of(Func<string, object[], object> answer) { return (T)new Fake<T>(answer).GetTransparentProxy(); }
		public override IMessage Invoke(IMessage msg)
		{
			IMethodCallMessage call = (IMethodCallMessage)msg;
			object[] args = call.Args;
			string name = call.MethodBase.IsGenericMethod ? call.MethodName + "<" + call.MethodBase.GetGenericArguments()[0].Name + ">" : call.MethodName;
			object result = name == "GetHashCode" ? GetHashCode() : _answer(name, args);
			return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
		}
	}
}
