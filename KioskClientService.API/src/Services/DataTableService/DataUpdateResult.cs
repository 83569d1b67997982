/*
 * Holds two flags: overall success and whether the table file was updated.
 */
namespace KioskClientService.API.Services.DataTableService
{
    public class DataUpdateResult
    {
        public bool Success { get; set; }

        public bool TableFileUpdated { get; set; } 
    }
}
