using Brarito.KioskEngine.ComponentModel;
using Brarito.Lua;

namespace Brarito.Rental.Model
{
    /// <summary>
    /// Queues a Lua function to be called with a remote service's result on the callback thread.
    /// </summary>
    public class ResultCallbackEntry : ICallbackEntry
    {
        public LuaFunction Function { get; set; }

        public object[] Parameters { get; set; }

        public string Name { get; set; } = "ResultCallbackEntry";

        public void Invoke()
        {
            Function?.Call(Parameters);
        }
    }
}
