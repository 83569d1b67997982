 /*
  * Builds a request object for each kind of kiosk report: versions, statistics, properties,
  * alerts, audit events, event batches and function checks. Each request is logged as indented
  * JSON and then POSTed under api/data with a 10-second timeout through the inherited
  * ExecuteAsyncWebRequest. The first three methods only log the reply. The other four return a
  * BaseResponse that starts as a failure and takes Success and Errors from the server, or carries
  * E001 when no body was parsed and E000 when anything threw. Statistics keys pass through
  * KeyExtensions before sending. No state is shared between calls beyond the two constants.
  */
 namespace Brarito.Rental.Services.KioskClientService.Data
{
    #region Imports

    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Model.KioskClientService.Data;
	using Newtonsoft.Json;
	using Configuration;
	using Core;
	using KioskEngine.ComponentModel;
	using Model;

	#endregion

	/// <summary>
	/// Sends kiosk reports to the api/data endpoints. Every method catches its own exceptions, so a
	/// failed report never reaches the caller.
	/// </summary>
	internal class KioskClientServiceData : BaseKioskClientService, IKioskClientServiceData
    {
        #region Public

        #region KioskVersions

        /// <summary>
        /// The caller gets no result: the outcome is only written to the log. The versions
        /// dictionary is sent unchanged, with none of the key filtering that KioskStatistics
        /// applies.
        /// </summary>
        public async Task KioskVersions(int kioskId, IDictionary<string, string> versions)
        {
            try
            {
                // One local timestamp is sent both as UTC and as a local string, so the server
                // gets the instant and the kiosk's wall-clock text.
                var reportTime = DateTime.Now;
                // MessageId is generated here on every call, so sending the same versions twice
                // produces two different message ids. KioskAlert and AuditEvent instead take the
                // id from the caller.
                var request = new
                {
                    MessageId = Guid.NewGuid(),
                    KioskId = kioskId,
                    ReportTime = reportTime.ToUniversalTime(),
                    ReportTimeString = reportTime.ToString(),
                    Versions = versions
                };

                // The request is logged before the call, so the payload appears in the log even
                // when the web request then throws into the catch below.
                LogHelper.Instance.Log($"KioskClientServiceData.KioskVersions - sending request: {ToPrettyJson(request)}");

                // Deserializing into the private PingDataResponse makes the next log line print
                // the reply as JSON, through its ToString override, rather than a type name.
                var result = await ExecuteAsyncWebRequest<PingDataResponse>(new Uri($"{KioskClientServiceBaseUrl}/{_apiPath}/kioskversions"), request, "POST", _timeout);

                LogHelper.Instance.Log($"KioskClientServiceData.KioskVersions - response: {result.Response}");

                LogResponse<PingDataResponse>($"KioskClientServiceData.KioskVersions", result);
            }
            catch (Exception e)
            {
                // The exception is logged and swallowed, so the returned task completes normally
                // and the caller cannot tell that the report failed.
                LogHelper.Instance.LogException(@"An unhandled exception was raised in KioskClientServiceData.KioskVersions!", e);
            }
        }

        #endregion

        #region KioskStatistics

        /// <summary>
        /// Keys that match the filter are removed before sending. Statistics is not null-checked
        /// and is read outside the try, so a null dictionary throws to the caller.
        /// </summary>
        public async Task KioskStatistics(int kioskId, IDictionary<string, string> statistics)
        {
            // Filtering into a new dictionary leaves the caller's statistics untouched. Example:
            // source keys DeckCount, Uptime and MerchType leave only Uptime in filteredStatistics.
            var filteredStatistics = new Dictionary<string, string>();

            // Every key is tested with IsNotInFilteredList, and only keys for which it returns
            // true are copied together with their value.
            foreach (var key in statistics.Keys)
            {
                // Adding from the source keys cannot produce duplicates, so Add cannot throw here.
                if (key.IsNotInFilteredList())
                    filteredStatistics.Add(key, statistics[key]);
            }

            // The try starts only after filtering, so any exception thrown by the loop above is
            // not caught here.
            try
            {
                var reportTime = DateTime.Now;
                var request = new
                {
                    MessageId = Guid.NewGuid(),
                    KioskId = kioskId,
                    ReportTime = reportTime.ToUniversalTime(),
                    ReportTimeString = reportTime.ToString(),
                    Statistics = filteredStatistics
                };

                LogHelper.Instance.Log($"KioskClientServiceData.KioskStatistics - sending request: {ToPrettyJson(request)}");

                var result = await ExecuteAsyncWebRequest<PingDataResponse>(new Uri($"{KioskClientServiceBaseUrl}/{_apiPath}/kioskstatistics"), request, "POST", _timeout);

                LogHelper.Instance.Log($"KioskClientServiceData.KioskStatistics - response: {result.Response}");

                LogResponse<PingDataResponse>($"KioskClientServiceData.KioskStatistics", result);
            }
            catch (Exception e)
            {
                LogHelper.Instance.LogException(@"An unhandled exception was raised in KioskClientServiceData.KioskStatistics!", e);
            }
        }

        #endregion

        #region KioskProperties

        /// <summary>
        /// Properties are sent as given, with no key filtering, so deck or MerchType keys passed in
        /// here do reach the server, unlike in KioskStatistics.
        /// </summary>
        public async Task KioskProperties(int kioskId, IDictionary<string, string> properties)
        {
            try
            {
                var reportTime = DateTime.Now;
                var request = new
                {
                    MessageId = Guid.NewGuid(),
                    KioskId = kioskId,
                    ReportTime = reportTime.ToUniversalTime(),
                    ReportTimeString = reportTime.ToString(),
                    Properties = properties
                };

                LogHelper.Instance.Log($"KioskClientServiceData.KioskProperties - sending request: {ToPrettyJson(request)}");

                var result = await ExecuteAsyncWebRequest<PingDataResponse>(new Uri($"{KioskClientServiceBaseUrl}/{_apiPath}/kioskproperties"), request, "POST", _timeout);

                LogHelper.Instance.Log($"KioskClientServiceData.KioskProperties - response: {result.Response}");

                LogResponse<PingDataResponse>($"KioskClientServiceData.KioskProperties", result);
            }
            catch (Exception e)
            {
                LogHelper.Instance.LogException(@"An unhandled exception was raised in KioskClientServiceData.KioskProperties!", e);
            }
        }

        #endregion

        #region KioskAlert

        /// <summary>
        /// Starts as a failure, so every path that does not copy the server's result reports
        /// Success = false.
        /// </summary>
        public async Task<BaseResponse> KioskAlert(Guid messageId, int kioskId, int alertType, string subAlertType, string message, DateTime dateTime)
        {
            BaseResponse response = new BaseResponse { Success = false };

            try
            {
                // The caller supplies messageId, so resending the same alert keeps the same id.
                // ToUniversalTime leaves a Utc-kind dateTime unchanged and shifts a Local or
                // Unspecified one by the machine's offset, while CreatedOnLocal keeps the original
                // text.
                var request = new
                {
                    MessageId = messageId,
                    KioskId = kioskId,
                    CreatedOn = dateTime.ToUniversalTime(),
                    CreatedOnLocal = dateTime.ToString(),
                    AlertType = alertType,
                    SubAlertType = subAlertType,
                    AlertMessage = message
                };

                LogHelper.Instance.Log($"KioskClientServiceData.KioskAlert - sending request: {ToPrettyJson(request)}");

                // Unlike the three report methods, the reply is deserialized straight into
                // BaseResponse, so its Success and Errors can be copied into the returned object.
                var result = await ExecuteAsyncWebRequest<BaseResponse>(new Uri($"{KioskClientServiceBaseUrl}/{_apiPath}/kioskalert"), request, "POST", _timeout);

                LogHelper.Instance.Log($"KioskClientServiceData.KioskAlert - response: {result.Response}");

                LogResponse<BaseResponse>($"KioskClientServiceData.KioskAlert", result);

                // E001 means the request finished but no response body was parsed; E000 below
                // means an exception was thrown.
                if (result.Response == null)
                {
                    response.AddError("(E001)", "No response received from KioskClientService");
                    return response;
                }

                // Worked case: the server answers Success = false with one error. The method then
                // returns Success = false with that one error, and with no local E-codes, since
                // neither E001 nor E000 was added on this path.
                response.Success = result.Response.Success;
                // Server errors are appended after local ones, keeping this method's failure codes
                // in the same list.
                response.Errors.AddRange(result.Response.Errors);
                return response;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException("An unhandled exception was raised in KioskClientServiceData.KioskAlert!", ex);
                // Success is reset because the AddRange after it could throw once Success has
                // already been copied as true. Without this line, such an exception would return
                // true alongside an E000 error.
                response.Success = false;
                // E000 carries only the exception's message, for example a timeout text. The full
                // exception goes to the log on the line above.
                response.AddError("(E000)", ex.Message);
                return response;
            }
        }

        #endregion

        #region AuditEvent
        /// <summary>
        /// Follows the same request, log, send and copy pattern as KioskAlert, with the same E001
        /// and E000 codes, against the auditevent endpoint.
        /// </summary>
        public async Task<BaseResponse> AuditEvent(Guid messageId, int kioskId, string eventType, DateTime logDate, string userName, string message, string source)
        {
            BaseResponse response = new BaseResponse { Success = false };

            try
            {
                // IsAudit is a constant true on every request from this method, and the user name
                // is passed through CheckNotAvailable before sending.
                var request = new
                {
                    MessageId = messageId,
                    KioskId = kioskId,
                    LogDate = logDate.ToUniversalTime(),
                    LogDateString = logDate.ToString(),
                    EventType = eventType,
                    UserName = userName.CheckNotAvailable(),
                    Message = message,
                    Source = source,
                    IsAudit = true
                };

                LogHelper.Instance.Log($"KioskClientServiceData.AuditEvent - sending request: {ToPrettyJson(request)}");

                var result = await ExecuteAsyncWebRequest<BaseResponse>(new Uri($"{KioskClientServiceBaseUrl}/{_apiPath}/auditevent"), request, "POST", _timeout);

                LogHelper.Instance.Log($"KioskClientServiceData.AuditEvent - response: {result.Response}");

                LogResponse<BaseResponse>($"KioskClientServiceData.AuditEvent", result);


                if (result.Response == null)
                {
                    response.AddError("(E001)", "No response received from KioskClientService");
                    return response;
                }

                response.Success = result.Response.Success;
                response.Errors.AddRange(result.Response.Errors);
                return response;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException("An unhandled exception was raised in KioskClientServiceData.AuditEvent!", ex);
                response.Success = false;
                response.AddError("(E000)", ex.Message);
                return response;
            }
        }

        #endregion

        #region KioskEvents

        /// <summary>
        /// Events are flattened to names and values, serialized, and compressed into a single
        /// string field to keep the payload small.
        /// </summary>
        public async Task<BaseResponse> KioskEvents(
            Guid messageId, 
            long kioskId, 
            DateTime createdOn, 
            IList<KioskEvent> events)
        {
            // kioskId is a long here, while the report methods above take an int. Any exception
            // while building the event list, not only during the web call, ends in the E000
            // response.
            BaseResponse response = new BaseResponse { Success = false };

            try
            {
                // Each KioskEvent is projected into a plain anonymous object, so only the eight
                // listed fields are serialized.
                var kdsEvents = new List<object>();
                events.ForEach(
                    e =>
                    {
                        // Event type and subtype are sent as names from GetName rather than as raw
                        // values.
                        var kdsEvent = new 
                        {
                            EventId = e.Id,
                            EventName = KioskEventType.GetName(e.KioskEventType),
                            EventSubType = KioskEventSubType.GetName(e.KioskEventSubType),
                            IsSuccess = e.Success,
                            EventTime = e.EventTime,
                            Elapsed = e.Elapsed,
                            RelatedId = e.RelatedId,
                            Data = e.Data
                        };
                        kdsEvents.Add(kdsEvent);
                    });
                // With an empty events list, the JSON is "[]" and is still compressed and sent, so
                // the server receives a request with no events.
                var request = new
                {
                    MessageId = messageId,
                    KioskId = kioskId,
                    CreatedOn = createdOn.ToUniversalTime(),
                    CreatedOnString = createdOn.ToString(),
                    EventsJson = JsonConvert.SerializeObject(kdsEvents).CompressString()
                };

                // The logged request holds only the compressed EventsJson string, so the
                // individual events cannot be read from this log line.
                LogHelper.Instance.Log($"KioskClientServiceData.KioskEvents - sending request: {ToPrettyJson(request)}");

                var result = await ExecuteAsyncWebRequest<BaseResponse>(new Uri($"{KioskClientServiceBaseUrl}/{_apiPath}/kioskevents"), request, "POST", _timeout);

                LogHelper.Instance.Log($"KioskClientServiceData.KioskEvents - response: {result.Response}");

                LogResponse<BaseResponse>($"KioskClientServiceData.KioskEvents", result);

                if (result.Response == null)
                {
                    response.AddError("(E001)", "No response received from KioskClientService");
                    return response;
                }

                response.Success = result.Response.Success;
                response.Errors.AddRange(result.Response.Errors);
                return response;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException("An unhandled exception was raised in KioskClientServiceData.KioskEvents!", ex);
                response.Success = false;
                response.AddError("(E000)", ex.Message);
                return response;
            }
        }

        #endregion

        #region KioskFunctionCheck

        /// <summary>
        /// The parameter names differ from the wire names: initTest is sent as InitializationTest
        /// and vendDoor as VendorDoor. The test results are strings passed through unchecked.
        /// </summary>
        public async Task<BaseResponse> KioskFunctionCheck(
            Guid messageId, 
            long kioskId, 
            string userName, 
            DateTime reportTime, 
            string verticalSlot,
            string initTest, 
            string vendDoor, 
            string trackTest, 
            string snapDecode, 
            string touchScreenDriver,
            string cameraDriver)
        {
            BaseResponse response = new BaseResponse { Success = false };

            try
            {
                // One formatted string fills two fields, so FunctionCheckTimeString and
                // ReportTimeString are always identical.
                var reportTimeString = reportTime.ToString();
                // Only FunctionCheckTime carries the UTC instant. There is no UTC ReportTime
                // field, unlike the report methods above.
                var request = new
                {
                    MessageId = messageId,
                    KioskId = kioskId,
                    FunctionCheckTime = reportTime.ToUniversalTime(),
                    FunctionCheckTimeString = reportTimeString,
                    ReportTimeString = reportTimeString,
                    UserName = userName,
                    InitializationTest = initTest,
                    TrackTest = trackTest,
                    VendorDoor = vendDoor,
                    VerticalSlot = verticalSlot,
                    CameraDriver = cameraDriver,
                    SnapDecode = snapDecode,
                    TouchScreenDriver = touchScreenDriver
                };

                LogHelper.Instance.Log($"KioskClientServiceData.KioskFunctionCheck - sending request: {ToPrettyJson(request)}");

                var result = await ExecuteAsyncWebRequest<BaseResponse>(new Uri($"{KioskClientServiceBaseUrl}/{_apiPath}/kioskfunctioncheck"), request, "POST", _timeout);

                LogHelper.Instance.Log($"KioskClientServiceData.KioskFunctionCheck - response: {result.Response}");

                LogResponse<BaseResponse>($"KioskClientServiceData.KioskFunctionCheck", result);

                if (result.Response == null)
                {
                    response.AddError("(E001)", "No response received from KioskClientService");
                    return response;
                }

                response.Success = result.Response.Success;
                response.Errors.AddRange(result.Response.Errors);
                return response;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException("An unhandled exception was raised in KioskClientServiceData.KioskFunctionCheck!", ex);
                response.Success = false;
                response.AddError("(E000)", ex.Message);
                return response;
            }
        }

        #endregion

        #endregion

        #region Private

        /// <summary>
        /// The object is serialized with Newtonsoft first and then reformatted by the string
        /// ToPrettyJson extension. It is used only for log lines, not for the request body.
        /// </summary>
        static string ToPrettyJson(object source) => JsonConvert.SerializeObject(source).ToPrettyJson();

        #region PingDataResponse

        /// <summary>
        /// Adds nothing to BaseResponse except JSON output from ToString. It is used only by the
        /// three report methods, whose replies are logged and then discarded.
        /// </summary>
        class PingDataResponse : BaseResponse
        {
            public override string ToString() => this.ToJson().ToPrettyJson();
        }

        #endregion

        /// <summary>
        /// Joined after KioskClientServiceBaseUrl, so KioskAlert posts to
        /// {base}/api/data/kioskalert. Every method here appends its own endpoint name.
        /// </summary>
        const string _apiPath = "api/data";
        /// <summary>
        /// Applies to every call in this class; the dual endpoints take their timeouts from
        /// configuration instead.
        /// </summary>
        const int _timeout = 10 * 1000; // 10 seconds

		#endregion
	}

    #region KeyExtensions

    /// <summary>
    /// Stops deck-related and merchandise-type statistics from being reported.
    /// </summary>
    static class KeyExtensions
    {
        #region Public

        /// <summary>
        /// Returns true when a statistic should be kept. Example: Uptime gives true, while
        /// DeckCount, qlmdecknumber and MERCHTYPE give false.
        /// </summary>
        public static bool IsNotInFilteredList(this string key)
        {
            // Case-insensitive prefix match: "deckCount" and "DECK1" are both filtered.
            if (key.StartsWith("Deck", true, System.Globalization.CultureInfo.InvariantCulture))
                return false;
            // The name starts with "QLM", so the prefix check above does not catch it.
            if (string.Compare(key, "QLMDeckNumber", true) == 0)
                return false;
            // This is a whole-string match that ignores case under the current culture, unlike the
            // invariant-culture prefix test above. So MerchTypeId, like QLMDeckNumber2, passes the
            // filter.
            if (string.Compare(key, "MerchType", true) == 0)
                return false;
            // Any key that matches none of the three rules is kept.
            return true;
        }

        #endregion
    }

    #endregion
}
