/*
 * Code and message pair used in response error lists. Two errors are equal when both fields match,
 * and the hash combines the same two fields so that equality and hashing agree.
 */
using System;
using Newtonsoft.Json;

namespace KioskClientService.API.App
{
    public class Error
    {
        [JsonProperty(Required = Required.DisallowNull)]
        public string Code { get; set; }

        [JsonProperty(Required = Required.DisallowNull)]
        public string Message { get; set; }

        public override bool Equals(object obj)
        {
            if (obj is Error e)
            {
                if (e.Code.Equals(Code) && e.Message.Equals(Message)) return true;
            }

            return false;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Code, Message);
        }
    }
}
