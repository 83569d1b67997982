namespace KioskClientService.API.Services.ProxyApi
{
    public enum PeriodUnit
    {
        /// <summary>
        /// Positional values: Day is 0 and the default, and Error is 3.
        /// </summary>
        Day,
        Month,
        Year,
        Error,
    }
}
