/*
 * Receives a remote service call's result; RemoteServiceCallbackEntry invokes it with that result.
 */
namespace Brarito.KioskEngine.ComponentModel.KioskServices
{
    public delegate void RemoteServiceCallback(IRemoteServiceResult result);
}
