/*
 * Request body naming the id of the kiosk session to create.
 */
using System;

namespace KioskClientService.API.Services.Session
{
    public class CreateKioskSessionRequest
    {
        public Guid KioskSessionId { get; set; }
    }
}
