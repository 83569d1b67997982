/*
 * The email and password body that VistarDashboardClient.Authenticate posts to "session".
 */
namespace KioskClientService.API.Vistar
{
    public class VistarAuthenticateRequest
    {
        public string email { get; set; }
        public string password { get; set; }
    }
}
