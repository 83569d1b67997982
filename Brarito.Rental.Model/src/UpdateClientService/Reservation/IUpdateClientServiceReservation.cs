/*
 * Requests and responses for registering the kiosk with the broker and unregistering it, through
 * the update client service. Both calls are asynchronous and carry a message id and kiosk id;
 * unregistering adds an app name and a reason. The two response shapes match: a success flag, a
 * status code and errors.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Brarito.Rental.Model.UpdateClientService.Reservation
{
    /// <summary>
    /// Registers the kiosk with the reservation broker, so online reservations are routed to it.
    /// </summary>
    public interface IUpdateClientServiceReservation
    {
        Task<IRegisterWithBrokerServiceResponse> RegisterWithBrokerService(IRegisterWithBrokerServiceRequest registerWithBrokerServiceRequest);

        Task<IUnregisterFromBrokerServiceResponse> UnregisterFromBrokerService(IUnregisterFromBrokerServiceRequest unregisterFromBrokerServiceRequest);
    }

    public interface IRegisterWithBrokerServiceRequest
    {
        Guid MessageId { get; set; }

        long KioskId { get; set; }
    }

    public interface IUnregisterFromBrokerServiceRequest
    {
        Guid MessageId { get; set; }

        long KioskId { get; set; }

        string AppName { get; set; }

        string Reason { get; set; }
    }

    public interface IRegisterWithBrokerServiceResponse
    {
        bool Success { get; set; }

        int StatusCode { get; set; }

        List<Error> Errors { get; set; }
    }

    public interface IUnregisterFromBrokerServiceResponse
    {
        bool Success { get; set; }

        int StatusCode { get; set; }

        List<Error> Errors { get; set; }
    }

    /// <summary>
    /// Both classes declare no members, so their Success, StatusCode and Errors come from
    /// BaseResponse.
    /// </summary>
    public class RegisterWithBrokerServiceResponse : BaseResponse, IRegisterWithBrokerServiceResponse
    {
    }

    public class UnregisterFromBrokerServiceResponse : BaseResponse, IUnregisterFromBrokerServiceResponse
    {
    }

    /// <summary>
    /// Reason on the unregister request is a string, so a value of this enum must be turned into
    /// text to fill it.
    /// </summary>
    public enum UnRegisterFromBrokerServiceReason
    {
        ManualRequest
    }
}
