/*
 * Declares alert operations. FormatJobResult and FormatErrors turn a result or a job's errors into
 * text. The three send methods raise alerts either by job id or from the text given; SendAlert's
 * last three strings are optional.
 */
namespace Brarito.HardwareServices.Proxy.ComponentModel
{
    public interface IHardwareAlertManagerService
    {
        string FormatJobResult(IHardwareResult jobResult);
        string FormatErrors(string jobId);
        void SendJobAlert(string alertType, string source, string description, string jobId, string subType);
        void SendAlert(string alertType, string source, string description, string jobResults = null, string jobErrors = null, string errorCode = null);
        void SendAlert2(string typeOfSync, string jobId);
    }
}
