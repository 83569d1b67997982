/*
 * Returns block list rows for two patterns, a nullable version date, and checks for a new file.
 */
using System;
using System.Collections.Generic;

namespace Brarito.Rental.Model
{
    public interface IBlockListData
    {
        IEnumerable<BlackList> GetBlackList(string pattern1, string pattern2);

        DateTime? GetVersion();

        void CheckForNewFile();
    }
}
