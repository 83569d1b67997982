/*
 * Checks small rules of the rental model: comparing price sets, cloning price records, mapping
 * title formats to families, rating equivalents and whether a subscription is active.
 */
using System;
using System.Collections.Generic;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Personalization;
using Brarito.Rental.Model.Pricing;
using Xunit;

namespace Brarito.Tests.RentalModel
{
    public class RentalModelRulesTests
    {
        /// <summary>
        /// Builds a price set whose only variable is the DVD movie initial-night price, so two sets
        /// differ exactly when their arguments do.
        /// </summary>
        private static PricingSet DefaultSet(decimal dvdNight)
        {
            return new PricingSet
            {
                PriceSetId = "1",
                PriceRecords = new List<IPricingRecord>
                {
                    new PricingRecord { TitleFamily = TitleFamily.Movie, TitleType = TitleType.DVD, InitialNight = dvdNight, NonReturnDays = 16, PriceSetId = 1 },
                    new PricingRecord { TitleFamily = TitleFamily.Game, TitleType = TitleType.Unknown, InitialNight = 3.50m, PriceSetId = 1 }
                }
            };
        }

        [Fact]
        public void PriceSetReloadSeesAChangeOnlyWhenAPriceDiffers()
        {
            Assert.True(DefaultSet(2.25m).IsEqual(DefaultSet(2.25m)));
            // 2.25 against 2.36 changes one record's InitialNight, which must make IsEqual false.
            Assert.False(DefaultSet(2.25m).IsEqual(DefaultSet(2.36m)));
        }

        [Fact]
        public void ClonedRecordCanBeTaxAdjustedWithoutChangingTheSet()
        {
            var set = DefaultSet(2.25m);
            // Clone must give an independent record: setting its InitialNight to 2.43 leaves the
            // set's record at 2.25.
            var clone = set.PriceRecords[0].Clone();
            clone.InitialNight = 2.43m;
            Assert.Equal(2.25m, set.PriceRecords[0].InitialNight);
        }

        [Fact]
        public void FormatsBelongToTheirFamilyUnderEitherName()
        {
            // BRD is expected to map to TitleFamily.Movies, whereas the pricing records above use
            // Movie.
            Assert.Equal(TitleFamily.Movies, TitleType.BRD.ToFamily());
            Assert.Equal(TitleFamily.Game, TitleType.PS4.ToFamily());
            Assert.Equal(TitleFamily.Unknown, TitleType.Merchandise.ToFamily());
        }

        [Fact]
        public void ComingSoonRatingCapKnowsOnlyMpaaRatings()
        {
            // NR has no equivalent and maps to Unknown; PG must rank no higher than R.
            Assert.Equal(Ratings.Unknown, Ratings.NR.GetMPAARatingEquivalent());
            Assert.True(Ratings.PG.GetMPAARatingEquivalent() <= Ratings.R.GetMPAARatingEquivalent());
        }

        [Fact]
        public void EndedStarzSubscriptionIsNotActive()
        {
            var data = new SubscriptionData();
            // An entry whose EndDate is a day in the past does not count, but adding one with no
            // EndDate makes HasActiveStarzSubscription true.
            data.ExistingSubscriptions.Add(new ExistingSubscription { SubscriptionId = "STARZ_OFFER_1", EndDate = DateTime.UtcNow.AddDays(-1) });
            Assert.False(data.HasActiveStarzSubscription);
            data.ExistingSubscriptions.Add(new ExistingSubscription { SubscriptionId = "STARZ_OFFER_2" });
            Assert.True(data.HasActiveStarzSubscription);
        }
    }
}
