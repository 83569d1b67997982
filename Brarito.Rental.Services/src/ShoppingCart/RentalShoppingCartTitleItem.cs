/*
 * Wraps a title product as a rental shopping cart line item. Catalog properties such as id, type,
 * rating, dates, disc number and price read through to the wrapped product on every access, so
 * they reflect its current values. Cart-specific state such as source type, status, barcode, offer
 * code, pricing and loyalty records is kept in settable properties on the item itself.
 */
using System;
using System.Collections.Generic;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Loyalty;
using Brarito.Rental.Model.Pricing;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.Services.KioskProduct;

namespace Brarito.Rental.Services.ShoppingCart
{
    public class RentalShoppingCartTitleItem : BaseRentalShoppingCartItem, IRentalShoppingCartTitleItem
    {
        private ITitleProduct _titleProduct;
        /// <summary>
        /// Starts empty so Genres never returns null; the list is handed out by reference, so
        /// callers that add genres change this item's list directly.
        /// </summary>
        private List<Genres> _genres = new List<Genres>();

        public RentalShoppingCartTitleItem(ITitleProduct titleProduct)
        {
            this._titleProduct = titleProduct;
        }

        public long ProductId => this._titleProduct.ProductId;

        public long TitleRollupProductGroupId => this._titleProduct.TitleRollupProductGroupId;

        public TitleType TitleType => this._titleProduct.TitleType;

        /// <summary>
        /// A missing rating id becomes 0 before the cast, so an unrated product maps to the Ratings
        /// value 0.
        /// </summary>
        public Ratings Rating => (Ratings)this._titleProduct.RatingId.GetValueOrDefault();

        public DateTime MerchandiseDate => this._titleProduct.MerchandiseDate;

        public List<Genres> Genres => this._genres;

        public TitleFamily TitleFamily => this._titleProduct.TitleFamily;

        public ItemSourceType SourceType { get; set; }

        /// <summary>
        /// True for an MDVProduct, or when the disc number is above 1; a null disc number counts as
        /// 0, so DiscNumber 2 gives true while null or 1 gives false for other product types.
        /// </summary>
        public bool MultiDisc => this._titleProduct is MDVProduct || this.DiscNumber.GetValueOrDefault() > 1;

        public int? DiscNumber => this._titleProduct.DiscNumber;

        public string OfferCode { get; set; }

        public string TivoQueryId { get; set; }

        public List<string> PersonalizationTitleTags { get; set; }

        public decimal PurchasePrice => this._titleProduct.PurchasePrice;

        public string SortName => this._titleProduct.SortName;

        public LineItemStatus Status { get; set; }

        public string Barcode { get; set; }

        public IPricingRecord PricingRecord { get; set; }

        public ILoyaltyPointsRecord LoyaltyPointsRecord { get; set; }

        public ITitleProduct TitleProduct => this._titleProduct;

        /// <summary>
        /// Unlike the other read-through properties, this one checks for a null product and reports
        /// false rather than dereferencing it.
        /// </summary>
        public bool HasDeal => this._titleProduct != null && this._titleProduct.HasDeal;

        public bool IsBraritoPlusFreeOneNightRental { get; set; }

        public int RentalPosition { get; set; }

        /// <summary>
        /// Builds a one-line diagnostic string of fourteen fields, mixing this item's values with
        /// inherited ones such as Action, Sequence, Price and Quantity.
        /// </summary>
        public override string ToString() => string.Format("ProductId: {0}, Title Type: {1}, Rating: {2}, Merchandise Date: {3}, Title Family: {4}, Action: {5}, Sequence: {6}, Source Type: {7}, MultiDisc: {8}, Price: {9}, Sort Name: {10}, Status: {11}, Barcode: {12}, Quantity: {13}", (object)this.ProductId, (object)this.TitleType, (object)this.Rating, (object)this.MerchandiseDate, (object)this.TitleFamily, (object)this.Action, (object)this.Sequence, (object)this.SourceType, (object)this.MultiDisc, (object)this.Price, (object)this.SortName, (object)this.Status, (object)this.Barcode, (object)this.Quantity);
    }
}
