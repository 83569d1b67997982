/*
 * Turns rental model objects into flat product records for analytics events, with one
 * ToProductData overload per source type, and defines small data types for name/value pairs,
 * offers and recommendation results. Each record's DataType is set by its constructor, so it is
 * right however the record is built.
 */
using System.Collections.Generic;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.ShoppingCart;

namespace Brarito.Rental.Model.Analytics
{
	/// <summary>
	/// A product as recorded with an analytics event; null products give null data.
	/// </summary>
	public class ProductData : AnalyticsData
	{
		public ProductData()
		{
			DataType = "Product";
		}

		public long ProductId { get; set; }
		public string ProductName { get; set; }
		public string TitleType { get; set; }
		public string Action { get; set; }
		public decimal? Price { get; set; }

		public static ProductData ToProductData(ITitleProduct titleProduct)
		{
			return titleProduct == null ? null : new ProductData { ProductId = titleProduct.ProductId, ProductName = titleProduct.ProductName, TitleType = titleProduct.TitleType.ToString() };
		}

		public static ProductData ToProductData(ITitleRollupProduct titleRollupProduct)
		{
			// The rollup's group id fills ProductId, and TitleType stays null.
			return titleRollupProduct == null ? null : new ProductData { ProductId = titleRollupProduct.TitleRollupProductGroupId, ProductName = titleRollupProduct.ProductName };
		}

		public static ProductData ToProductData(IRentalShoppingCartTitleItem item)
		{
			// The name comes from the linked title product and is null when that product is
			// missing; Action and TitleType are enum names taken through ToString.
			return item == null ? null : new ProductData { ProductId = item.ProductId, ProductName = item.TitleProduct?.ProductName, TitleType = item.TitleType.ToString(), Action = item.Action.ToString(), Price = item.Price };
		}

		public static ProductData ToProductData(IBaseRentalShoppingCartItem item)
		{
			// A title item is handed to the title-item overload; any other item keeps ProductId 0
			// and gets a name only when it is a subscription item with a product.
			if (item is IRentalShoppingCartTitleItem titleItem)
				return ToProductData(titleItem);
			return item == null ? null : new ProductData { ProductName = (item as IRentalShoppingCartSubscriptionItem)?.SubscriptionProduct?.ProductName, Action = item.Action.ToString(), Price = item.Price };
		}

		public static ProductData ToProductData(ISubscriptionProduct subscriptionProduct)
		{
			// A subscription product has no id here, so ProductId stays 0.
			return subscriptionProduct == null ? null : new ProductData { ProductName = subscriptionProduct.ProductName, Price = subscriptionProduct.Price };
		}

		/// <summary>
		/// A product known only by its product group id.
		/// </summary>
		public static ProductData ToProductData(long productGroupId)
		{
			// Unlike the other overloads, this one has nothing to null-check; every other field
			// keeps its default.
			return new ProductData { ProductId = productGroupId };
		}
	}

	public class NameValueData : AnalyticsData
	{
		public NameValueData(string name, string value)
		{
			DataType = "NameValue";
			Name = name;
			Value = value;
		}

		public string Name { get; set; }
		public string Value { get; set; }
	}

	public class OfferData : AnalyticsData
	{
		public OfferData(string discountType, string code, decimal? amount)
		{
			DataType = "Offer";
			DiscountType = discountType;
			Code = code;
			Amount = amount;
		}

		public string DiscountType { get; set; }
		public string Code { get; set; }
		public decimal? Amount { get; set; }
	}

	/// <summary>
	/// Whether the pickup recommendations flow ran, with the products it recommended.
	/// </summary>
	public class ROPRecommendedProducts : AnalyticsData
	{
		public ROPRecommendedProducts()
		{
			DataType = "ROPRecommendedProducts";
		}

		public bool RecommendationsFlow { get; set; }
		/// <summary>
		/// RecommendedProducts starts as null, not as an empty list, until it is set.
		/// </summary>
		public List<ProductData> RecommendedProducts { get; set; }
	}
}
