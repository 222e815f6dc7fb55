// Stands in for Visual Studio: hands out the automation interfaces as proxies over small classes.
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace VisualStudio
{
	/// <summary>
	/// Base of the stand-in objects. Each one is handed out as a single proxy of its interface,
	/// which forwards every call by name to the members the subclass declares.
	/// </summary>
	public abstract class Stub
	{
		private object proxy;

		/// <summary>The interface this object stands for, e.g. typeof(EnvDTE.Document).</summary>
		protected abstract Type Interface { get; }

		public object P
		{
			get
			{
				lock (this)
				{
					if (proxy == null)
					{
						proxy = new Forwarder(this, Interface).GetTransparentProxy();
					}
					return proxy;
				}
			}
		}

		/// <summary>Gives the object behind a proxy, or the argument itself.</summary>
		public static object Of(object o)
		{
			if (o != null && RemotingServices.IsTransparentProxy(o))
			{
				Forwarder f = RemotingServices.GetRealProxy(o) as Forwarder;
				if (f != null)
				{
					return f.Target;
				}
			}
			return o;
		}

		private class Forwarder : RealProxy, IRemotingTypeInfo
		{
			public readonly Stub Target;

			public Forwarder(Stub target, Type type) : base(type)
			{
				Target = target;
			}

			public string TypeName
			{
				get { return Target.Interface.FullName; }
				set { }
			}

			public bool CanCastTo(Type type, object o)
			{
				return type.IsAssignableFrom(Target.Interface);
			}

			public override IMessage Invoke(IMessage msg)
			{
				IMethodCallMessage call = (IMethodCallMessage)msg;
				object[] args = call.Args;
				for (int i = 0; i < args.Length; i++)
				{
					args[i] = Of(args[i]);
				}
				MethodInfo m = null;
				foreach (MethodInfo c in Target.GetType().GetMethods())
				{
					if (c.Name == call.MethodName && c.GetParameters().Length == args.Length)
					{
						m = c;
					}
				}
				if (m == null)
				{
					return new ReturnMessage(new NotImplementedException(Target.Interface.Name + "." + call.MethodName), call);
				}
				object ret;
				try
				{
					ret = m.Invoke(Target, args);
				}
				catch (TargetInvocationException e)
				{
					return new ReturnMessage(e.InnerException, call);
				}
				if (ret is Stub)
				{
					ret = ((Stub)ret).P;
				}
				return new ReturnMessage(ret, args, args.Length, call.LogicalCallContext, call);
			}
		}
	}
}
