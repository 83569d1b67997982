/*
 * Groups string constants into nested classes: message names, relative API paths under the
 * api/KioskData/ prefix, and custom request header keys. Each message name matches the last
 * segment of the API path with the same member name.
 */
namespace Brarito.KioskDataServices.Proxy.ComponentModel
{
    public class Constants
    {
        public class Messages
        {
            public const string AddKioskSession = "AddKioskSession";
            public const string AddKioskSessionJson = "AddKioskSessionJson";
        }

        public class ApiUrls
        {
            public const string AddKioskSession = "api/KioskData/AddKioskSession";
            public const string AddKioskSessionJson = "api/KioskData/AddKioskSessionJson";
        }

        public class RequestHeaderKeys
        {
            /// <summary>
            /// These header keys are lowercase with an x- prefix, and HTTP matches header names
            /// without regard to case.
            /// </summary>
            public const string BraritoKioskId = "x-brarito-kioskid";
            public const string BraritoActivityId = "x-brarito-activityid";
        }
    }
}
