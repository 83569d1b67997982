/*
 * Loads campaign content for the kiosk from configuration flags and the kiosk client service,
 * caches it and serves it from memory. The constructor calls LoadCampaign, so creating an instance
 * makes blocking requests. Later calls to LoadCampaign replace the cached flags and details. The
 * getters return whatever the last load cached, and the start-screen helpers pick typed controls
 * out of it.
 */
using Newtonsoft.Json;
using Brarito.Core;
using Brarito.Rental.Model;
using Brarito.Rental.Model.KioskClientService.Campaign;
using Brarito.Rental.Services.App;
using Brarito.Rental.Services.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;

namespace Brarito.Rental.Services.KioskClientService.Campaign
{
  public class KioskClientServiceCampaign : BaseKioskClientService, IKioskClientServiceCampaign
  {
    private const string _controllerPrefix = "api/campaign";
    private bool _enableInCart;
    private bool _showStartScreen;
    private int _loadCampaignTimerDuration;
    private KioskInCartDetails _inCart;
    private KioskStartScreenDetails _startScreen;

    public KioskClientServiceCampaign()
    {
      this.LoadCampaign();
    }

    public bool EnableInCart
    {
      get
      {
        return this._enableInCart;
      }
    }

    public bool ShowStartScreen
    {
      get
      {
        return this._showStartScreen;
      }
    }

    public int LoadCampaignTimerDuration
    {
      get
      {
        return this._loadCampaignTimerDuration;
      }
    }

    public void LoadCampaign()
    {
      LogHelper.Instance.Log("KCS.Campaign.KioskClientServiceCampaign.LoadCampaign");
      IConfiguration instance = Brarito.Rental.Services.Configuration.Configuration.Instance;
      this._enableInCart = instance.Current.CMS.EnableInCart;
      LogHelper.Instance.Log(string.Format("EnableInCart {0}", (object)this._enableInCart));
      // The request is made only when the flag is on; a disabled flag and a failed fetch both
      // leave null, and that null is still handed to PromotionService below when an instance
      // exists.
      this._inCart = this._enableInCart ? this.GetKCSInCart() : (KioskInCartDetails)null;
      LogHelper.Instance.Log("InCart " + (this._inCart != null ? "loaded" : "null"));
      PromotionService.Instance?.LoadInCartData(this._inCart);
      this._showStartScreen = instance.Current.CMS.ShowStartScreen;
      LogHelper.Instance.Log(string.Format("ShowStartScreen {0}", (object)this._showStartScreen));
      // Start-screen details follow the same rule: fetched only when ShowStartScreen is set,
      // otherwise null.
      this._startScreen = this._showStartScreen ? this.GetKCSStartScreen() : (KioskStartScreenDetails)null;
      LogHelper.Instance.Log("StartScreen " + (this._startScreen?.Controls != null ? (object)string.Format("loaded {0}", (object)this._startScreen.Controls.Count) : (object)"null"));
      this._loadCampaignTimerDuration = instance.Current.CMS.LoadCampaignTimerDuration;
      LogHelper.Instance.Log(string.Format("LoadCampaignTimerDuration {0}", (object)this._loadCampaignTimerDuration));
    }

    public KioskInCartDetails GetInCart()
    {
      return this._inCart;
    }

    public KioskStartScreenDetails GetStartScreen()
    {
      return this._startScreen;
    }

    /// <summary>
    /// First control marked Carousel that also implements ICarouselControl, or null when no start
    /// screen or control list is cached or nothing matches.
    /// </summary>
    public ICarouselControl GetCarouselControl()
    {
      return ((IEnumerable<IControl>) this._startScreen?.Controls)?.Where((Func<IControl, bool>) (c => c.ControlType == ControlType.Carousel && c is ICarouselControl)).Select<IControl, ICarouselControl>((Func<IControl, ICarouselControl>) (c => c as ICarouselControl)).FirstOrDefault<ICarouselControl>();
    }

    /// <summary>
    /// Keeps StartAsset controls implementing IStartAssetControl, sorted by ascending Order with
    /// ties in list order; null when the start screen or its controls are null, an empty list when
    /// nothing matches.
    /// </summary>
    public IList<IStartAssetControl> GetStartAssetControls()
    {
      return (IList<IStartAssetControl>) ((IEnumerable<IControl>) this._startScreen?.Controls)?.Where((Func<IControl, bool>) (c => c.ControlType == ControlType.StartAsset && c is IStartAssetControl)).Select<IControl, IStartAssetControl>((Func<IControl, IStartAssetControl>) (c => c as IStartAssetControl)).OrderBy<IStartAssetControl, short>((Func<IStartAssetControl, short>) (sac => sac.Order)).ToList<IStartAssetControl>();
    }

    /// <summary>
    /// Any status other than OK, including no result at all, yields null; exceptions are logged and
    /// also give null, so LoadCampaign can carry on.
    /// </summary>
    private KioskInCartDetails GetKCSInCart()
    {
      try
      {
        WebResult<GetInCartsResponse> webResult = this.ExecuteWebRequest<GetInCartsResponse>(new Uri(this.KioskClientServiceBaseUrl + "/api/campaign/incart"), (object) null, "GET", 500);
        return webResult?.StatusCode != HttpStatusCode.OK ? (KioskInCartDetails) null : webResult?.Response?.InCart;
      }
      catch (Exception ex)
      {
        LogHelper.Instance.LogException("An unhandled exception was raised in KCS.Campaign.KioskClientServiceCampaign.GetKCSInCart", ex);
        return (KioskInCartDetails) null;
      }
    }

    /// <summary>
    /// Same pattern as GetKCSInCart, against the start-screen endpoint.
    /// </summary>
    private KioskStartScreenDetails GetKCSStartScreen()
    {
      try
      {
        WebResult<GetStartScreenResponse> webResult = this.ExecuteWebRequest<GetStartScreenResponse>(new Uri(this.KioskClientServiceBaseUrl + "/api/campaign/startscreen"), (object) null, "GET", 500);
        return webResult?.StatusCode != HttpStatusCode.OK ? (KioskStartScreenDetails) null : webResult?.Response?.StartScreen;
      }
      catch (Exception ex)
      {
        LogHelper.Instance.LogException("An unhandled exception was raised in KCS.Campaign.KioskClientServiceCampaign.GetKCSStartScreen", ex);
        return (KioskStartScreenDetails) null;
      }
    }
  }
}
