/*
 * Input for a promotion code check: a non-default message id, a kiosk id from 1 to int.MaxValue,
 * and a required code of 2 to 24 characters.
 */
using KioskClientService.API.Validation;
using System;
using System.ComponentModel.DataAnnotations;

namespace KioskClientService.API.Services.Promotion
{
    public class PromotionCodeValidationPayload
    {
        [NotDefault]
        public Guid MessageId { get; set; }
        [Range(1, int.MaxValue, ErrorMessage = "{0} is not within the valid range of {1} and {2}")]
        public long KioskId { get; set; }
        [Required, StringLength(24, MinimumLength = 2)]
        public string Code { get; set; }
    }
}
