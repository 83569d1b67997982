using System.Collections.Generic;
using Brarito.HAL.Core;

namespace Brarito.HAL.Script.Framework
{
    public class ExecutionEngine
    {
        public static ExecutionEngine Instance { get { return Singleton<ExecutionEngine>.Instance; } }

        /// <summary>
        /// The context of the program now running; instructions and jobs push their values onto its stack.
        /// </summary>
        public ExecutionContext ActiveContext { get; set; }

        private ExecutionEngine()
        {
        }
    }

    public class ExecutionContext
    {
        public ExecutionContext()
        {
            Stack = new LinkedList<string>();
        }

        /// <summary>
        /// First node is the bottom, last node the top.
        /// </summary>
        public LinkedList<string> Stack { get; private set; }

        public void PushTop(string value)
        {
            Stack.AddLast(value);
        }
    }
}
