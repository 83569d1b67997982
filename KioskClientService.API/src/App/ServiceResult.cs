/*
 * Success flag and error list returned by services; the exception constructor turns a failure into
 * a single error.
 */
using System;
using System.Collections.Generic;

namespace KioskClientService.API.App
{
    public class ServiceResult
    {
        public List<Error> Errors { get; set; } = new List<Error>();

        public ServiceResult(bool success)
        {
            this.Success = success;
        }

        public ServiceResult(Exception exception, string errorMessage)
        {
            this.Success = false;

            var message = errorMessage;
            // Includes only one level of inner exception, e.g. "Save failed, Exception: Timeout,
            // Inner: Socket closed", stored under code "Error".
            message += ", Exception: " + exception.Message;
            if (exception.InnerException != null)
            {
                message += ", Inner: " + exception.InnerException.Message;
            }

            this.Errors.Add(new Error()
            {
                Code = "Error",
                Message = message
            });
        }

        public bool Success { get; set; }

    }
}
