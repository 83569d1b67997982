/*
 * Builds a developer detail screen for the product held in the session's browse selection, showing
 * raw product, barcode, genre and one-day pricing data. ConfigureView stops the idle timer, keeps
 * the model built by GetModel in _model and sets it as the view's DataContext. For a title rollup,
 * one detail model is created for the rollup and one for each child product, stored in the model's
 * Products keyed by title type, with the rollup under NotSpecified. The format buttons swap
 * CurrentProduct among those entries, and the close button restarts the idle timer before going
 * back. A custom-price button adds a product to the cart with a one-day pricing record whose
 * InitialNight is replaced by the entered amount.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Cache;
using Brarito.Rental.Model.DataService;
using Brarito.Rental.Model.KioskClientService;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Pricing;
using Brarito.Rental.Services.KioskProduct;
using Brarito.Rental.Services.Session;
using Brarito.Rental.UI.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Brarito.Rental.Services.Controllers
{
	public class TitleDevDetailsController : BaseViewController
	{
		/// <summary>
		/// Holds the model from the most recent ConfigureView; the format handlers read the view's
		/// DataContext instead of this field.
		/// </summary>
		private static TitleDetailDevModel _model;

		public static void ConfigureView()
		{
			FrameworkElement viewUserControl = GetViewUserControl();
			if (viewUserControl != null)
			{
				// The idle timer stays stopped while this screen is open; GoBackAction starts it
				// again.
				StopIdleTimer();
				_model = GetModel();
				viewUserControl.DataContext = _model;
			}
		}

		/// <summary>
		/// The selected product must be a title product, because the direct cast throws an
		/// InvalidCastException for any other type. The button handlers are attached before the
		/// product details are filled in.
		/// </summary>
		public static TitleDetailDevModel GetModel()
		{
			IPricingService service = Brarito.Core.ServiceLocator.Instance.GetService<IPricingService>();
			Brarito.Core.ServiceLocator.Instance.GetService<IStoreManager>();
			TitleDetailDevModel titleDetailDevModel = new TitleDetailDevModel();
			ITitleProduct titleProductObj = (ITitleProduct)Session.Session.Instance.BrowseState.BrowseSelectionSelectedProduct;
			titleDetailDevModel.OnCloseButtonClicked += GoBackAction;
			titleDetailDevModel.OnBlurayButtonClicked += BluRayAction;
			titleDetailDevModel.OnDvdButtonClicked += DVDAction;
			titleDetailDevModel.OnTitleRollupButtonClicked += TitleRollUpAction;
			titleDetailDevModel.OnDigitalButtonClicked += DigitalCodeAction;
			titleDetailDevModel.On4KUhdButtonClicked += FourKUhdAction;
			SetTitleProductDetails(titleDetailDevModel, titleProductObj, service);
			titleDetailDevModel.OnAddProductWithCustomPriceButtonClicked = OnAddProductWithCustomPriceButtonClicked;
			return titleDetailDevModel;
		}

		/// <summary>
		/// Fetches the product by id, takes its one-day pricing record, clones it and replaces
		/// InitialNight on the clone with the entered amount. That record and the product are then
		/// passed to AddProductToCart.
		/// </summary>
		private static void OnAddProductWithCustomPriceButtonClicked(long productId, decimal amount)
		{
			Brarito.Core.ServiceLocator.Instance.GetService<IDataService>().GetProduct(productId, true, out var item);
			ITitleProduct titleProduct = item as ITitleProduct;
			IPricingRecord iPricingRecord = Brarito.Core.ServiceLocator.Instance.GetService<IPricingService>().GetOneDayProductPricingRecord(titleProduct.ProductId).Clone();
			iPricingRecord.InitialNight = amount;
			BrowseFunctions.AddProductToCart(titleProduct, false, iPricingRecord);
		}

		/// <summary>
		/// Stores the main product's detail model in Products and makes it CurrentProduct. A rollup
		/// goes under NotSpecified and any other product under its own title type. For example, a
		/// rollup holding a DVD and a Blu-ray yields the keys NotSpecified, DVD and BluRay, and all
		/// three entries have IsDvd and IsBluRay set to true.
		/// </summary>
		private static void SetTitleProductDetails(TitleDetailDevModel viewModel, ITitleProduct TitleProductObj, IPricingService pricingService)
		{
			TitleProductDetailDevModel titleProductDetailDevModel = CreateTitleProductDetailDevModel(TitleProductObj, pricingService);
			viewModel.Products.Add(TitleProductObj.KioskProductType == KioskProductType.TitleRollup ? TitleType.NotSpecified : TitleProductObj.TitleType, titleProductDetailDevModel);
			viewModel.CurrentProduct = titleProductDetailDevModel;
			// CurrentProduct is the same object as titleProductDetailDevModel, so a rollup sets
			// this back to true below.
			viewModel.CurrentProduct.HasRollup = false;
			if (TitleProductObj is TitleRollupProduct titleRollupProduct)
			{
				// Each format flag is true when at least one child of the rollup has that title
				// type.
				titleProductDetailDevModel.IsDvd = titleRollupProduct.KioskProducts.Where((ITitleProduct b) => b.TitleType == TitleType.DVD).Any();
				titleProductDetailDevModel.IsBluRay = titleRollupProduct.KioskProducts.Where((ITitleProduct b) => b.TitleType == TitleType.BluRay).Any();
				titleProductDetailDevModel.IsDigitalTitle = titleRollupProduct.KioskProducts.Where((ITitleProduct b) => b.TitleType == TitleType.DigitalCode).Any();
				titleProductDetailDevModel.Is4KUhdTitle = titleRollupProduct.KioskProducts.Where((ITitleProduct b) => b.TitleType == TitleType._4kUHD).Any();
				titleProductDetailDevModel.HasRollup = true;
				titleProductDetailDevModel.TitleRollupProductGroupId = titleRollupProduct.ProductGroupId;
				// Each child is cast to the concrete TitleProduct and gets its own detail model,
				// carrying the same rollup-wide format flags as the rollup entry.
				foreach (TitleProduct kioskProduct in titleRollupProduct.KioskProducts)
				{
					TitleProductDetailDevModel titleProductDetailDevModel2 = CreateTitleProductDetailDevModel(kioskProduct, pricingService);
					titleProductDetailDevModel2.HasRollup = true;
					titleProductDetailDevModel2.IsDvd = titleRollupProduct.KioskProducts.Where((ITitleProduct b) => b.TitleType == TitleType.DVD).Any();
					titleProductDetailDevModel2.IsBluRay = titleRollupProduct.KioskProducts.Where((ITitleProduct b) => b.TitleType == TitleType.BluRay).Any();
					titleProductDetailDevModel2.IsDigitalTitle = titleRollupProduct.KioskProducts.Where((ITitleProduct b) => b.TitleType == TitleType.DigitalCode).Any();
					titleProductDetailDevModel2.Is4KUhdTitle = titleRollupProduct.KioskProducts.Where((ITitleProduct b) => b.TitleType == TitleType._4kUHD).Any();
					viewModel.Products.Add(kioskProduct.TitleType, titleProductDetailDevModel2);
				}
			}
			else
			{
				titleProductDetailDevModel.IsDvd = false;
				titleProductDetailDevModel.IsBluRay = false;
				titleProductDetailDevModel.IsDigitalTitle = false;
			}
		}

		/// <summary>
		/// Copies one product's fields into a new detail model and formats them as display strings.
		/// DevTitle joins the id and name, so product 123 named "Heat" gives "123 - Heat".
		/// </summary>
		private static TitleProductDetailDevModel CreateTitleProductDetailDevModel(ITitleProduct TitleProductObj, IPricingService pricingService)
		{
			string productIdText = TitleProductObj.ProductId.ToString();
			string productName = TitleProductObj.ProductName;
			ObservableCollection<BarcodeProduct> barCodes = new ObservableCollection<BarcodeProduct>(TitleProductObj.BarCodeProducts.Values.ToList());
			IPricingRecord pricingRecord = pricingService?.GetOneDayProductPricingRecord(TitleProductObj.ProductId);
			TitleProductDetailDevModel titleProductDetailDevModel = new TitleProductDetailDevModel();
			titleProductDetailDevModel.ProductId = TitleProductObj.ProductId;
			titleProductDetailDevModel.DevTitle = productIdText + " - " + productName;
			titleProductDetailDevModel.ComingSoonDays = TitleProductObj.ComingSoonDays;
			// A null street date becomes DateTime.MinValue and is then shown as an empty string;
			// release date below is handled the same way. Merchandise and sort dates are formatted
			// directly.
			DateTime dateTime = TitleProductObj.NationalStreetDate ?? DateTime.MinValue;
			titleProductDetailDevModel.NationalStreetDate = ((dateTime == DateTime.MinValue) ? string.Empty : dateTime.ToShortDateString());
			titleProductDetailDevModel.BoxOfficeGross = TitleProductObj.BoxOfficeGross;
			titleProductDetailDevModel.ClosedCaptioned = TitleProductObj.ClosedCaptioned;
			titleProductDetailDevModel.SellThruNew = TitleProductObj.SellThruNew;
			titleProductDetailDevModel.ProductTypeId = TitleProductObj.ProductTypeId;
			titleProductDetailDevModel.MerchandiseDate = TitleProductObj.MerchandiseDate.ToShortDateString();
			titleProductDetailDevModel.SortDate = TitleProductObj.SortDate.ToShortDateString();
			dateTime = TitleProductObj.ReleaseDate ?? DateTime.MinValue;
			titleProductDetailDevModel.ReleaseDate = ((dateTime == DateTime.MinValue) ? string.Empty : dateTime.ToShortDateString());
			titleProductDetailDevModel.SellThru = TitleProductObj.SellThru;
			titleProductDetailDevModel.DiscountRestriction = TitleProductObj.DiscountRestriction.ToString();
			// The pricing fields keep their defaults when there is no pricing service or no
			// one-day record for the product.
			if (pricingRecord != null)
			{
				titleProductDetailDevModel.PromoValue = pricingRecord.PromoValue;
				titleProductDetailDevModel.ExtraNight = pricingRecord.ExtraNight;
				titleProductDetailDevModel.ExpirationPrice = pricingRecord.ExpirationPrice;
				titleProductDetailDevModel.InitialNight = pricingRecord.InitialNight;
				titleProductDetailDevModel.PriceSetId = pricingRecord.ProductPricingId.ToString();
				titleProductDetailDevModel.Purchase = pricingRecord.Purchase;
				titleProductDetailDevModel.NonReturn = pricingRecord.NonReturn;
				titleProductDetailDevModel.NonReturnDays = pricingRecord.NonReturnDays;
			}
			titleProductDetailDevModel.GenreIds = TitleProductObj.Genres;
			List<long> genres = TitleProductObj.Genres;
			// Each genre id is shown as "id NAME" in upper case. Enum.Parse on a numeric string
			// also accepts values the enum does not name, so an unnamed id 7 is shown as "7 7".
			foreach (long item in genres)
			{
				titleProductDetailDevModel.GenreList.Add((item + " " + Enum.Parse(typeof(Brarito.Rental.Model.KioskProduct.Genres), item.ToString())?.ToString()).ToUpper());
			}
			titleProductDetailDevModel.IsComingSoon = TitleProductObj.ComingSoon;
			titleProductDetailDevModel.InStock = TitleProductObj.InStock;
			titleProductDetailDevModel.CanBeSold = TitleProductObj.IsSellable;
			titleProductDetailDevModel.ProductFamilyName = TitleProductObj.TitleFamily.ToString();
			titleProductDetailDevModel.ProductTypeName = TitleProductObj.TitleType.ToString();
			titleProductDetailDevModel.IsAvailable = TitleProductObj.IsAvailable;
			titleProductDetailDevModel.ShowOutOfStock = TitleProductObj.ShowOutOfStock;
			titleProductDetailDevModel.Type = TitleProductObj.KioskProductType.ToString();
			titleProductDetailDevModel.BarCodes = barCodes;
			titleProductDetailDevModel.TitleRollupProductGroupId = TitleProductObj.TitleRollupProductGroupId;
			// The area for the custom-price button is shown only for in-stock products, and the
			// button itself starts out collapsed.
			titleProductDetailDevModel.DisplayAddProductWithCustomPriceButtonVisibility = (titleProductDetailDevModel.InStock ? Visibility.Visible : Visibility.Collapsed);
			titleProductDetailDevModel.AddProductWithCustomPriceButtonVisibility = Visibility.Collapsed;
			IBitmapCacheService service = Brarito.Core.ServiceLocator.Instance.GetService<IBitmapCacheService>();
			// The cached bitmap is used only if it is an ImageSource; otherwise ImgFile is null.
			titleProductDetailDevModel.ImgFile = service.GetBitmapImage(TitleProductObj.ImageFile) as ImageSource;
			return titleProductDetailDevModel;
		}

		private static void GoBackAction()
		{
			// Restarts the idle timer that ConfigureView stopped, then leaves the screen.
			BaseViewController.StartIdleTimer(false);
			OrchestrationService.ViewGoBack("go back", false);
		}

		/// <summary>
		/// Each format handler stops the idle timer again and switches CurrentProduct to the entry
		/// for its title type. When there is no entry for that type, the current product stays as
		/// it is.
		/// </summary>
		private static void DVDAction()
		{
			StopIdleTimer();
			TitleDetailDevModel titleDetailDevModel = GetViewUserControl().DataContext as TitleDetailDevModel;
			if (titleDetailDevModel.Products.ContainsKey(TitleType.DVD))
			{
				titleDetailDevModel.CurrentProduct = titleDetailDevModel.Products[TitleType.DVD];
			}
		}

		/// <summary>
		/// The rollup's own entry is stored under NotSpecified, so this handler switches back to
		/// the rollup.
		/// </summary>
		private static void TitleRollUpAction()
		{
			StopIdleTimer();
			TitleDetailDevModel titleDetailDevModel = GetViewUserControl().DataContext as TitleDetailDevModel;
			if (titleDetailDevModel.Products.ContainsKey(TitleType.NotSpecified))
			{
				titleDetailDevModel.CurrentProduct = titleDetailDevModel.Products[TitleType.NotSpecified];
			}
		}

		private static void DigitalCodeAction()
		{
			StopIdleTimer();
			TitleDetailDevModel titleDetailDevModel = GetViewUserControl().DataContext as TitleDetailDevModel;
			if (titleDetailDevModel.Products.ContainsKey(TitleType.DigitalCode))
			{
				titleDetailDevModel.CurrentProduct = titleDetailDevModel.Products[TitleType.DigitalCode];
			}
		}

		private static void BluRayAction()
		{
			StopIdleTimer();
			TitleDetailDevModel titleDetailDevModel = GetViewUserControl().DataContext as TitleDetailDevModel;
			if (titleDetailDevModel.Products.ContainsKey(TitleType.BluRay))
			{
				titleDetailDevModel.CurrentProduct = titleDetailDevModel.Products[TitleType.BluRay];
			}
		}

		private static void FourKUhdAction()
		{
			StopIdleTimer();
			TitleDetailDevModel titleDetailDevModel = GetViewUserControl().DataContext as TitleDetailDevModel;
			if (titleDetailDevModel.Products.ContainsKey(TitleType._4kUHD))
			{
				titleDetailDevModel.CurrentProduct = titleDetailDevModel.Products[TitleType._4kUHD];
			}
		}
	}
}
