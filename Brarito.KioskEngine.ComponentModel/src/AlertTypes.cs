namespace Brarito.KioskEngine.ComponentModel
{
    public static class AlertTypes
    {
        /// <summary>
        /// The number the kiosk client service takes for an alert type given as its number's text; 0 for any
        /// other text.
        /// </summary>
        public static int ToAlertTypeNumeric(string alertType)
        {
            return int.TryParse(alertType, out int number) ? number : 0;
        }
    }
}
