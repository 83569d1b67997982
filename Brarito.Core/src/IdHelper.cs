using System;
using System.Linq;

namespace Brarito.Core
{
    public static class IdHelper
    {
        private static readonly Random Random = new Random();

        /// <summary>
        /// A string of length characters drawn at random from characters.
        /// </summary>
        public static string GeneratePseudoUniqueId(int length, string characters)
        {
            lock (Random)
            {
                return new string(Enumerable.Range(0, length).Select(i => characters[Random.Next(characters.Length)]).ToArray());
            }
        }
    }
}
