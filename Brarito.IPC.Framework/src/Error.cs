/*
 * One problem reported in a CommandResult, either an error or a warning.
 */
namespace Brarito.IPC.Framework
{
    public class Error
    {
        public string Code { get; set; }
        public string Description { get; set; }
        public string Details { get; set; }
        public bool IsWarning { get; set; }
    }
}
