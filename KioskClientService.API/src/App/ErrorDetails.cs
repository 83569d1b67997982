using Newtonsoft.Json;

namespace KioskClientService.API.App
{
    /// <summary>
    /// Body written by ExceptionMiddleware; ToString gives indented JSON with StatusCode and
    /// Message.
    /// </summary>
    public class ErrorDetails
    {
        public int StatusCode { get; set; }
        public string Message { get; set; }

        /// <summary>
        /// This will return the serializable representation of the Exception object
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
    }
}
