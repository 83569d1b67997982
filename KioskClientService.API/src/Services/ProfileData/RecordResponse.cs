namespace KioskClientService.API.Services.ProfileData
{
    /// <summary>
    /// One record of a data update: its id, hash, JSON data and what happened to it.
    /// </summary>
    public class RecordResponse
    {
        public long Id { get; set; }
        public string Hash { get; set; }
        public string Data { get; set; }
        public DataUpdateRecordStatus RecordStatus { get; set; }
    }
}
