namespace DeviceService.ComponentModel.Requests
{
    /// <summary>
    /// Status is the posted body; ApiUrl and ApiKey say where to post it and the bearer key to send.
    /// </summary>
    public class RebootStatusRequest
    {
        public string ApiUrl { get; set; }
        public string ApiKey { get; set; }
        public object Status { get; set; }
    }
}
