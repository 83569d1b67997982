using System;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace Brarito.Tests.Proxies
{
    /// <summary>
    /// An object of interface T whose calls go to a handler given the method name (get_X for properties) and the
    /// arguments; a null answer gives the return type's default.
    /// </summary>
    internal sealed class Fake<T> : RealProxy
    {
        private readonly Func<string, object[], object> m_handler;

        private Fake(Func<string, object[], object> handler) : base(typeof(T))
        {
            m_handler = handler;
        }

        public static T Of(Func<string, object[], object> handler)
        {
            return (T)new Fake<T>(handler).GetTransparentProxy();
        }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            var type = ((MethodInfo)call.MethodBase).ReturnType;
            object value = m_handler(call.MethodName, call.Args);
            if (value == null && type.IsValueType && type != typeof(void))
                value = Activator.CreateInstance(type);
            return new ReturnMessage(value, null, 0, call.LogicalCallContext, call);
        }
    }
}
