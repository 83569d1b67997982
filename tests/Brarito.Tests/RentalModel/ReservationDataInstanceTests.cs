/*
 * Round-trips one reservation through the conversion helpers and a DataFileStoreService in a temp
 * folder. The reservation is converted to a data file and saved, then loaded by a second
 * ReservationDataInstance over the same store and converted back. Its card hash, total, reserved
 * disc and card id must all survive the round trip.
 */
using System;
using System.IO;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Model.Reservation;
using Brarito.Rental.Model.Reservation.DataFile;
using Brarito.Rental.Model.ShoppingCart;
using Xunit;

namespace Brarito.Tests.RentalModel
{
    public class ReservationDataInstanceTests
    {
        [Fact]
        public void SavedReservationIsReadBackAfterReload()
        {
            string path = Path.Combine(Path.GetTempPath(), "resv-" + Guid.NewGuid().ToString("N"));
            IDataFileStoreService store = new DataFileStoreService();
            store.Initialize("Reservation Data Store", path, "dat", "corrupt_dat", true);
            var details = new ReservationDetails { ReferenceNumber = "123", GrandTotal = 4.28m, AuthorizeAtPickup = true };
            details.ReservedTitles.Add(new ReservedTitle { TitleId = 77, Action = RentalShoppingCartItemAction.Rent, Barcode = "B1", Price = 2m });
            details.CreditCardIds.Add("hash");
            var reservation = new Reservation { Id = Guid.NewGuid(), HashedCardId = "card", ReferenceNumber = "123", ReservationDetails = details };

            Assert.True(new ReservationDataInstance(store).Save(ReservationDataInstance.Conversions.ConvertToReservationDataFile(reservation)));
            // A new instance over the same store, so the data it reads must come from the saved
            // file rather than from the first instance.
            IReservationDataInstance reloaded = new ReservationDataInstance(store);
            reloaded.LoadAll();

            // LoadAll keys DataFiles by reference number, so the saved file is found under 123.
            IReservation read = ReservationDataInstance.Conversions.ConvertToReservation((ReservationDataFile_V002)reloaded.DataFiles["123"]);
            Assert.Equal("card", read.HashedCardId);
            Assert.Equal(4.28m, read.ReservationDetails.GrandTotal);
            Assert.Equal("B1", Assert.Single(read.ReservationDetails.ReservedTitles).Barcode);
            Assert.Equal("hash", Assert.Single(read.ReservationDetails.CreditCardIds));
            Directory.Delete(path, true);
        }
    }
}
