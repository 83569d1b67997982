/*
 * Keeps the reservation files read from a data file store in the DataFiles dictionary, and passes
 * Save and Delete straight through to the store. LoadAll clears the dictionary, then refills it
 * from the store's keys, keeping only entries that the store's Get returns as
 * IReservationDataFile. Save and Delete do not touch DataFiles, so the dictionary stays as last
 * loaded until LoadAll runs again.
 */
using System.Collections.Generic;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model.Reservation.DataFile;

namespace Brarito.Rental.Model.Reservation
{
    /// <summary>
    /// The reservation data files of the file store, keyed by file name (the reference number).
    /// </summary>
    public partial class ReservationDataInstance : IReservationDataInstance
    {
        private readonly IDataFileStoreService _dataFileStoreService;

        public ReservationDataInstance(IDataFileStoreService dataFileStoreService)
        {
            _dataFileStoreService = dataFileStoreService;
        }

        public Dictionary<string, IReservationDataFile> DataFiles { get; } = new Dictionary<string, IReservationDataFile>();

        /// <summary>
        /// Explicit implementation, so it can be called only through an IReservationDataInstance
        /// reference.
        /// </summary>
        void IReservationDataInstance.LoadAll()
        {
            DataFiles.Clear();
            foreach (string key in _dataFileStoreService.GetKeys())
            {
                if (_dataFileStoreService.Get(key, out IReservationDataFile dataFile))
                    DataFiles[key] = dataFile;
            }
        }

        public bool Save(IReservationDataFile reservationDataFile)
        {
            return _dataFileStoreService.Set(reservationDataFile.FileName, reservationDataFile);
        }

        public void Delete(IReservationDataFile reservationDataFile)
        {
            _dataFileStoreService.Delete(reservationDataFile.FileName);
        }
    }
}
