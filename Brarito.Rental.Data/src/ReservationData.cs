/*
 * Sets up a file-backed store for reservations in a Reservations folder under a base data path.
 * Each LoadData call builds a new instance on that same store service and has it load everything.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Model.Reservation;
using System.IO;

namespace Brarito.Rental.Data
{
    public class ReservationData : IReservationData
    {
        /// <summary>
        /// The constructor passes literal values that match these constants, so a change to one
        /// needs the same change to the other.
        /// </summary>
        public class Constants
        {
            public const string DataStoreName = "Reservation Data Store";
            public const string ReservationFolderName = "Reservations";
            public const string ExtensionName = "dat";
            public const string CorruptFileExtensionName = "corrupt_dat";
        }

        private IDataFileStoreService _dataFileStoreService;
        private string _dataPath;

        /// <summary>
        /// Path.Combine joins the base path and the folder name, for example a base of "data" gives
        /// "data/Reservations" on a forward-slash system.
        /// </summary>
        public ReservationData(string baseDataPath)
        {
            this._dataPath = Path.Combine(baseDataPath, "Reservations");

            _dataFileStoreService = new DataFileStoreService();

            // Initialize
            _dataFileStoreService.Initialize(
                "Reservation Data Store",
                this._dataPath,
                "dat",
                "corrupt_dat",
                true);
        }

        /// <summary>
        /// Every call makes a new instance and loads everything again, so repeated calls reread the
        /// store rather than reuse earlier results.
        /// </summary>
        public IReservationDataInstance LoadData()
        {
            ReservationDataInstance result = new ReservationDataInstance(_dataFileStoreService);
            ((IReservationDataInstance)result).LoadAll();
            return result;
        }
    }
}
