using System;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace Brarito.Tests
{
    /// <summary>
    /// An interface answered by a function of (member name, arguments); the function may set out
    /// arguments in the array. Value types default where it answers null.
    /// </summary>
    internal sealed class Stub<T> : RealProxy
    {
        private readonly Func<string, object[], object> m_handler;

        private Stub(Func<string, object[], object> handler) : base(typeof(T))
        {
            m_handler = handler;
        }

        public static T Of(Func<string, object[], object> handler)
        {
            return (T)new Stub<T>(handler).GetTransparentProxy();
        }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            var type = ((MethodInfo)call.MethodBase).ReturnType;
            object[] args = call.Args;
            object value = m_handler(call.MethodName, args);
            if (value == null && type.IsValueType && type != typeof(void))
                value = Activator.CreateInstance(type);
            return new ReturnMessage(value, args, args.Length, call.LogicalCallContext, call);
        }
    }
}
