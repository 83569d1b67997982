/*
 * Counts the rental and purchase items waiting in queued messages that belong to the card of the
 * current session. GetPendingCounts walks every message the queue service yields for "Reconcile"
 * and parses its ASCII data into nested dictionaries. It keeps only messages whose card matches
 * the session's track data and tallies unvended movie and game items by group type into a
 * QueuedPendingCounts. When a prerequisite is missing it returns that object with all counts at
 * zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Brarito.Core;
using Brarito.Rental.Services.Session;

namespace Brarito.Rental.Services.Controllers
{
    public class QueueFunctions
    {
        internal static QueuedPendingCounts GetPendingCounts()
        {
            var outputValue = new QueuedPendingCounts();
            var queue = ServiceLocator.Instance.GetService<KioskEngine.ComponentModel.IQueueService>();
            // Having no queue service or no usable track data both yield zero counts rather than
            // an error.
            if (queue == null)
            {
                return outputValue;
            }

            var track = Session.Session.Instance?.TrackData;
            if (track == null || !track.HasValidData())
            {
                return outputValue;
            }

            var encryptedTrack = track as KioskEngine.ComponentModel.TrackData.IEncryptedTrackData;
            var cardHashId = track.CardHashId;
            queue.ForEach(m =>
            {
                var message = Brarito.Core.StringExtensions.ToDictionary(Encoding.ASCII.GetString(m.Data));
                // Messages that lack a CreditCard section can't be tied to a card and are skipped.
                if (!message.ContainsKey("CreditCard"))
                {
                    return;
                }

                var card = (IDictionary<string, object>)message["CreditCard"];
                // For encrypted track data a message is skipped only when its BIN differs from
                // FirstSix and its LastFour also differs from LastFour; matching either one is
                // enough to continue.
                if (encryptedTrack != null)
                {
                    if (!card.ContainsKey("BIN") || string.Compare((string)card["BIN"], encryptedTrack.FirstSix) != 0)
                    {
                        if (!card.ContainsKey("LastFour") || string.Compare((string)card["LastFour"], encryptedTrack.LastFour) != 0)
                        {
                            return;
                        }
                    }
                }

                // This CardId check applies whether or not the track is encrypted, so every
                // counted message has to pass it.
                if (!card.ContainsKey("CardId") || string.Compare((string)card["CardId"], cardHashId) != 0)
                {
                    return;
                }

                if (!message.ContainsKey("ShoppingCart"))
                {
                    return;
                }

                var cart = (IDictionary<string, object>)message["ShoppingCart"];
                var groupList = (ArrayList)cart["Groups"];
                foreach (IDictionary<string, object> group in groupList)
                {
                    if (group.ContainsKey("GroupType") && (Int32)group["GroupType"] == 1) // Rental Group
                    {
                        var groupItems = (ArrayList)group["Items"];
                        foreach (IDictionary<string, object> item in groupItems)
                        {
                            // An item with no VendStatus key is counted; an item with any nonzero
                            // status is skipped.
                            if (item.ContainsKey("VendStatus") && (Int32)item["VendStatus"] != 0)
                            {
                                continue;
                            }

                            // Only single-disc rentals are checked for pricing. An InitialNight of
                            // "0" or "0.0" skips the item, while multi-disc items or items without
                            // a MultiDisc flag are counted whatever their price.
                            if (item.ContainsKey("MultiDisc") && (Boolean)item["MultiDisc"] == false && item.ContainsKey("Pricing"))
                            {
                                var itemRentalPricing = (IDictionary<string, object>)item["Pricing"];
                                if (itemRentalPricing.ContainsKey("InitialNight") && (String.Compare(itemRentalPricing["InitialNight"].ToString(), "0") == 0 || String.Compare(itemRentalPricing["InitialNight"].ToString(), "0.0") == 0))
                                {
                                    continue;
                                }
                            }

                            // ProductFamily is matched case-insensitively, so "movies" also
                            // counts; items of any other family are not counted.
                            if (item.ContainsKey("ProductFamily") && string.Compare((string)item["ProductFamily"], "Movies", true) == 0)
                            {
                                outputValue.MovieRentalCount++;
                            }

                            if (item.ContainsKey("ProductFamily") && string.Compare((string)item["ProductFamily"], "Games", true) == 0)
                            {
                                outputValue.GameRentalCount++;
                            }
                        }
                    }

                    if (group.ContainsKey("GroupType") && (Int32)group["GroupType"] == 2) // Sale Group
                    {
                        var groupItems = (ArrayList)group["Items"];
                        foreach (IDictionary<string, object> item in groupItems)
                        {
                            // Sale items are filtered only by VendStatus, with no pricing check.
                            if (item.ContainsKey("VendStatus") && (Int32)item["VendStatus"] != 0)
                            {
                                continue;
                            }

                            if (item.ContainsKey("ProductFamily") && string.Compare((string)item["ProductFamily"], "Movies", true) == 0)
                            {
                                outputValue.MoviePurchaseCount++;
                            }

                            if (item.ContainsKey("ProductFamily") && string.Compare((string)item["ProductFamily"], "Games", true) == 0)
                            {
                                outputValue.GamePurchaseCount++;
                            }
                        }
                    }
                }
            }, "Reconcile");

            return outputValue;
        }
    }
}
