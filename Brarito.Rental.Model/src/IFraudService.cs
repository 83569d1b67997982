/*
 * Exposes switches for IR scanning and fraud images and the title formats included in or excluded
 * from fraud handling. It also declares calls that add barcodes to fraud statistics and clean the
 * image folder.
 */
using System.Collections.Generic;
using Brarito.Rental.Model.KioskProduct;

namespace Brarito.Rental.Model
{
    public interface IFraudService
    {
        bool HardwareSupportsIRScan { get; }

        bool IsIRSecurityEnabled { get; }

        bool IsFraudImageEnabled { get; }

        IEnumerable<TitleType> FraudPaperExcludedFormats { get; }

        IEnumerable<TitleType> FraudPeelIncludeFormats { get; }

        void AddToFraudStatistics(string fraudBarcodes);

        void CleanImageFolder();
    }
}
