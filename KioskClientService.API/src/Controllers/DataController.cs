/*
 * Relays kiosk telemetry to the data service: versions, statistics, properties, alerts, audit
 * events, events and function checks each arrive as a POST body and are forwarded together with
 * the current HttpRequest. Every action is a thin pass-through with no validation or logging of
 * its own, awaiting the matching Send method and returning its KioskDataResponse. Six actions
 * return that object directly, while the function check action converts it with ToObjectResult.
 */
using System;
using System.IO.Compression;
using System.Net;
using System.Threading.Tasks;
using KioskClientService.API.App.ComponentModel;
using KioskClientService.API.Models.DataModels;
using KioskClientService.API.Services.Data;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace KioskClientService.API.Controllers
{
    [Route("api/data")]
    [ApiController]
    public class DataController : ControllerBase
    {
        private readonly IDataService _service;

        public DataController(IDataService service)
        {
            _service = service;
        }

        [Route("kioskversions")]
        [HttpPost]
        [ProducesResponseType(typeof(KioskDataResponse), (int) HttpStatusCode.OK)]
        [ProducesResponseType(typeof(KioskDataResponse), (int)HttpStatusCode.InternalServerError)]
        public async Task<ActionResult<KioskDataResponse>> Versions(KioskVersionRequest request)
        {
            // The current HttpRequest is handed over with the parsed body, so the service receives
            // the incoming call as well as its payload. Returning the object itself lets
            // ActionResult<T> wrap it in an ObjectResult that sets no status code of its own.
            KioskDataResponse response = await _service.SendVersions(ControllerContext.HttpContext.Request, request);
            return response;
        }

        [Route("kioskstatistics")]
        [HttpPost]
        [ProducesResponseType(typeof(KioskDataResponse), (int) HttpStatusCode.OK)]
        [ProducesResponseType(typeof(KioskDataResponse), (int) HttpStatusCode.InternalServerError)]
        public async Task<ActionResult<KioskDataResponse>> Statistics(KioskStatisticsRequest request)
        {
            // Same pass-through as Versions: the statistics body plus the current request, with
            // the result returned as the value.
            KioskDataResponse response = await _service.SendStatistics(ControllerContext.HttpContext.Request, request);
            return response;
        }

        [Route("kioskproperties")]
        [HttpPost]
        [ProducesResponseType(typeof(KioskDataResponse), (int) HttpStatusCode.OK)]
        [ProducesResponseType(typeof(KioskDataResponse), (int) HttpStatusCode.InternalServerError)]
        public async Task<ActionResult<KioskDataResponse>> Properties(KioskPropertiesRequest request)
        {
            // Properties follow the same shape; the declared 500 response type is the same
            // KioskDataResponse type as the success case.
            KioskDataResponse response = await _service.SendProperties(ControllerContext.HttpContext.Request, request);
            return response;
        }

        [Route("kioskalert")]
        [HttpPost]
        [ProducesResponseType(typeof(KioskDataResponse), (int) HttpStatusCode.OK)]
        [ProducesResponseType(typeof(KioskDataResponse), (int) HttpStatusCode.InternalServerError)]
        public async Task<ActionResult<KioskDataResponse>> KioskAlert(KioskAlertRequest request)
        {
            // Alerts are forwarded without any check here, so whatever the model binder produced,
            // including default values for absent fields, reaches SendKioskAlert.
            KioskDataResponse response = await _service.SendKioskAlert(ControllerContext.HttpContext.Request, request);
            return response;
        }

        [Route("auditevent")]
        [HttpPost]
        [ProducesResponseType(typeof(KioskDataResponse), (int) HttpStatusCode.OK)]
        [ProducesResponseType(typeof(KioskDataResponse), (int) HttpStatusCode.InternalServerError)]
        public async Task<ActionResult<KioskDataResponse>> AuditEvent(AuditEventRequest request)
        {
            // Audit events use the same route shape and response type as the other kiosk data
            // calls.
            KioskDataResponse response = await _service.SendAuditEvent(ControllerContext.HttpContext.Request, request);
            return response;
        }

        [Route("kioskevents")]
        [HttpPost]
        [ProducesResponseType(typeof(KioskDataResponse), (int) HttpStatusCode.OK)]
        [ProducesResponseType(typeof(KioskDataResponse), (int) HttpStatusCode.InternalServerError)]
        public async Task<ActionResult<KioskDataResponse>> KioskEvents(KioskEventsRequest request)
        {
            KioskDataResponse response = await _service.SendKioskEvents(ControllerContext.HttpContext.Request, request);
            return response;
        }

        [Route("kioskfunctioncheck")]
        [HttpPost]
        [ProducesResponseType(typeof(KioskDataResponse), (int) HttpStatusCode.OK)]
        [ProducesResponseType(typeof(KioskDataResponse), (int) HttpStatusCode.InternalServerError)]
        public async Task<ActionResult<KioskDataResponse>> KioskFunctionCheck(KioskFunctionCheckRequest request)
        {
            // This is the only action here whose KioskDataResponse passes through ToObjectResult
            // rather than being returned as the value.
            KioskDataResponse response =
                await _service.SendKioskFunctionCheck(ControllerContext.HttpContext.Request, request);
            return response.ToObjectResult();
        }
    }
}
