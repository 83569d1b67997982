/*
 * Collects the errors a run gives in an ErrorList that is created empty with the result.
 */
using Brarito.HAL.Core;

namespace Brarito.HAL.Script.Framework
{
    public class ExecutionResult
    {
        public ExecutionResult()
        {
            Errors = new ErrorList();
        }

        public ErrorList Errors { get; private set; }
    }
}
