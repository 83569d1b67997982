using System.Collections.Generic;

namespace Brarito.Rental.Model
{
    /// <summary>
    /// Masks personal data before it is logged. The counts give how many leading and trailing
    /// characters stay readable.
    /// </summary>
    public interface IObfuscationService
    {
        string ObfuscateStringData(string data, int unmaskedStart, int unmaskedEnd = 0);

        string ObfuscateNumericData(string data, int unmaskedStart, int unmaskedEnd = 0);

        string ObfuscateMessageData(string data, char maskCharacter);

        void ObfuscateDictionary(Dictionary<string, object> data);
    }
}
