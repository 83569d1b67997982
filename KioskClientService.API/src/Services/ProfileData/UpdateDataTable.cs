namespace KioskClientService.API.Services.ProfileData
{
    /// <summary>
    /// What are valid Tables we want to updated?
    /// </summary>
    public enum UpdateDataTable
    {
        /// <summary>
        /// None is 0 and the default; Product is the only real table.
        /// </summary>
        None,
        Product,
    }
}
