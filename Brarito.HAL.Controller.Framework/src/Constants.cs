/*
 * Holds the fixed strings and numbers shared across the controller framework: inventory tokens,
 * store key paths, counter names, the read timeout, motion query codes and legacy file paths.
 * Everything here is a compile-time constant except IsKnownInventoryToken, which checks an id
 * against three of the inventory tokens.
 */
namespace Brarito.HAL.Controller.Framework
{
    public static class Constants
    {
        /// <summary>
        /// Returns true when id equals "UNKNOWN", "brarito" or "EMPTY" ignoring case, so "empty"
        /// also matches. These are the same texts as Inventory.Unknown, Inventory.Backwards and
        /// Inventory.Empty but written as separate literals, so editing those constants does not
        /// change this check. The Duplicate and out-of-range tokens are not matched, and a null id
        /// returns false.
        /// </summary>
        public static bool IsKnownInventoryToken( string id )
        {
            return string.Compare( id, "UNKNOWN", true ) == 0 || 
                string.Compare( id, "brarito", true ) == 0 || 
                string.Compare( id, "EMPTY", true ) == 0;
        }

        public static class PersistentState
        {
            public const string BaseKey = "SOFTWARE\\Brarito\\HAL";
            /// <summary>
            /// StateKey spells out BaseKey plus a State segment as its own literal instead of
            /// building on BaseKey, so any change to BaseKey must be repeated here.
            /// </summary>
            public const string StateKey = "SOFTWARE\\Brarito\\HAL\\State";
            public const string StoreKey = "SOFTWARE\\Brarito\\REDS\\Kiosk Engine\\Store";

            internal const string Emulated = "Emulated";
            internal const string Live = "Live";
        }

        /// <summary>
        /// These names are the Name column of the counters table and the keys CounterManager looks
        /// up. CounterManager inserts a missing name with value 0 on first Find, Increment,
        /// Decrement or Reset, so renaming a constant starts a fresh counter instead of keeping the
        /// old count.
        /// </summary>
        public static class CounterNames
        {
            public const string CorrectedCommErrorsCounter = "MCCorrectedCommErrors";
            public const string UnCorrectedCommErrorsCounter = "MCUnCorrectedCommErrors";
            public const string MotionControlCommCounter = "MCCommFailures";
            public const string CameraCaptureFailureCounter = "CameraCaptureFailures";
            public const string EmptyOrStuckCounter = "EmptyOrStuckCount";
            public const string QuickReturnAttention = "QuickReturnAttention";
            public const string QuickReturnNoInsertDisk = "QuickReturnNoInsertDisk";
            public const string QuickReturnSuccessful = "QuickReturnSuccessful";
            public const string AggressivePutSuccessCounter = "AggressivePutSuccesses";
            public const string AggressivePutFailuresCounter = "AggressivePutFailures";
            public const string TrackOpenTimeout = "TrackOpenTimeout";
            public const string TrackCloseTimeout = "TrackCloseTimeout";
            public const string GripperExtendTimeout = "GripperExtendTimeout";
            public const string GripperRetractTimeout = "GripperRetractTimeout";
            public const string FingerRentTimeout = "FingerRentTimeout";
            public const string FingerOpenTimeout = "FingerOpenTimeout";
            public const string FingerCloseTimeout = "FingerCloseTimeout";
            public const string VendDoorRentTimeout = "VendDoorRentTimeout";
            public const string VendDoorCloseTimeout = "VendDoorCloseTimeout";
            public const string QlmEngageTimeout = "QlmEngageTimeout";
            public const string QlmDisengageTimeout = "QlmDisengageTimeout";
            public const string IceQubeResetFailures = "IceQubeResetFailures";
            public const string HomeYOnInventoryError = "HomeYOnInventoryError";
            public const string ReturnCameraFailures = "ReturnCameraFailures";
        }

        /// <summary>
        /// The timeout is in milliseconds, so 5000 means a five-second wait.
        /// </summary>
        public static class Communications
        {
            /// <summary>
            /// The number of milliseconds to wait for a read operation before we decide the board is
            /// not responsive.
            /// </summary>
            public const int ReadTimeOutInMilliSeconds = 5000;
        }

        public static class Inventory
        {
            public const string Empty = "EMPTY";
            public const string Unknown = "UNKNOWN";
            public const string Duplicate = "(DUPLICATE)";
            public const string Backwards = "brarito";
            public const string DeckOutOfRange = "DECK OUT OF RANGE";
            public const string SlotOutOfRange = "SLOT OUT OF RANGE";
        }

        public static class MoveConstants
        {
            public const string CurrentXPosition = "EX";
            public const string CurrentYPosition = "PY";
        }

        /// <summary>
        /// Constants related to the GetAMovie legacy
        /// </summary>
        public static class GetAMovieLegacyFiles
        {
            public const string SystemData = @"C:\gamp\SystemData.dat";
            public const string SlotData = @"C:\gamp\SlotData.dat";
        }
    }
}
