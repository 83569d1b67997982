/*
 * Declares the kiosk's reporting calls. Versions, statistics and properties go as string
 * dictionaries and return a bare Task. Alerts, audit events and function checks carry a message
 * Guid and return a BaseResponse.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Brarito.Rental.Model.KioskClientService.Data
{
    public partial interface IKioskClientServiceData
    {
        Task KioskVersions(int kioskId, IDictionary<string, string> versions);

        Task KioskStatistics(int kioskId, IDictionary<string, string> statistics);

        Task KioskProperties(int kioskId, IDictionary<string, string> properties);

        Task<BaseResponse> KioskAlert(Guid messageId, int kioskId, int alertType, string subAlertType, string message, DateTime dateTime);

        Task<BaseResponse> AuditEvent(Guid messageId, int kioskId, string eventType, DateTime logDate, string userName, string message, string source);

        /// <summary>
        /// Each component's function-check result is passed as its own string.
        /// </summary>
        Task<BaseResponse> KioskFunctionCheck(Guid messageId, long kioskId, string userName, DateTime reportTime, string verticalSlot, string initTest, string vendDoor, string trackTest, string snapDecode, string touchScreenDriver, string cameraDriver);
    }
}
