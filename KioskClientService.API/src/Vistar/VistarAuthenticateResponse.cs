/*
 * The account details Vistar returns after authentication. The snake_case property names match the
 * JSON fields, so a default serializer binds them without renaming.
 */
using System.Collections.Generic;

namespace KioskClientService.API.Vistar
{
    public class VistarAuthenticateResponse
    {
        public string username { get; set; }
        public bool is_buyer { get; set; }
        /// <summary>
        /// Maps each ability key to a list of strings. It stays null if the reply omits the field.
        /// </summary>
        public Dictionary<string,List<string>> abilities { get; set; }
        public string public_id { get; set; }
        public string name { get; set; }
        public string locale { get; set; }
        public string country { get; set; }
        public decimal client_fee_bp { get; set; }
        public string id { get; set; }
        public string currency { get; set; }
        public bool is_admin { get; set; }
        public bool is_seller { get; set; }
        public string homepage { get; set; }
        public string email { get; set; }
        public bool screen_count_enabled { get; set; }
        public string account_email { get; set; }
    }
}
