/*
 * A state with a short id and a description.
 */
namespace KioskClientService.API.Models.InstallerModels
{
    public class State
    {
        /// <summary>
        /// Typed as short, so ids range from -32768 to 32767.
        /// </summary>
        public short Id { get; set; }

        public string Description { get; set; }
    }                   
}
