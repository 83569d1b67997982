/*
 * Declares how kiosk telemetry is sent, such as versions, statistics, alerts, audit events and
 * function checks. Each call takes the caller's HttpRequest and a typed request model, and
 * resolves to the same KioskDataResponse type, so every result can be handled the same way.
 */
using KioskClientService.API.Models.DataModels;
using Microsoft.AspNetCore.Http;
using System.Threading.Tasks;

namespace KioskClientService.API.Services.Data
{
    public interface IDataService
    {
        /// <summary>
        /// The raw HttpRequest is passed along with the model, so an implementation can read
        /// request details that are not in the body.
        /// </summary>
        Task<KioskDataResponse> SendVersions(HttpRequest httpRequest, KioskVersionRequest request);

        Task<KioskDataResponse> SendStatistics(HttpRequest httpRequest, KioskStatisticsRequest request);

        Task<KioskDataResponse> SendProperties(HttpRequest httpRequest, KioskPropertiesRequest request);

        Task<KioskDataResponse> SendKioskAlert(HttpRequest httpRequest, KioskAlertRequest request);

        Task<KioskDataResponse> SendAuditEvent(HttpRequest httpRequest, AuditEventRequest request);

        Task<KioskDataResponse> SendKioskEvents(HttpRequest httpRequest, KioskEventsRequest request);

        Task<KioskDataResponse> SendKioskFunctionCheck(HttpRequest httpRequest, KioskFunctionCheckRequest request);
    }
}
