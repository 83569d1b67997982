/*
 * Banner id and name pair listed in pending banner responses.
 */
namespace KioskClientService.API.Models.InstallerModels
{
    public class Banner
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
