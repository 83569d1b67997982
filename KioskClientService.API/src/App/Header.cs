/*
 * Key and value pair that HttpService adds to the headers of an outgoing request.
 */
namespace KioskClientService.API.App
{
    public class Header
    {
        public string Key { get; set; }
        public string Value { get; set; }
        public Header(string key, string value)
        {
            Key = key;
            Value = value;
        }
    }

}
