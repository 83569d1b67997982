/*
 * Holds two alert subtype names as string constants, each equal to its own field name.
 */
namespace Brarito.Rental.Services.KioskHealth
{
    public static class AlertSubTypes
    {
        public const string MultipleTechnicalFallbackTransactions = "MultipleTechnicalFallbackTransactions";
        public const string EMVReaderDisconnectAlertVelocityReached = "EMVReaderDisconnectAlertVelocityReached";
    }
}
