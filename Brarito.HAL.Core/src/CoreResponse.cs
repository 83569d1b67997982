/*
 * Holds the result of a board command as text, with error and timeout flags and factories for
 * error and emulated results.
 */
namespace Brarito.HAL.Core
{
    public class CoreResponse
    {
        public bool CommunicationError { get; set; }

        public bool TimedOut { get; set; }

        public string OpCodeResponse { get; set; }

        public string CommErrorDiagnostic { get; set; }

        /// <summary>
        /// The board answers its inputs as a run of 0/1 digits; bit n is the n-th digit (from 0).
        /// </summary>
        public bool IsBitSet(int bit)
        {
            if (OpCodeResponse == null)
                return false;
            foreach (char c in OpCodeResponse)
            {
                // Non-digit characters are skipped, so "1 0 1" and "101" read alike: bit 2 of
                // either is true.
                if (!char.IsDigit(c))
                    continue;
                if (bit-- == 0)
                    return c == '1';
            }
            // A bit past the last digit, or a negative bit, reads as false.
            return false;
        }

        public static CoreResponse MakeErrorResponse()
        {
            // Sets both flags, so a caller checking either one sees the failure.
            return new CoreResponse { CommunicationError = true, TimedOut = true };
        }

        public static CoreResponse MakeEmulated(bool timedOut)
        {
            // The text is empty, so IsBitSet returns false for every bit.
            return new CoreResponse { TimedOut = timedOut, OpCodeResponse = string.Empty };
        }
    }
}
