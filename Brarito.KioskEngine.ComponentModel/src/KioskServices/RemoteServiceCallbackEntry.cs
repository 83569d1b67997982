namespace Brarito.KioskEngine.ComponentModel.KioskServices
{
    /// <summary>
    /// A remote service's result handed to its callback on the thread that runs the callbacks.
    /// </summary>
    public class RemoteServiceCallbackEntry : ICallbackEntry
    {
        public RemoteServiceCallback Callback { get; set; }
        public IRemoteServiceResult Result { get; set; }
        public string Message { get; set; }

        public string Name
        {
            get { return Message; }
        }

        public void Invoke()
        {
            Callback?.Invoke(Result);
        }
    }
}
