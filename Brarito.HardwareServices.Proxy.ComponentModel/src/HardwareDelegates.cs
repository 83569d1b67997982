namespace Brarito.HardwareServices.Proxy.ComponentModel
{
    public delegate void HardwareEventHandler(string jobId, string timeStamp, string message);

    public delegate void HardwareStatusChangeHandler(string jobId, string status);

    /// <summary>
    /// The stack and the error descriptions come as Lua tables (IKernelService.ToLuaTable).
    /// </summary>
    public delegate void HardwareImmediateExecutionHandler(string command, bool success, object stack, object errors);

    public delegate void HardwareNotifyIdleHandler(string jobId);
}
